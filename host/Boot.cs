// The host's setup: engine state, screen, layers, seed, data folder, scenes and Singletons prefabs.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Boot {
    public static void Start(string dataDir, int seed) {
        EngineHost.Reset();
        FreshStatics();
        // Unity's builtin layers 0..5, then the game's own from the first user layer (8)
        EngineHost.SetLayers("Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Enemy", "Ghost", "Buffs", "House", "SacrificeCircle");
        // the project's layer collision matrix: ghosts wander past the portals (Default)
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Ghost"), LayerMask.NameToLayer("Default"));
        EngineHost.SetSeed(seed);
        Directory.CreateDirectory(dataDir);
        EngineHost.SetDataPath(dataDir);
        RateManager.PingAddress = "127.0.0.1";

        EngineHost.RegisterScene((int)SceneType.Menu, MenuScene.Build);
        EngineHost.RegisterScene((int)SceneType.Level, LevelScene.Build);
        Prefabs.Register();
    }

    /// <summary>The game's static fields as a new launch of the app has them (one process can start the game again, as the
    /// tests do): the values of the first start, taken before any game code ran, are put back (the Singleton<T> bases too).</summary>
    static void FreshStatics() {
        if (launchStatics == null) {
            var game = typeof(PlayerProfile).Assembly;
            var types = game.GetTypes().Where(t => !t.ContainsGenericParameters).ToList();
            types.AddRange(types.Select(t => t.BaseType).Where(b => b != null && b.IsGenericType && b.Assembly == game).ToList());
            launchStatics = types.Distinct()
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly)
                .Select(f => (f, f.GetValue(null))).ToList();
        }
        foreach (var (field, value) in launchStatics) field.SetValue(null, value);
    }
    static List<(FieldInfo, object)> launchStatics;
}
