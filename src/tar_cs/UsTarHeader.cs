/*
 * Builds and parses 512-byte tar header blocks. GetHeaderValue fills a zeroed block field by
 * field, writes numbers as octal text, and finishes with the checksum. FromHeaderValue reads the
 * same offsets back and also joins the prefix field to the name. PutText and GetText handle UTF-8
 * text cut at a width or at the first NUL; PutOctal and GetOctal handle the octal fields.
 */
using System;
using System.Text;

namespace tar_cs
{
    /// <summary>
    /// A UStar header: fixed-width fields, numbers as octal text, and a checksum over the block.
    /// </summary>
    public class UsTarHeader
    {
        public string FileName { get; set; }

        public DateTime LastModification { get; set; }

        public long SizeInBytes { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public int GroupId { get; set; }

        public string GroupName { get; set; }

        public int Mode { get; set; }

        public EntryType EntryType { get; set; } = EntryType.File;

        public int HeaderSize => 512;

        public byte[] GetHeaderValue()
        {
            byte[] block = new byte[HeaderSize];
            // The limit counts UTF-8 bytes, not characters: sixty two-byte characters make 120
            // bytes and are rejected.
            if (Encoding.UTF8.GetByteCount(FileName) > 100)
            {
                throw new TarException("Name longer than 100 bytes: " + FileName);
            }
            PutText(block, 0, 100, FileName);
            // Ids may be hash codes: only what fits in the field's 7 octal digits is kept.
            PutOctal(block, 100, 8, Mode & 0x1FFFFF);
            PutOctal(block, 108, 8, UserId & 0x1FFFFF);
            PutOctal(block, 116, 8, GroupId & 0x1FFFFF);
            // Eleven octal digits: a size of 1000 is written as 00000001750.
            PutOctal(block, 124, 12, SizeInBytes);
            // The time is stored as whole Unix seconds in UTC; sub-second parts are lost.
            PutOctal(block, 136, 12, new DateTimeOffset(LastModification.ToUniversalTime()).ToUnixTimeSeconds());
            // The type byte is the enum's numeric value.
            block[156] = (byte)EntryType;
            PutText(block, 257, 6, "ustar");
            PutText(block, 263, 2, "00");
            PutText(block, 265, 32, UserName);
            PutText(block, 297, 32, GroupName);
            // The checksum is summed with its own field as spaces.
            PutText(block, 148, 8, "        ");
            long sum = 0;
            foreach (byte b in block)
            {
                sum += b;
            }
            // Six digits go into bytes 148 to 153, and bytes 154 and 155 keep the spaces written
            // above. The largest possible sum, 512 × 255 = 130560, is 377000 in octal and still
            // fits in six digits.
            PutOctal(block, 148, 7, sum);
            return block;
        }

        /// <summary>
        /// Reads the fields back from a header block.
        /// </summary>
        public static UsTarHeader FromHeaderValue(byte[] block)
        {
            string name = GetText(block, 0, 100);
            // Only reading uses the prefix field at 345; writing never fills it.
            string prefix = GetText(block, 345, 155);
            return new UsTarHeader
            {
                FileName = prefix.Length > 0 ? prefix + "/" + name : name,
                Mode = (int)GetOctal(block, 100, 8),
                UserId = (int)GetOctal(block, 108, 8),
                GroupId = (int)GetOctal(block, 116, 8),
                SizeInBytes = GetOctal(block, 124, 12),
                LastModification = DateTimeOffset.FromUnixTimeSeconds(GetOctal(block, 136, 12)).UtcDateTime,
                EntryType = (EntryType)block[156],
                UserName = GetText(block, 265, 32),
                GroupName = GetText(block, 297, 32)
            };
        }

        private static void PutText(byte[] block, int offset, int width, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            // Longer text is cut at the width, even in the middle of a multi-byte character;
            // shorter text leaves the rest of the field zero. Null is written as empty.
            Array.Copy(bytes, 0, block, offset, Math.Min(bytes.Length, width));
        }

        // width - 1 octal digits, zero-filled, then a NUL.
        private static void PutOctal(byte[] block, int offset, int width, long value)
        {
            // For width 8 and value 420, this writes "0000644" into seven bytes; the eighth byte
            // keeps the zero of the new block.
            PutText(block, offset, width - 1, Convert.ToString(value, 8).PadLeft(width - 1, '0'));
        }

        private static string GetText(byte[] block, int offset, int width)
        {
            // The text ends at the first NUL in the field, or at its full width if there is none.
            int end = Array.IndexOf(block, (byte)0, offset, width);
            return Encoding.UTF8.GetString(block, offset, (end < 0 ? offset + width : end) - offset);
        }

        private static long GetOctal(byte[] block, int offset, int width)
        {
            // Spaces are trimmed so space-padded fields parse; an empty field reads as 0, and
            // non-octal digits make Convert.ToInt64 throw.
            string text = GetText(block, offset, width).Trim(' ');
            return text.Length == 0 ? 0 : Convert.ToInt64(text, 8);
        }
    }
}
