using System;
using System.Linq;

namespace NORSATIX.Isor.Common.Utils.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// True, kdyz je hodnota mezi zadanymi hodnotami.
        /// </summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }
    }
}
