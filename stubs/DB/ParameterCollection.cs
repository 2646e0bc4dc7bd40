// Stand-in for the maker's DB library cz.belletix.db (not available): bind parameters of a
// command; a parameter named "NOW" binds @NOW in the SQL text.
using System;
using System.Collections.Generic;

namespace cz.belletix.db
{
    public class ParameterCollection
    {
        internal readonly List<KeyValuePair<string, object>> Items = new List<KeyValuePair<string, object>>();

        // Puvodni knihovna vaze parametry na spojeni; tady ho nepotrebuji.
        public ParameterCollection(DBLib db)
        {
        }

        public void AddInt(string name, int value)
        {
            Add(name, value);
        }

        public void AddLong(string name, object value)
        {
            Add(name, value == null || value is DBNull ? (object)DBNull.Value : Convert.ToInt64(value));
        }

        public void AddString(string name, string value)
        {
            Add(name, (object)value ?? DBNull.Value);
        }

        public void AddDateTime(string name, DateTime value)
        {
            Add(name, value);
        }

        private void Add(string name, object value)
        {
            Items.Add(new KeyValuePair<string, object>(name, value));
        }
    }
}
