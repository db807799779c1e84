namespace tar_cs
{
    /// <summary>
    /// The type flag byte of a tar header.
    /// </summary>
    public enum EntryType : byte
    {
        File = (byte)'0',
        Directory = (byte)'5'
    }
}
