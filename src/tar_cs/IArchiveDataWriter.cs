namespace tar_cs
{
    /// <summary>
    /// Handed to a WriteDataDelegate: takes the entry's data until its declared size is used up.
    /// </summary>
    public interface IArchiveDataWriter
    {
        int Write(byte[] buffer, int count);

        bool CanWrite { get; }
    }
}
