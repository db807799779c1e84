/*
 * Declares a callback that is handed an IArchiveDataWriter and returns nothing.
 */
namespace tar_cs
{
    public delegate void WriteDataDelegate(IArchiveDataWriter writer);
}
