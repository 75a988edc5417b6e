// Stand-in for the maker's TS.Common helpers: JSON to objects, through Newtonsoft.Json.
using System;
using System.IO;
using log4net;
using Newtonsoft.Json;

namespace TS.Common.Helper
{
    public static class ObjSerializer
    {
        private static readonly ILog _log = LogManager.GetLogger("loginfo");

        public static object JsonToObject(StreamReader reader, Type type)
        {
            return JsonSerializer.CreateDefault().Deserialize(reader, type);
        }

        /// <summary>
        /// The object in the JSON file; the type's default when the file is missing or unreadable.
        /// </summary>
        public static T JsonFileToObject<T>(string file)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(file));
            }
            catch (Exception ex)
            {
                _log.Info("JsonFileToObject " + file + ": " + ex.Message);
                return default(T);
            }
        }
    }
}
