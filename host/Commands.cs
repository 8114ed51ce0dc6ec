// The host's commands, one a line: frames, wait, click, tap, drag, key, answer, show, quit.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Commands {
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static void Run(string line) {
        Console.WriteLine("> " + line);
        var a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        float F(int i) => float.Parse(a[i], Inv);
        switch (a[0]) {
            case "frames":
                EngineHost.Step(int.Parse(a[1]));
                Console.WriteLine("ran " + a[1] + " frames, time " + Time.unscaledTime.ToString("0.00", Inv));
                break;
            case "wait":
                EngineHost.RunSeconds(F(1));
                Console.WriteLine("waited " + a[1] + " s, time " + Time.unscaledTime.ToString("0.00", Inv));
                break;
            case "click": Click(line.Substring(line.IndexOf(' ') + 1).Trim()); break;
            case "tap": Tap(new Vector2(F(1), F(2))); break;
            case "drag": Drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4)), a.Length > 5 ? int.Parse(a[5]) : 10); break;
            case "key":
                if (!a[1].Equals("escape", StringComparison.OrdinalIgnoreCase)) { Console.WriteLine("unknown key " + a[1]); break; }
                EngineHost.PressKey(KeyCode.Escape);
                EngineHost.Step(1);
                Console.WriteLine("pressed escape, ran 1 frame");
                break;
            case "answer":
                var label = line.Substring(line.IndexOf(' ') + 1).Trim();
                Console.WriteLine(NPBinding.Answer(label) ? "answered " + label : "no open dialog with button " + label);
                break;
            case "show": Show(); break;
            case "quit":
                EngineHost.Quit();
                Console.WriteLine("quit: OnApplicationQuit sent, PlayerPrefs saved");
                break;
            default: Console.WriteLine("unknown command " + a[0]); break;
        }
    }

    static void Click(string name) {
        var target = UnityEngine.Object.FindObjectsOfType<Selectable>().FirstOrDefault(s => s.name == name && s.gameObject.activeInHierarchy);
        if (target == null) { Console.WriteLine("no active " + name); return; }
        Console.WriteLine(EngineHost.Click(target.gameObject) ? "clicked " + name : "clicked " + name + ", nothing handled it");
    }

    static GameObject Panel() {
        var input = UnityEngine.Object.FindObjectOfType<InputManager>();
        if (input == null) Console.WriteLine("no gameplay input panel");
        return input != null ? input.gameObject : null;
    }

    static void Tap(Vector2 p) {
        var panel = Panel();
        if (panel == null) return;
        EngineHost.PointerDown(panel, p);
        EngineHost.PointerUp(panel, p); // the click follows the release, as the EventSystem sends it
        Console.WriteLine("tapped " + p.x + " " + p.y);
    }

    /// <summary>Drags over STEPS frames, one drag event a frame.</summary>
    static void Drag(Vector2 from, Vector2 to, int steps) {
        var panel = Panel();
        if (panel == null) return;
        EngineHost.PointerDown(panel, from);
        EngineHost.BeginDrag(panel, from);
        var last = from;
        for (int i = 1; i <= steps; i++) {
            var p = Vector2.Lerp(from, to, (float)i / steps);
            EngineHost.Drag(p, p - last);
            last = p;
            EngineHost.Step(1);
        }
        EngineHost.EndDrag(panel, to);
        Console.WriteLine("dragged " + from.x + " " + from.y + " to " + to.x + " " + to.y + " over " + steps + " frames");
    }

    /// <summary>Prints every open page and the text of its active Text components (not those of pages inside it); [Name]: a button's own label.</summary>
    static void Show() {
        foreach (var page in UnityEngine.Object.FindObjectsOfType<UIPage>().Where(p => p.IsOpened)) {
            Console.WriteLine("page " + page.name);
            foreach (var t in page.GetComponentsInChildren<Text>())
                if (t.GetComponentInParent<UIPage>() == page && t.text.Length > 0) {
                    bool label = t.transform.parent.GetComponent<Selectable>() != null && t.text == t.transform.parent.name;
                    Console.WriteLine(label ? "  [" + t.text + "]" : "  " + t.name + ": " + t.text.Replace("\n", " | "));
                }
        }
    }
}
