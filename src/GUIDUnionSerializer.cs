/*
 * Writes a GUIDUnion to JSON as its hex string and reads it back by passing the token to the
 * GUIDUnion(JToken) constructor, so both directions use the same hex form.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GUIDUnionSerializer : JsonConverter
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool CanConvert(Type objectType)
    {
        return ( objectType == typeof(GUIDUnion) );
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        GUIDUnion union = (GUIDUnion) value;

        writer.WriteValue(union.ToString());
    }

    public override bool CanRead => true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // JToken.ReadFrom consumes the current token; the constructor parses its text as hex,
        // removing hyphens first.
        return new GUIDUnion(JToken.ReadFrom(reader));
    }
}
