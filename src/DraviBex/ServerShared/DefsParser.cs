using Newtonsoft.Json;

namespace DraviBex.ServerShared
{
    public static class DefsParser
    {
        /// <summary>
        /// Fills the target from the JSON of a page; enum fields are read from their names.
        /// </summary>
        public static void PopulateObject(string json, object target)
        {
            JsonConvert.PopulateObject(json, target);
        }
    }
}
