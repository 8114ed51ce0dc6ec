// The host's commands, one a line: frames, wait, click, tap, drag, key, answer, screen, offer, background, foreground, show, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Each command echoes its input line, then prints one result line. Objects are looked up by name
/// in the active scene's hierarchy, and pointer commands first check that a tap could reach their
/// target.
/// </summary>
public static class Commands {
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static void Run(string line) {
        Console.WriteLine("> " + line);
        // A null separator splits on any whitespace, and RemoveEmptyEntries drops the empty words
        // that runs of spaces would give. rest keeps the inner spaces, so names such as "Slow
        // Motion" survive.
        var a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        var rest = line.Substring(a[0].Length).Trim();
        // Parsing with the invariant culture reads "0.5" the same whatever the machine's locale.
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
            case "click": Click(rest); break;
            case "tap": Tap(new Vector2(F(1), F(2))); break;
            case "drag":
                // A number as first argument means a coordinate drag on the gameplay panel, "drag
                // X1 Y1 X2 Y2 [STEPS]", with 10 steps by default. Otherwise the words name
                // objects, as in "drag NAME to NAME".
                if (float.TryParse(a[1], NumberStyles.Float, Inv, out _)) Drag(Panel(), new Vector2(F(1), F(2)), new Vector2(F(3), F(4)), a.Length > 5 ? int.Parse(a[5]) : 10, null);
                else DragOnto(rest);
                break;
            case "key":
                // The key name is matched ignoring case, so "Escape" and "ESCAPE" both work;
                // escape is the only key.
                if (!a[1].Equals("escape", StringComparison.OrdinalIgnoreCase)) { Console.WriteLine("unknown key " + a[1]); break; }
                EngineHost.PressKey(KeyCode.Escape);
                // One frame is run so the game's Update sees the key press.
                EngineHost.Step(1);
                Console.WriteLine("pressed escape, ran 1 frame");
                break;
            case "answer":
                Console.WriteLine(NPBinding.Answer(rest) ? "answered " + rest : "no open dialog with button " + rest);
                break;
            case "screen":
                EngineHost.SetScreen(int.Parse(a[1]), int.Parse(a[2]));
                EngineHost.Step(1);
                Console.WriteLine("screen " + a[1] + "x" + a[2] + ", ran 1 frame");
                break;
            case "offer": Offer(a.Skip(1)); break;
            case "background": case "foreground":
                EngineHost.Pause(a[0] == "background");
                Console.WriteLine(a[0] == "background" ? "the app left the screen: OnApplicationPause(true) sent" : "the app is back: OnApplicationPause(false) sent");
                break;
            case "show": Show(); break;
            case "quit":
                EngineHost.Quit();
                Console.WriteLine("quit: OnApplicationQuit sent, the objects destroyed, PlayerPrefs saved");
                break;
            default: Console.WriteLine("unknown command " + a[0]); break;
        }
    }

    #region Objects by name
    /// <summary>The active objects of the scene in hierarchy order.</summary>
    static IEnumerable<GameObject> Objects() {
        // Without includeInactive, GetComponentsInChildren skips inactive objects. Roots come in
        // scene order and each subtree depth-first, and this order decides the N in "NAME N".
        return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject);
    }

    /// <summary>An object that takes a pointer: a Selectable, a click or a drag handler.</summary>
    static bool Takes(GameObject go) {
        return go.GetComponents<Component>().Any(c => c is Selectable || c is IPointerClickHandler || c is IDragHandler);
    }

    /// <summary>"NAME" or "NAME N": the N-th (from 1) active object of that name that takes a pointer.</summary>
    static GameObject Find(string spec, out string label) {
        label = spec;
        // The last word is taken as the index only when it parses as an integer. "Play 2" gives
        // "Play" and n=2, while "Slow Motion" keeps the whole name, because the failed TryParse
        // leaves n at 0 and the else resets it to 1.
        int n = 1, last = spec.LastIndexOf(' ');
        if (last > 0 && int.TryParse(spec.Substring(last + 1), out n)) spec = spec.Substring(0, last);
        else n = 1;
        // If fewer than n objects match, FirstOrDefault gives null, which Reachable reports as "no
        // active".
        return Objects().Where(o => o.name == spec && Takes(o)).Skip(n - 1).FirstOrDefault();
    }

    /// <summary>As show prints it: the name, with its number when other active objects share it.</summary>
    static string Label(GameObject go) {
        var same = Objects().Where(o => o.name == go.name && Takes(o)).ToList();
        // Numbering uses the same filter and order as Find, so a label printed by show can be
        // passed back to click or drag.
        return same.Count > 1 ? go.name + " " + (same.IndexOf(go) + 1) : go.name;
    }

    /// <summary>The open page drawn above the page that holds go (a later page outside it), which a tap would hit first.</summary>
    static UIPage Cover(GameObject go) {
        // The loop walks up to the root and overwrites own each time, so own ends as the outermost
        // page around go.
        Transform own = null;
        for (var t = go.transform; t != null; t = t.parent)
            if (t.GetComponent<UIPage>() != null) own = t;
        if (own == null) return null;
        // Pages later in hierarchy order than own are the candidates. SkipWhile keeps own itself,
        // but Inside rejects own and every page nested in it, so only an open page outside it
        // counts.
        return Objects().SkipWhile(o => o != own.gameObject).Select(o => o.GetComponent<UIPage>())
            .FirstOrDefault(p => p != null && p.IsOpened && !Inside(p.transform, own));
    }

    static bool Inside(Transform t, Transform root) {
        for (; t != null; t = t.parent) if (t == root) return true;
        return false;
    }

    /// <summary>Null, after saying why, when a tap could not reach go.</summary>
    static GameObject Reachable(GameObject go, string label) {
        // The three checks run in a fixed order: missing, then disabled Selectable, then covered
        // by a page. Only the first failing reason is printed.
        var selectable = go != null ? go.GetComponent<Selectable>() : null;
        var cover = go != null ? Cover(go) : null;
        if (go == null) Console.WriteLine("no active " + label);
        else if (selectable != null && !selectable.IsInteractable()) Console.WriteLine(label + " is disabled");
        else if (cover != null) Console.WriteLine(label + " is under " + cover.name);
        else return go;
        return null;
    }
    #endregion

    static void Click(string spec) {
        var target = Reachable(Find(spec, out var label), label);
        // EngineHost.Click's result tells whether any handler took the click.
        if (target != null) Console.WriteLine(EngineHost.Click(target) ? "clicked " + label : "clicked " + label + ", nothing handled it");
    }

    static GameObject Panel() {
        // Taps and coordinate drags go to the object carrying the InputManager, so they fail
        // outside gameplay.
        var input = UnityEngine.Object.FindObjectOfType<InputManager>();
        if (input == null) Console.WriteLine("no gameplay input panel");
        return input != null ? input.gameObject : null;
    }

    static void Tap(Vector2 p) {
        var panel = Panel();
        if (panel == null) return;
        // Down and up are sent in the same frame, with no step between them.
        EngineHost.PointerDown(panel, p);
        EngineHost.PointerUp(panel, p); // the click follows the release, as the EventSystem sends it
        Console.WriteLine("tapped " + p.x + " " + p.y);
    }

    /// <summary>Drags over STEPS frames, one drag event a frame, and drops over over (target when null).</summary>
    static void Drag(GameObject target, Vector2 from, Vector2 to, int steps, GameObject over) {
        if (target == null) return;
        EngineHost.PointerDown(target, from);
        EngineHost.BeginDrag(target, from);
        var last = from;
        // The fraction i/steps puts the last point exactly on to, and each delta is p minus the
        // previous point, so the deltas add up to to minus from. For example, (0,0) to (100,0) in
        // 10 steps moves (10,0) a frame. With 0 steps the loop is skipped and the drag ends at
        // once.
        for (int i = 1; i <= steps; i++) {
            var p = Vector2.Lerp(from, to, (float)i / steps);
            EngineHost.Drag(p, p - last);
            last = p;
            EngineHost.Step(1);
        }
        EngineHost.EndDrag(target, to, over);
        // Only coordinate drags print here; DragOnto prints its own drop line.
        if (over == null) Console.WriteLine("dragged " + from.x + " " + from.y + " to " + to.x + " " + to.y + " over " + steps + " frames");
    }

    /// <summary>"NAME [N] to NAME [N]": a UI object dragged and dropped on another.</summary>
    static void DragOnto(string spec) {
        // The first " to " splits the spec, and at + 4 skips its four characters.
        int at = spec.IndexOf(" to ", StringComparison.Ordinal);
        if (at < 0) { Console.WriteLine("drag NAME [N] to NAME [N]"); return; }
        var item = Reachable(Find(spec.Substring(0, at), out var label), label);
        var onto = Reachable(Find(spec.Substring(at + 4).Trim(), out var ontoLabel), ontoLabel);
        if (item == null || onto == null) return;
        Drag(item, item.transform.position, onto.transform.position, 10, onto);
        // One more frame runs after the drop before the result is reported.
        EngineHost.Step(1);
        Console.WriteLine("dropped " + label + " on " + ontoLabel);
    }

    /// <summary>"REF=QTY ... key=value ...": the push service delivers a promo offer (a word without = goes on the value before it).</summary>
    static void Offer(IEnumerable<string> words) {
        var resources = new Dictionary<string, int>();
        var parameters = new Dictionary<string, string>();
        string key = null;
        foreach (var w in words) {
            int eq = w.IndexOf('=');
            // A word without = joins the last parameter's value with a space, so "title=Big sale"
            // gives "Big sale". Such a word is dropped when no parameter key is pending.
            if (eq < 0) { if (key != null) parameters[key] += " " + w; continue; }
            key = w.Substring(0, eq);
            var value = w.Substring(eq + 1);
            // An all-caps key with an integer value is a resource: "GEMS=50" sets GEMS to 50.
            // Resetting key stops a following loose word from attaching to it, while "name=5" goes
            // to the parameters.
            if (key == key.ToUpperInvariant() && int.TryParse(value, out var qty)) { resources[key] = qty; key = null; }
            else parameters[key] = value;
        }
        bool delivered = Batch.BatchPlugin.DeliverOffer(resources, parameters);
        // A frame is run so the game reacts to the offer before the result prints.
        EngineHost.Step(1);
        Console.WriteLine(delivered ? "offer delivered" : "no push service started");
    }

    /// <summary>Prints every open page with what its active elements show (not those of pages inside it): texts,
    /// [Name N] for what takes a pointer (disabled, on/off, a slider's value); then the field of a round, its portals first.</summary>
    static void Show() {
        foreach (var page in UnityEngine.Object.FindObjectsOfType<UIPage>().Where(p => p.IsOpened)) {
            Console.WriteLine("page " + page.name);
            foreach (var t in page.GetComponentsInChildren<Transform>())
                if (t.GetComponentInParent<UIPage>() == page) Element(t.gameObject);
        }
        var field = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
            .Where(c => c is PortalBehaviour || c is EnemyBehaviour || c is Buff || c is HouseBehaviour || c is ResurrectionTargetEffect).ToList();
        if (UnityEngine.Object.FindObjectOfType<InputManager>() != null) Console.WriteLine("field: " + field.Count);
        foreach (var c in field) {
            // Viewport coordinates run 0..1, so scaling them by the screen size gives pixels
            // usable by tap. For example, viewport (0.5, 0.25) on 1080x1920 gives 540 480.
            var v = Camera.main.WorldToViewportPoint(c.transform.position);
            // The type tests run in order: portal, enemy (its class name without "Behaviour", e.g.
            // Angel), buff, house, and anything left is the resurrection marker.
            var what = c is PortalBehaviour p ? FormattableString.Invariant($"Portal {p.EnemyType} width {p.GetCurrentWidth():0.00}")
                : c is EnemyBehaviour e ? e.GetType().Name.Replace("Behaviour", "") + " " + e.State
                : c is Buff b ? "Buff " + b.SpellType : c is HouseBehaviour h ? (h.IsBuilt ? "House built" : "House") : "ResurrectionTarget";
            Console.WriteLine(FormattableString.Invariant($"  {what} at {v.x * Screen.width:0} {v.y * Screen.height:0}"));
        }
    }

    static void Element(GameObject go) {
        var text = go.GetComponent<Text>();
        var parent = go.transform.parent;
        // A Text is skipped when it only repeats the name of a parent that takes a pointer, as
        // SceneKit.Button's label does. Line breaks become " | " to keep one output line.
        if (text != null && text.text.Length > 0 && !(text.text == parent.name && Takes(parent.gameObject)))
            Console.WriteLine("  " + go.name + ": " + text.text.Replace("\n", " | "));
        if (!Takes(go)) return;
        var s = go.GetComponent<Selectable>();
        var simple = go.GetComponent<Velvofen.SimpleToggle>();
        // Suffixes add up, e.g. " (disabled) on". A slider prints its normalized 0..1 value
        // whatever its min and max.
        string state = s != null && !s.IsInteractable() ? " (disabled)" : "";
        if (s is Toggle toggle) state += toggle.isOn ? " on" : " off";
        if (simple != null) state += simple.IsOn ? " on" : " off";
        if (s is Slider slider) state += " " + slider.normalizedValue.ToString("0.00", Inv);
        Console.WriteLine("  [" + Label(go) + "]" + state);
    }
}
