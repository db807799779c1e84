/// <summary>
/// Holds a value that the game reads with .Value or converts with casts; SecureValueConverter
/// writes it to JSON as the plain value.
/// </summary>
public struct SecureValue<T>
{
    public T Value;

    public SecureValue(T value)
    {
        Value = value;
    }

    public static implicit operator T(SecureValue<T> secure)
    {
        return secure.Value;
    }

    public static implicit operator SecureValue<T>(T value)
    {
        return new SecureValue<T>(value);
    }

    public override string ToString()
    {
        return Value == null ? "" : Value.ToString();
    }
}
