/*
 * Writes a Vector2 as a JSON object with x and y, and reads it back by position, parsing each
 * value with the culture-independent float helper.
 */
using Extensions;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Helpers.Json.Converters
{
    public class Vector2Converter : JsonConverter<Vector2>
    {
        public override void WriteJson(JsonWriter writer, Vector2 value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(value.x);
            writer.WritePropertyName("y");
            writer.WriteValue(value.y);
            writer.WriteEndObject();
        }

        public override Vector2 ReadJson(JsonReader reader, Type objectType, Vector2 existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Values are read by order, not by name: {"x":1.5,"y":-2} gives (1.5, -2), but an
            // object with y first or extra properties is misread.
            if (reader.TokenType == JsonToken.StartObject)
                reader.Read();

            var strX = reader.ReadAsString();
            var x = strX.ParseFloatCultureIndependent();

            reader.Read();

            var strY = reader.ReadAsString();
            var y = strY.ParseFloatCultureIndependent();

            // Leaves the reader on the closing brace, the last token of this object.
            reader.Read();

            return new Vector2(x, y);
        }
    }
}
