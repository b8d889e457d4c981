/*
 * Copies an object by serializing it to JSON and back, so the copy holds only what the serializer
 * writes and reads.
 */
using Helpers.Json;

namespace Extensions
{
    public static class ObjectExtensions
    {
        public static T DeepCopy<T>(this T inputObject)
        {
            var json = JsonHelper.SerializeObject(inputObject);
            return JsonHelper.DeserializeObject<T>(json);
        }
    }
}
