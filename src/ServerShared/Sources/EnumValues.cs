using System;
using System.Linq;

namespace ServerShared.Sources
{
    public static class EnumValues<T> where T : Enum
    {
        /// <summary>Every value of the enum, in the order they are declared.</summary>
        public static T[] Values()
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToArray();
        }
    }
}
