/// <summary>
/// Direction of a tracked resource flow.
/// </summary>
public enum TransactionType
{
    Credit
}
