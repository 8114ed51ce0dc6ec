// The five skill objects (a Skill plus its Spell each), built the same way in the Menu and Level scenes, and the upgrade values the Level's buffs share.
using System;
using UnityEngine;
using static SceneKit;

public static class Skills {
    static float[] five(float v) => new[] { v, v, v, v, v };
    /// <summary>The upgrade values of the spells that are both a skill and a buff.</summary>
    public static readonly Action<SpellSlowMotion> SlowMotion = s => Set(s, "durationIncPerLevel", five(1f));
    public static readonly Action<SpellSmartPortals> SmartPortals = s => Set(s, "durationIncPerLevel", five(1f));
    public static readonly Action<SpellTimeCollapse> TimeCollapse = s => Set(s, "expansionTimeIncreasePerLevel", five(0.5f));

    /// <summary>Builds the 5 skills under a new "Skills" object; each object's name is its product name.</summary>
    public static Transform Build(Transform parent) {
        var root = Obj("Skills", parent).transform;
        Add(root, "Slow Motion", "Slows every alien down for a while.", SlowMotion);
        Add(root, "Time Collapse", "A wave sweeps the aliens off the field.", TimeCollapse);
        Add<SpellPersonalPortal>(root, "Personal Portal", "Opens a portal for every alien where you tap.", s => {
            Set(s, "radiusPercentAddPerLevel", five(10f));
            Set(s, "durationIncPerLevel", five(0.5f));
        });
        Add(root, "Smart Portals", "Every portal takes every alien.", SmartPortals);
        Add<SpellGoldenPortals>(root, "Golden Portals", "Aliens give more energy.", s => {
            Set(s, "durationIncPerLevel", five(1f));
            Set(s, "pointsPercentIncPerLevel", five(20f));
        });
        return root;
    }

    static void Add<T>(Transform parent, string name, string description, Action<T> upgrades) where T : Spell {
        var go = Obj(name, parent);
        upgrades(go.AddComponent<T>());
        Set(go.AddComponent<Skill>(), "description", description); // after its Spell, which Skill requires
    }
}
