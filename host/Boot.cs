// The host's setup: engine state, screen, layers, seed, data folder, scenes and Singletons prefabs.
using System.IO;
using UnityEngine;

public static class Boot {
    public static void Start(string dataDir, int seed) {
        EngineHost.Reset();
        EngineHost.SetScreen(1920, 1080);
        // Unity's builtin layers 0..5, then the game's own from the first user layer (8)
        EngineHost.SetLayers("Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Enemy", "Ghost", "Buffs", "House", "SacrificeCircle");
        EngineHost.SetSeed(seed);
        Directory.CreateDirectory(dataDir);
        EngineHost.SetDataPath(dataDir);
        RateManager.PingAddress = "127.0.0.1";

        EngineHost.RegisterScene((int)SceneType.Menu, MenuScene.Build);
        EngineHost.RegisterScene((int)SceneType.Level, LevelScene.Build);
        Prefabs.Register();
    }
}
