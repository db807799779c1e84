/*
 * Tests FileManager, SingleTouch and NativeNotificationListener on top of the engine stub, with
 * GameTest supplying DataPath as the persistent data folder. They cover encrypted JSON saves that
 * read back, plain text and CSV files, and the rule that only one FileManager instance survives.
 * They also check that files saved under the data path's Content folder win over the shipped
 * StreamingAssets copies, and that async loads call back once Engine.Frame runs. Finally they
 * check that SingleTouch switches multi-touch off on Start, and that the notification listener is
 * subscribed only while it is enabled.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class FileManagerTests : GameTest
{
    public class Save
    {
        /// <summary>
        /// SecureValue fields take plain values by implicit conversion (Coins = 1250) and give them
        /// back by cast or by Value; the plain list checks that ordinary fields survive too.
        /// </summary>
        public SecureValue<long> Coins;
        public SecureValue<string> Name;
        public List<int> Items;
    }

    [Fact]
    public void SavedJsonIsEncryptedAndReadsBack()
    {
        var fm = FileManager.Instance;
        fm.SaveJSONObject("save.json", new Save { Coins = 1250, Name = "Ann", Items = new List<int> { 3 } });

        // The .json name is only logical: the save lands as save.wtf, and the plain name "Ann"
        // must not appear in its contents.
        Assert.False(File.Exists(Path.Combine(DataPath, "save.json")));
        string stored = File.ReadAllText(Path.Combine(DataPath, "save.wtf"));
        Assert.DoesNotContain("Ann", stored);
        var back = fm.GetJSONObject<Save>("save.json", false);
        Assert.Equal(1250L, (long)back.Coins);
        Assert.Equal("Ann", back.Name.Value);
        Assert.Equal(new List<int> { 3 }, back.Items);

        fm.SaveTextFile("notes.txt", "hello");
        Assert.Equal("hello", fm.GetTextFile("notes.txt", false));
        // A .csv file is expected on disk exactly as given, unlike the JSON save above.
        fm.SaveTextFile("raw.csv", "a,b");
        Assert.Equal("a,b", File.ReadAllText(Path.Combine(DataPath, "raw.csv")));
        // With the third argument true, a missing file is expected to give null.
        Assert.Null(fm.GetJSONObject<Save>("missing.json", false, true));
    }

    [Fact]
    public void SecondManagerDestroysItself()
    {
        var first = FileManager.Instance;
        var second = new GameObject("Other").AddComponent<FileManager>();
        Assert.Same(first, FileManager.Instance);
        // == is true here because the Object stub treats a destroyed object as null; Assert.Null
        // checks the reference only and would fail.
        Assert.True(second == null);
    }

    [Fact]
    public void PersistentDataWinsOverStreamingAssets()
    {
        string shipped = Path.Combine(Application.streamingAssetsPath, "Content", "lookup-test.json");
        Directory.CreateDirectory(Path.GetDirectoryName(shipped));
        File.WriteAllText(shipped, "{\"Coins\":1}");
        try
        {
            var fm = FileManager.Instance;
            // Only the shipped copy exists at first, so the read falls back to
            // StreamingAssets/Content and gives Coins 1. After the save into the data path's
            // Content folder, the same name reads Coins 2.
            Assert.Equal(1L, (long)fm.GetJSONObject<Save>("lookup-test.json").Coins);
            Assert.True(FileManager.ContentFileExist("lookup-test.json"));
            Directory.CreateDirectory(Path.Combine(DataPath, "Content"));
            fm.SaveJSONObject("Content/lookup-test.json", new Save { Coins = 2 });
            Assert.Equal(2L, (long)fm.GetJSONObject<Save>("lookup-test.json").Coins);
            // GetFileUrl points at the stored .wtf name, not the .json name that was asked for.
            Assert.EndsWith("Content/lookup-test.wtf", FileManager.GetFileUrl("Content/lookup-test.json"));
        }
        finally
        {
            // Removes the shipped file even when an assert fails, so other tests never find it.
            File.Delete(shipped);
        }
        Assert.False(FileManager.ContentFileExist("nothing.json"));
        Assert.Null(FileManager.GetFilePath("Content/nothing.json"));
    }

    [Fact]
    public void AsyncLoadsCallBackAfterFrames()
    {
        var fm = FileManager.Instance;
        Directory.CreateDirectory(Path.Combine(DataPath, "Content"));
        fm.SaveJSONObject("Content/async.json", new Save { Coins = 7 });
        File.WriteAllBytes(Path.Combine(DataPath, "Content", "cover.png"), new byte[] { 1, 2 });
        File.WriteAllBytes(Path.Combine(DataPath, "Content", "pack.bundle"), new byte[] { 3 });

        Save loaded = null;
        Texture2D tex = null;
        AssetBundle bundle = null;
        string missingName = null;
        fm.GetJSONObjectAsync<Save>("async.json", (n, s) => loaded = s);
        fm.GetImageFileAsync("cover.png", (n, t) => tex = t);
        fm.GetAssetBundleFileAsync("pack.bundle", (n, b) => bundle = b);
        fm.GetImageFileAsync("none.png", (n, t) => missingName = n);
        Assert.Null(loaded);
        Assert.Null(tex);
        // The missing image reports back at once with its name, while the existing files call back
        // only after a frame runs.
        Assert.Equal("none.png", missingName);

        Engine.Frame(0.02f);
        Assert.Equal(7L, (long)loaded.Coins);
        Assert.NotNull(tex);
        Assert.NotNull(bundle);
    }

    [Fact]
    public void SingleTouchTurnsMultiTouchOffOnStart()
    {
        new GameObject("Input").AddComponent<SingleTouch>();
        // Multi-touch stays on until the first frame runs SingleTouch's Start.
        Assert.True(Input.multiTouchEnabled);
        Engine.Frame(0.02f);
        Assert.False(Input.multiTouchEnabled);
    }

    [Fact]
    public void NotificationListenerSubscribesWhileEnabledAndStaysSingle()
    {
        var listener = new GameObject("Listener").AddComponent<NativeNotificationListener>();
        var duplicate = new GameObject("Listener2").AddComponent<NativeNotificationListener>();
        Assert.True(duplicate == null);

        var payload = new Dictionary<string, string> { { "dl", "shop" } };
        // Raising the event while the listener is active and again after deactivation must not
        // throw; the handler count then shows that disabling unsubscribed it and re-enabling
        // subscribed it once, not twice.
        NativeNotificationAgent.RaiseNotificationClicked(payload);
        listener.gameObject.SetActive(false);
        NativeNotificationAgent.RaiseNotificationClicked(payload);
        Assert.Equal(0, CountHandlers());
        listener.gameObject.SetActive(true);
        Assert.Equal(1, CountHandlers());
    }

    static int CountHandlers()
    {
        // Reads the private static delegate behind OnNotificationClicked by reflection; null means
        // nothing is subscribed.
        var field = typeof(NativeNotificationAgent).GetField("OnNotificationClicked", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        var handler = (System.Delegate)field.GetValue(null);
        return handler == null ? 0 : handler.GetInvocationList().Length;
    }
}
