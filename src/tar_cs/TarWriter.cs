/*
 * Writes tar entries with UsTar headers. Each Write emits a header, then the entry's data, then
 * aligns the output to the 512-byte tar block boundary based on the declared size.
 */
using System;
using System.IO;
using tar_cs;

namespace tar_cs
{
    public class TarWriter : LegacyTarWriter
    {
        public TarWriter(Stream writeStream)
            : base(writeStream)
        {

        }

        /// <summary>
        /// Numeric ids also fill the name fields as octal strings, so id 1000 becomes "1750".
        /// </summary>
        protected override void WriteHeader(string name, DateTime lastModificationTime, long count, int userId,
            int groupId, int mode, EntryType entryType)
        {
            var header = new UsTarHeader
            {
                FileName = name,
                LastModification = lastModificationTime,
                SizeInBytes = count,
                UserId = userId,
                UserName = Convert.ToString(userId, 8),
                GroupId = groupId,
                GroupName = Convert.ToString(groupId, 8),
                Mode = mode,
                EntryType = entryType
            };

            OutStream.Write(header.GetHeaderValue(), 0, header.HeaderSize);
        }

        protected virtual void WriteHeader(string name, DateTime lastModificationTime, long count, string userName,
            string groupName, int mode)
        {
            // Named owners get ids from the strings' hash codes, and this overload sets no
            // EntryType.
            var header = new UsTarHeader
            {
                FileName = name,
                LastModification = lastModificationTime,
                SizeInBytes = count,
                UserId = userName.GetHashCode(),
                UserName = userName,
                GroupId = groupName.GetHashCode(),
                GroupName = groupName,
                Mode = mode
            };

            OutStream.Write(header.GetHeaderValue(), 0, header.HeaderSize);
        }

        public virtual void Write(string name, long dataSizeInBytes, string userName, string groupName, int mode,
            DateTime lastModificationTime, WriteDataDelegate writeDelegate)
        {
            // The writer gets the declared size, so the data written never exceeds what the header
            // announces.
            var writer = new DataWriter(OutStream, dataSizeInBytes);
            WriteHeader(name, lastModificationTime, dataSizeInBytes, userName, groupName, mode);
            // The callback is called repeatedly until the DataWriter reaches the declared size;
            // any bytes it offers past that size are dropped.
            while (writer.CanWrite)
            {
                writeDelegate(writer);
            }
            AlignTo512(dataSizeInBytes, false);
        }

        /// <summary>
        /// The userId and groupId strings go into the header as the user and group names.
        /// </summary>
        public void Write(Stream data, long dataSizeInBytes, string fileName, string userId, string groupId, int mode, DateTime lastModificationTime)
        {
            WriteHeader(fileName, lastModificationTime, dataSizeInBytes, userId, groupId, mode);
            WriteContent(dataSizeInBytes, data);
            AlignTo512(dataSizeInBytes, false);
        }
    }
}
