// Test helpers: start the game as the host does, step time, feed input, read what the player sees.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play {
    public static string Data { get; private set; }

    /// <summary>A fresh data folder (or the given one), the host's setup, the Menu scene and its first frames.</summary>
    public static void Start(int seed = 1, string data = null, bool tutorialDone = true) {
        Data = data ?? Path.Combine(Path.GetTempPath(), "portals-test-" + Guid.NewGuid().ToString("N"));
        Boot.Start(Data, seed);
        if (tutorialDone && data == null) PlayerProfile.SaveInt("key_tutorialCompletionCount", 1);
        EngineHost.LoadScene((int)SceneType.Menu);
        EngineHost.Step(30);
    }

    /// <summary>Quits as the app does and starts again on the same data folder.</summary>
    public static void Restart(int seed = 1) {
        EngineHost.Quit();
        Start(seed, Data);
    }

    /// <summary>From the main menu through the pre-game page (no skills) into a round.</summary>
    public static void ToLevel() {
        Click("BtnPlay");
        Wait(1);
        if (Open<PagePreGameHandlers>()) Click("BtnPreGamePlay");
        Wait(3);
        Assert.NotNull(Object.FindObjectOfType<GameManager>());
    }

    public static void Wait(float seconds) { EngineHost.RunSeconds(seconds); }

    public static void Frames(int n) { EngineHost.Step(n); }

    /// <summary>Clicks the active Selectable of that name; fails when there is none or nothing handled it.</summary>
    public static void Click(string name) {
        var target = Object.FindObjectsOfType<Selectable>().FirstOrDefault(s => s.name == name && s.gameObject.activeInHierarchy);
        Assert.True(target != null, "no active " + name);
        Assert.True(EngineHost.Click(target.gameObject), "nothing handled the click on " + name);
        EngineHost.Step(1);
    }

    public static void Run(string command) { Commands.Run(command); }

    public static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

    /// <summary>The page of that type is opened (FindObjectOfType sees active pages only).</summary>
    public static bool Open<T>() where T : UIPage {
        var page = Object.FindObjectOfType<T>();
        return page != null && page.IsOpened;
    }

    /// <summary>The text of the active Text of that object name.</summary>
    public static string Text(string name) {
        var text = Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.name == name);
        Assert.True(text != null, "no active text " + name);
        return text.text;
    }

    /// <summary>The text of the Text of that name (or of the button of that name) in the page of that type, active or not.</summary>
    public static string TextIn<T>(string name) where T : UIPage { return TextIn(Object.FindObjectOfType<T>(), name); }

    /// <summary>The text of the Text of that name (or of the button of that name) under parent, active or not.</summary>
    public static string TextIn(Component parent, string name) {
        return parent.GetComponentsInChildren<Text>(true).First(t => t.name == name || t.transform.parent.name == name).text;
    }

    /// <summary>The object of that name under parent, active or not.</summary>
    public static GameObject Child(Component parent, string name) {
        return parent.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    }

    /// <summary>Clicks the object of that name under parent; fails when nothing handled the click.</summary>
    public static void ClickIn(Component parent, string name) {
        Assert.True(EngineHost.Click(Child(parent, name)), "nothing handled the click on " + name);
        Frames(1);
    }

    /// <summary>Runs frames until done (true) or the seconds of game time have passed (done's last answer).</summary>
    public static bool WaitFor(Func<bool> done, float seconds) {
        for (float t = 0; t < seconds; t += 1 / 60f) {
            if (done()) return true;
            Frames(1);
        }
        return done();
    }

    /// <summary>The background music's volume.</summary>
    public static float Music() { return SoundKit.instance.backgroundSound.audioSource.volume; }

    /// <summary>What the game and the stand-ins print while the action runs.</summary>
    public static string Printed(Action action) {
        var before = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { action(); } finally { Console.SetOut(before); }
        return writer.ToString();
    }
}
