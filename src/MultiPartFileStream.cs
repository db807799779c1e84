/*
 * Presents numbered part files as one forward-only read stream. The constructor collects parts .0,
 * .1, … up to the first missing number, sums their sizes into Length and opens part 0. Read drains
 * the open part, then closes it, adds its size to partsBefore and opens the next part, so Position
 * stays counted over all parts.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads a file split into parts, "name.0", "name.1", ... (as many as exist), as one stream.
/// Position and Length count over all the parts.
/// </summary>
public class MultiPartFileStream : Stream
{
	private readonly List<string> parts = new List<string>();

	private readonly long length;

	private int partIndex;

	private FileStream current;

	private long partsBefore;

	public MultiPartFileStream(string fileName)
	{
		// A gap ends the scan: with .0, .1 and .3 present, only .0 and .1 are read.
		while (File.Exists(fileName + "." + parts.Count))
		{
			parts.Add(fileName + "." + parts.Count);
			length += new FileInfo(parts[parts.Count - 1]).Length;
		}
		if (parts.Count == 0)
		{
			throw new FileNotFoundException("No parts of " + fileName, fileName + ".0");
		}
		current = File.OpenRead(parts[0]);
	}

	public override bool CanRead => true;

	public override bool CanSeek => false;

	public override bool CanWrite => false;

	public override long Length => length;

	public override long Position
	{
		// Once the last part is closed, current is null and Position equals Length.
		get { return current == null ? length : partsBefore + current.Position; }
		set { throw new NotSupportedException(); }
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		while (current != null)
		{
			int read = current.Read(buffer, offset, count);
			// A count of 0 returns 0 without moving on; otherwise 0 bytes means this part is used
			// up.
			if (read > 0 || count == 0)
			{
				return read;
			}
			partsBefore += current.Length;
			current.Dispose();
			current = ++partIndex < parts.Count ? File.OpenRead(parts[partIndex]) : null;
		}
		return 0;
	}

	protected override void Dispose(bool disposing)
	{
		if (current != null)
		{
			current.Dispose();
			current = null;
		}
		base.Dispose(disposing);
	}

	public override void Flush()
	{
	}

	public override long Seek(long offset, SeekOrigin origin)
	{
		throw new NotSupportedException();
	}

	public override void SetLength(long value)
	{
		throw new NotSupportedException();
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		throw new NotSupportedException();
	}
}
