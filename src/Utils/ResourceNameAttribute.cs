using System;

namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// Zakladni jmeno resources modulu (pro ResourceManager).
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceNameAttribute : Attribute
    {
        public string Name { get; private set; }

        public ResourceNameAttribute(string name)
        {
            Name = name;
        }
    }
}
