using System;
using System.IO;

namespace tar_cs
{
    /// <summary>
    /// Reads a tar archive entry by entry. The archive ends at a zero block or at the end of the
    /// stream. Reads loop, since a stream such as a gzip one may return fewer bytes than asked.
    /// </summary>
    public class TarReader
    {
        private readonly Stream inStream;

        private readonly byte[] buffer = new byte[512];

        private bool dataRead = true;

        public TarReader(Stream tarredData)
        {
            inStream = tarredData;
        }

        public UsTarHeader FileInfo { get; private set; }

        /// <summary>
        /// Moves to the next entry. With skipData the current entry's unread data is skipped;
        /// without it the caller must have called Read.
        /// </summary>
        public bool MoveNext(bool skipData)
        {
            if (skipData && !dataRead)
            {
                Read(Stream.Null);
            }
            if (ReadFully(buffer, buffer.Length) < buffer.Length || Array.TrueForAll(buffer, b => b == 0))
            {
                FileInfo = null;
                return false;
            }
            FileInfo = UsTarHeader.FromHeaderValue(buffer);
            dataRead = false;
            return true;
        }

        /// <summary>
        /// Copies the current entry's data to destination, then skips its padding to 512 bytes.
        /// </summary>
        public void Read(Stream destination)
        {
            long size = FileInfo.SizeInBytes;
            long remaining = size;
            while (remaining > 0)
            {
                int read = ReadFully(buffer, (int)Math.Min(remaining, buffer.Length));
                if (read == 0)
                {
                    throw new TarException("The archive ends inside " + FileInfo.FileName);
                }
                destination.Write(buffer, 0, read);
                remaining -= read;
            }
            if (size % 512 != 0)
            {
                ReadFully(buffer, (int)(512 - size % 512));
            }
            dataRead = true;
        }

        private int ReadFully(byte[] target, int count)
        {
            int total = 0;
            int read;
            while (total < count && (read = inStream.Read(target, total, count - total)) > 0)
            {
                total += read;
            }
            return total;
        }
    }
}
