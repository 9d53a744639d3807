using System;

namespace DraviBex.Serialization
{
    /// <summary>
    /// Names the spreadsheet page that a definitions field is filled from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class GooglePageRefAttribute : Attribute
    {
        public string PageName { get; }

        public GooglePageRefAttribute(string pageName)
        {
            PageName = pageName;
        }
    }
}
