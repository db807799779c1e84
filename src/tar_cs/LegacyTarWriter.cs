using System;
using System.IO;

namespace tar_cs
{
    /// <summary>
    /// Writes entries (a header, then the data padded to 512 bytes) to a stream. Disposing it ends
    /// the archive with two zero blocks; the stream itself stays open.
    /// </summary>
    public abstract class LegacyTarWriter : IDisposable
    {
        private readonly Stream outStream;

        private bool isClosed;

        public LegacyTarWriter(Stream writeStream)
        {
            outStream = writeStream;
        }

        protected virtual Stream OutStream => outStream;

        /// <summary>
        /// Writes a directory entry; its name gets a trailing "/".
        /// </summary>
        public void WriteDirectoryEntry(string path, int userId, int groupId, int mode)
        {
            if (!path.EndsWith("/"))
            {
                path += "/";
            }
            WriteHeader(path, DateTime.Now, 0, userId, groupId, mode, EntryType.Directory);
        }

        /// <summary>
        /// Copies count bytes of data to the archive.
        /// </summary>
        protected void WriteContent(long count, Stream data)
        {
            byte[] buffer = new byte[4096];
            while (count > 0)
            {
                int read = data.Read(buffer, 0, (int)Math.Min(count, buffer.Length));
                if (read <= 0)
                {
                    throw new TarException("The data ends before its declared size.");
                }
                OutStream.Write(buffer, 0, read);
                count -= read;
            }
        }

        /// <summary>
        /// Pads data of the given size out to the next 512-byte block. With acceptZero, an aligned
        /// size still gets a whole zero block.
        /// </summary>
        public void AlignTo512(long size, bool acceptZero)
        {
            int padding = (int)(512 - size % 512);
            if (padding == 512 && !acceptZero)
            {
                return;
            }
            OutStream.Write(new byte[padding], 0, padding);
        }

        protected abstract void WriteHeader(string name, DateTime lastModificationTime, long count, int userId,
            int groupId, int mode, EntryType entryType);

        public void Dispose()
        {
            if (!isClosed)
            {
                isClosed = true;
                AlignTo512(0, true);
                AlignTo512(0, true);
            }
        }
    }
}
