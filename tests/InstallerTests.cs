/*
 * Tests the content installer on gzip-compressed tar packs built in memory, installed both from
 * one file and from a file split into numbered parts. Install steps InstallNextFile until it
 * returns false, records the progress after each step, and expects the progress to read 0 once
 * installation is over. The path checks make sure entries that resolve outside the Content folder
 * are skipped but still counted as steps. The last test writes a plain tar with TarWriter, lists
 * it with the system tar tool and reads it back with TarReader.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using tar_cs;
using Xunit;

public class InstallerTests : GameTest
{
    /// <summary>
    /// The writers are disposed before ToArray, so the tar end blocks and the gzip trailer are
    /// already in the stream; MemoryStream.ToArray still works after the stream is closed.
    /// </summary>
    static byte[] Pack(Action<TarWriter> entries)
    {
        var ms = new MemoryStream();
        using (var gz = new GZipOutputStream(ms))
        using (var tar = new TarWriter(gz))
            entries(tar);
        return ms.ToArray();
    }

    static void Add(TarWriter tar, string name, byte[] data) =>
        tar.Write(new MemoryStream(data), data.Length, name, "u", "g", 420, DateTime.Now);

    /// <summary>
    /// One progress value is recorded per installed or skipped entry.
    /// </summary>
    List<float> Install(string path)
    {
        var installer = new Installer();
        installer.BeginInstall(path);
        var progress = new List<float>();
        while (installer.InstallNextFile())
            progress.Add(installer.InstallProgress);
        Assert.Equal(0f, installer.InstallProgress);
        return progress;
    }

    string Data(string name) => Path.Combine(DataPath, name);

    [Fact]
    public void InstallsPackWholeAndFromParts()
    {
        // Seeded random data makes the large files identical on every run and different from each
        // other.
        byte[] big = new byte[30000], other = new byte[30000];
        new Random(1).NextBytes(big);
        new Random(2).NextBytes(other);
        byte[] pack = Pack(tar =>
        {
            tar.WriteDirectoryEntry("./", 0, 0, 493);
            Add(tar, "./top.txt", Encoding.UTF8.GetBytes("top"));
            tar.WriteDirectoryEntry("./dir", 0, 0, 493);
            Add(tar, "./dir/a.txt", Encoding.UTF8.GetBytes("alpha"));
            Add(tar, "../escape.txt", other);
            Add(tar, "dir/big.bin", big);
        });
        File.WriteAllBytes(Data("pack.tgz"), pack);
        // The pack is cut in half into split.0 and split.1, and the installer is then given the
        // path "split" without a suffix.
        File.WriteAllBytes(Data("split.0"), pack[..(pack.Length / 2)]);
        File.WriteAllBytes(Data("split.1"), pack[(pack.Length / 2)..]);
        foreach (string path in new[] { Data("pack.tgz"), Data("split") })
        {
            // Content is deleted between the two runs, so the split run cannot pass on files left
            // by the first run.
            if (Directory.Exists(Data("Content")))
                Directory.Delete(Data("Content"), true);
            List<float> progress = Install(path);
            // Six entries give six steps, including the skipped "../escape.txt". Progress starts
            // below half, never decreases and ends at 1.
            Assert.Equal(6, progress.Count);
            Assert.True(progress[0] < 0.5f);
            Assert.Equal(progress.OrderBy(p => p), progress);
            Assert.Equal(1f, progress[^1]);
            Assert.Equal("top", File.ReadAllText(Data("Content/top.txt")));
            Assert.Equal("alpha", File.ReadAllText(Data("Content/dir/a.txt")));
            Assert.Equal(big, File.ReadAllBytes(Data("Content/dir/big.bin")));
            Assert.False(File.Exists(Data("escape.txt")));
        }
    }

    [Fact]
    public void SkipsEntriesOutsideContentIncludingSiblingFolder()
    {
        File.WriteAllBytes(Data("p.tgz"), Pack(tar =>
        {
            // "../Content2" starts with the same characters as Content, so only a check on whole
            // folder names keeps it out.
            tar.WriteDirectoryEntry("../Content2", 0, 0, 493);
            Add(tar, "../Content2/x.txt", new byte[700]);
            // "d/../../y.txt" goes back up past d and then out of Content.
            Add(tar, "d/../../y.txt", new byte[3]);
            tar.WriteDirectoryEntry("d", 0, 0, 493);
            Add(tar, "d/ok.txt", new byte[3]);
        }));
        // All five entries take a step, but only d and d/ok.txt are written.
        Assert.Equal(5, Install(Data("p.tgz")).Count);
        Assert.False(Directory.Exists(Data("Content2")));
        Assert.False(File.Exists(Data("y.txt")));
        Assert.True(File.Exists(Data("Content/d/ok.txt")));
    }

    [Fact]
    public void WritesTarReadBySystemTar()
    {
        string file = Data("a.tar");
        using (var fs = File.Create(file))
        using (var tar = new TarWriter(fs))
        {
            byte[] chunk = Encoding.ASCII.GetBytes("abcd");
            // The callback writes "abcd" chunks for a declared size of 10, and the reader later
            // gets "abcdabcdab", so the data is cut at the declared size.
            tar.Write("a.txt", 10, "bob", "staff", 420, DateTime.Now, w => w.Write(chunk, chunk.Length));
            tar.Write(new MemoryStream(new byte[1000]), 1000, "b.bin", "alice", "users", 420, DateTime.Now);
        }
        // Two entries of one header and their data padded to 512, then two zero blocks.
        Assert.Equal(512 * 2 + 512 * 3 + 1024, new FileInfo(file).Length);
        var p = Process.Start(new ProcessStartInfo("tar", "-tvf " + file) { RedirectStandardOutput = true });
        string[] lines = p.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        p.WaitForExit();
        Assert.Equal(0, p.ExitCode);
        // The system tar reads the owner, group and size from each header.
        Assert.Matches(@"bob/staff\s+10 .* a\.txt$", lines[0]);
        Assert.Matches(@"alice/users\s+1000 .* b\.bin$", lines[1]);

        using var input = File.OpenRead(file);
        var reader = new TarReader(input);
        var text = new MemoryStream();
        // After the first entry's data is read, the reader moves to b.bin and then reports no more
        // entries.
        Assert.True(reader.MoveNext(false));
        reader.Read(text);
        Assert.Equal("abcdabcdab", Encoding.ASCII.GetString(text.ToArray()));
        Assert.True(reader.MoveNext(true));
        Assert.Equal("b.bin", reader.FileInfo.FileName);
        Assert.False(reader.MoveNext(true));
    }
}
