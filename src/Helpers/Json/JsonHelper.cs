/*
 * Wraps Newtonsoft.Json serialization and, on first use, installs global default settings that
 * carry the Vector2 and Vector3 converters.
 */
using Helpers.Json.Converters;
using Newtonsoft.Json;
using UnityEngine;

namespace Helpers.Json
{
    public static class JsonHelper
    {
        static JsonHelper()
        {
            // DefaultSettings is process-wide, so once this runs, every JsonConvert call without
            // explicit settings uses these converters, even outside this class.
            JsonConvert.DefaultSettings = () =>
            {
                return new JsonSerializerSettings()
                {
                    Converters =
                    {
                        new Vector3Converter(),
                        new Vector2Converter()
                    }
                };
            };
        }
        
        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
        
        public static string SerializeObject<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
