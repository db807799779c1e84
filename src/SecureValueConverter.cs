/*
 * Makes JSON hold a SecureValue<T> as its bare T: writing serializes Value, and reading
 * deserializes a T and wraps it in a new SecureValue.
 */
using System;
using Newtonsoft.Json;

/// <summary>
/// Reads and writes a SecureValue as its plain value.
/// </summary>
public class SecureValueConverter<T> : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(SecureValue<T>);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        serializer.Serialize(writer, ((SecureValue<T>)value).Value);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        return new SecureValue<T>(serializer.Deserialize<T>(reader));
    }
}
