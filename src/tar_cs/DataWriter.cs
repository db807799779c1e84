/*
 * Lets a write callback copy an entry's data into the output stream while capping the total at the
 * declared size.
 */
using System.IO;
using tar_cs;

namespace tar_cs
{
    internal class DataWriter : IArchiveDataWriter
    {
        private readonly Stream stream;

        private readonly long size;

        // ReSharper disable once PrivateFieldCanBeConvertedToLocalVariable
        private bool canWrite = true;

        private long remainingBytes;

        public bool CanWrite => canWrite;


        public DataWriter(Stream data, long dataSizeInBytes)
        {
            size = dataSizeInBytes;
            remainingBytes = size;
            stream = data;
        }

        public int Write(byte[] buffer, int count)
        {
            // Once the declared size is used up, the next call returns -1 and clears CanWrite,
            // which ends the caller's loop.
            if (remainingBytes == 0)
            {
                canWrite = false;
                return -1;
            }

            int bytesToRead;
            // Caps the write at what remains: with 1000 bytes declared and 512-byte calls, the
            // writes are 512 bytes, then 488.
            if (remainingBytes - count < 0)
            {
                bytesToRead = (int)remainingBytes;
            }
            else
            {
                bytesToRead = count;
            }

            stream.Write(buffer, 0, bytesToRead);

            remainingBytes -= bytesToRead;
            return bytesToRead;
        }
    }
}
