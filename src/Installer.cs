/*
 * Extracts a gzip-compressed tar archive into the Content folder under
 * Application.persistentDataPath, one entry at a time. BeginInstall opens the source and wraps it
 * in decompression and tar reading. Each InstallNextFile call writes one entry and returns true;
 * at the end it closes the source and returns false. InstallProgress reports how much of the
 * compressed source has been read.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using tar_cs;
using UnityEngine;

public class Installer
{
	private Stream inFile;

	private TarReader tarReader;

	public float InstallProgress
	{
		get
		{
			if (inFile == null)
			{
				return 0f;
			}
			// The fraction of compressed bytes read, from 0 to 1; it is 0 before BeginInstall and
			// after closeFile.
			return (float)inFile.Position / (float)inFile.Length;
		}
	}

	private bool isComplete
	{
		get
		{
			return inFile == null;
		}
	}

	public void BeginInstall(string fileName)
	{
		if (!File.Exists(fileName))
		{
			// When no single file has this name, the source is opened as a MultiPartFileStream
			// instead.
			inFile = new MultiPartFileStream(fileName);
		}
		else
		{
			inFile = File.OpenRead(fileName);
		}
		GZipInputStream stream = new GZipInputStream(inFile);
		tarReader = new TarReader(stream);
	}

	public bool InstallNextFile()
	{
		if (inFile == null)
		{
			return false;
		}
		if (tarReader.MoveNext(false))
		{
			string entryName = tarReader.FileInfo.FileName;
			if (entryName.StartsWith("./"))
			{
				entryName = entryName.Substring(2);
			}
			string path = string.Format("{0}/Content/{1}", Application.persistentDataPath, entryName);
			// Entries whose resolved path leaves Content are skipped: their data is read into
			// Stream.Null so the reader moves past it, and true is still returned so the loop goes
			// on.
			if (!IsInsideContentFolder(path))
			{
				if (tarReader.FileInfo.EntryType != EntryType.Directory)
				{
					tarReader.Read(Stream.Null);
				}
				return true;
			}
			if (tarReader.FileInfo.EntryType == EntryType.Directory)
			{
				// An empty name after stripping is the root entry itself: it makes no directory,
				// Content/ is made with the first entry under it.
				if (!Directory.Exists(path) && entryName != string.Empty)
				{
					Directory.CreateDirectory(path);
				}
			}
			else
			{
				// The file's folder may have no entry of its own, or not yet.
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				using (FileStream stream = File.Create(path))
				{
					tarReader.Read(stream);
				}
			}
			return true;
		}
		closeFile();
		return false;
	}

	private static bool IsInsideContentFolder(string path)
	{
		string baseDir = Path.GetFullPath(string.Format("{0}/Content", Application.persistentDataPath)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		// The separator is appended before the prefix check, so a sibling folder such as
		// "Content2" does not match "Content".
		return fullPath == baseDir || fullPath.StartsWith(baseDir + Path.DirectorySeparatorChar, StringComparison.Ordinal);
	}

	public void closeFile()
	{
		if (inFile != null)
		{
			inFile.Close();
			inFile.Dispose();
			inFile = null;
		}
	}
}
