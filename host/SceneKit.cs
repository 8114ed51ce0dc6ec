// Scene-building helpers for the host: objects, UI pieces, private fields by reflection, blank placeholders.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class SceneKit {
    const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static GameObject Obj(string name, Transform parent = null) {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject UI(string name, Transform parent = null) {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Comp<T>(string name, Transform parent = null, bool ui = false) where T : Component {
        return (ui ? UI(name, parent) : Obj(name, parent)).AddComponent<T>();
    }

    /// <summary>A page object stretched over its parent, inactive as in the scene file: the scene's manager activates the pages for its lookups.</summary>
    public static T Page<T>(string name, Transform parent) where T : UIPage {
        var page = Comp<T>(name, parent, true);
        Utility.ScretchToParent((RectTransform)page.transform);
        page.gameObject.SetActive(false);
        return page;
    }

    static FieldInfo Field(Type type, string field) {
        for (var t = type; t != null; t = t.BaseType) {
            var f = t.GetField(field, Inst);
            if (f != null) return f;
        }
        throw new MissingFieldException(type.Name, field);
    }

    public static void Set(object target, string field, object value) {
        Field(target.GetType(), field).SetValue(target, value);
    }

    public static T Get<T>(object target, string field) {
        return (T)Field(target.GetType(), field).GetValue(target);
    }

    public static Text Text(string name, Transform parent, string text = "") {
        var t = Comp<Text>(name, parent, true);
        t.text = text;
        return t;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick = null) {
        var img = Image(name, parent);
        var b = img.gameObject.AddComponent<Button>();
        b.targetGraphic = img;
        Text("Text", b.transform, name);
        if (onClick != null) Wire(b.onClick, onClick);
        return b;
    }

    public static Toggle Toggle(string name, Transform parent, UnityAction<bool> onChanged = null) {
        var img = Image(name, parent);
        var t = img.gameObject.AddComponent<Toggle>();
        t.targetGraphic = img;
        if (onChanged != null) Wire(t.onValueChanged, onChanged);
        return t;
    }

    /// <summary>A method of a scene object is wired as a scene file would (persistent: Instantiate re-points it); a lambda at run time.</summary>
    public static void Wire(UnityEvent e, UnityAction call) {
        if (call.Target is UnityEngine.Object) EngineHost.AddPersistentListener(e, call); else e.AddListener(call);
    }

    public static void Wire<T0>(UnityEvent<T0> e, UnityAction<T0> call) {
        if (call.Target is UnityEngine.Object) EngineHost.AddPersistentListener(e, call); else e.AddListener(call);
    }

    /// <summary>A method without parameters on an event with an argument, as a scene file can wire it.</summary>
    public static void Wire<T0>(UnityEvent<T0> e, UnityAction call) {
        EngineHost.AddPersistentListener(e, call);
    }

    public static Slider Slider(string name, Transform parent) {
        return Comp<Slider>(name, parent, true);
    }

    public static Image Image(string name, Transform parent) {
        return Comp<Image>(name, parent, true);
    }

    /// <summary>An animator controller in its plainest form; the first state is the default one.</summary>
    public static void Controller(Animator animator, params EngineHost.AnimState[] states) {
        animator.runtimeAnimatorController = EngineHost.AnimatorController(states);
    }

    /// <summary>A state entered by trigger (null: only Play/CrossFade) lasting length seconds; speed: a float parameter scaling it;
    /// behaviours: the types of its StateMachineBehaviours (each Animator gets its own); end: the message sent at its end.</summary>
    public static EngineHost.AnimState State(string name, string trigger, float length, string speed = null, Type[] behaviours = null, string end = null) {
        return new EngineHost.AnimState { name = name, trigger = trigger, length = length, speedParameter = speed, behaviours = behaviours, endMessage = end };
    }

    public static GameObject Prefab(string resourcePath, Func<GameObject> build) {
        return EngineHost.Prefab(resourcePath, () => { var go = build(); FillBlanks(go); return go; });
    }

    #region Blank placeholders
    /// <summary>Does what Unity's serializer did silently: no serialized reference, [Serializable] value or array stays null.</summary>
    public static void FillBlanks(GameObject root) {
        foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>(true))
            FillObject(mb, mb.gameObject, 0);
    }

    static readonly Assembly Engine = typeof(GameObject).Assembly;

    static bool Serialized(FieldInfo f) {
        if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
        return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
    }

    static bool IsValueClass(Type t) {
        if (!t.IsClass || t.IsAbstract || typeof(UnityEngine.Object).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
        return t.IsDefined(typeof(SerializableAttribute), false) || typeof(UnityEventBase).IsAssignableFrom(t) || t == typeof(AnimationCurve);
    }

    // fills the serialized fields of a game MonoBehaviour or a [Serializable] value; owner holds new placeholder children
    static void FillObject(object target, GameObject owner, int depth) {
        if (depth > 7) return;
        for (var t = target.GetType(); t != null && t.Assembly != Engine && t != typeof(object); t = t.BaseType) {
            foreach (var f in t.GetFields(Inst)) {
                if (!Serialized(f)) continue;
                var v = f.GetValue(target);
                if (v == null) {
                    v = Blank(f.FieldType, f.Name, owner, depth);
                    if (v != null) f.SetValue(target, v);
                }
                if (v == null) continue;
                if (IsValueClass(f.FieldType)) FillObject(v, owner, depth + 1);
                else if (v is Array arr && IsValueClass(f.FieldType.GetElementType())) {
                    for (int i = 0; i < arr.Length; i++) {
                        var e = arr.GetValue(i) ?? Activator.CreateInstance(f.FieldType.GetElementType(), true);
                        arr.SetValue(e, i);
                        FillObject(e, owner, depth + 1);
                    }
                }
            }
        }
    }

    static object Blank(Type type, string name, GameObject owner, int depth) {
        if (type == typeof(string)) return "";
        if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
        if (IsValueClass(type)) return Activator.CreateInstance(type, true);
        if (type.IsAbstract || type.IsInterface || !typeof(UnityEngine.Object).IsAssignableFrom(type)) return null;
        bool ui = owner.GetComponent<RectTransform>() != null;
        if (type == typeof(GameObject)) return ui ? UI(name, owner.transform) : Obj(name, owner.transform);
        if (typeof(Component).IsAssignableFrom(type)) {
            // a game component stands for a prefab reference: an asset, so it gets no lifecycle messages;
            // an engine component (Text, Image, Animator...) is a child object of the owner
            bool asset = typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly != Engine;
            Component c = null;
            Func<GameObject> make = () => {
                var child = asset ? (ui ? UI(name) : Obj(name))
                    : ui || type == typeof(RectTransform) ? UI(name, owner.transform) : Obj(name, owner.transform);
                c = typeof(Transform).IsAssignableFrom(type) ? child.transform : child.AddComponent(type);
                if (c is MonoBehaviour mb) FillObject(mb, child, depth + 3); // placeholders nest a little only
                return child;
            };
            if (asset) EngineHost.Prefab(null, make); else make();
            return c;
        }
        return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(type, true) : null;
    }
    #endregion
}
