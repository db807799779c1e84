using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part: what the engine would do. It builds the boot scene in code, runs frames and
/// passes a few taps to the game's own buttons, printing what shows.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "GameExample");

        // The boot scene.
        new GameObject("FileManager").AddComponent<FileManager>();
        new GameObject("SingleTouch").AddComponent<SingleTouch>();
        new GameObject("NativeNotificationListener").AddComponent<NativeNotificationListener>();
        Engine.Frames(3);
        Console.WriteLine("Boot scene up; multi-touch " + (Input.multiTouchEnabled ? "on" : "off"));
    }
}
