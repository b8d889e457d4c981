/*
 * Writes a Vector3 as a JSON object with x, y and z, and reads it back by position, parsing each
 * value with the culture-independent float helper.
 */
using Extensions;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Helpers.Json.Converters
{
    public class Vector3Converter : JsonConverter<Vector3>
    {
        public override void WriteJson(JsonWriter writer, Vector3 value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(value.x);
            writer.WritePropertyName("y");
            writer.WriteValue(value.y);
            writer.WritePropertyName("z");
            writer.WriteValue(value.z);
            writer.WriteEndObject();
        }

        public override Vector3 ReadJson(JsonReader reader, Type objectType, Vector3 existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Values are taken in order and property names are ignored, so {"x":1,"y":2,"z":3}
            // gives (1, 2, 3), while a reordered object is assigned to the wrong axes.
            if (reader.TokenType == JsonToken.StartObject)
                reader.Read();

            var strX = reader.ReadAsString();
            var x = strX.ParseFloatCultureIndependent();

            reader.Read();

            var strY = reader.ReadAsString();
            var y = strY.ParseFloatCultureIndependent();

            reader.Read();

            var strZ = reader.ReadAsString();
            var z = strZ.ParseFloatCultureIndependent();

            // Leaves the reader on the closing brace, the last token of this object.
            reader.Read();

            return new Vector3(x, y, z);
        }
    }
}
