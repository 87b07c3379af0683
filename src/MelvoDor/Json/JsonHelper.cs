/*
 * Static wrappers over Newtonsoft.Json's JsonConvert that serialize any object to a JSON string
 * and deserialize a JSON string into T.
 */
using System;
using Newtonsoft.Json;

namespace MelvoDor.Json
{
    public static class JsonHelper
    {
        public static String ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T FromJson<T>(String json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
