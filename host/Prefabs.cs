// The Resources/Singletons/<Name> prefabs that Singleton<T> loads; art and sounds are blank placeholders.
using System;
using UnityEngine;
using static SceneKit;

/// <summary>
/// Builds each manager prefab under Resources path Singletons/&lt;TypeName&gt;, one root object per
/// type, and fills its serialized fields by reflection.
/// </summary>
public static class Prefabs {
    public static void Register() {
        // The three fader settings differ only in duration; each uses the same value for fading in
        // and out.
        Single<SharedManager>(m => {
            Set(m, "windowFaderSettings", Fader(0.25f));
            Set(m, "tabFaderSettings", Fader(0.1f));
            Set(m, "popUpFaderSettings", Fader(0.2f));
        });
        Single<StoreFront>();
        Single<AdsProvider>();
        Single<AnalyticsManager>();
        Single<ScreenOrientationChecker>();
        Single<PushNotificationsManager>();
        Single<AchievementsManager>();
        // Missions looks up MissionsOrder on this same object, so that component must be on it
        // when the build runs.
        Single<MissionManager>(m => Missions(m.transform));
    }

    /// <summary>
    /// The fade field names must exist on ScreenFaderSettings or a base type, or Set throws
    /// MissingFieldException.
    /// </summary>
    static ScreenFader.ScreenFaderSettings Fader(float duration) {
        var settings = new ScreenFader.ScreenFaderSettings();
        Set(settings, "fadeInDuration", duration);
        Set(settings, "fadeOutDuration", duration);
        return settings;
    }

    /// <summary>A root object with the component of the same name; FillBlanks gives the fader settings, icons and sounds.</summary>
    static void Single<T>(Action<T> fill = null) where T : Component {
        // The build runs inside SceneKit.Prefab, which calls FillBlanks afterwards; FillBlanks
        // only replaces null fields, so values set by fill stay.
        Prefab("Singletons/" + typeof(T).Name, () => {
            // The root has no parent and a plain Transform, and carries the type's name.
            var c = Comp<T>(typeof(T).Name);
            fill?.Invoke(c);
            return c.gameObject;
        });
    }

    /// <summary>One mission of each Mission class, as MissionsOrder children, in a plain order.</summary>
    static void Missions(Transform root) {
        // Captured by M, so every call takes the next group id; array initializers run in order,
        // giving 1 for Score up to 14 for Curiosity.
        int group = 0;
        T M<T>(string title, string description, int pots, int energy, params (string field, object value)[] targets) where T : Mission {
            // Each mission is its own child object under root, named after its class.
            var m = Comp<T>(typeof(T).Name, root);
            Set(m, "title", title);
            Set(m, "description", description);
            Set(m, "potsReward", pots);
            Set(m, "energyReward", energy);
            Set(m, "groupId", ++group);
            // Targets go on after the common fields; each name must match a field of T or a base
            // type, and a mission given no type entry keeps its default.
            foreach (var t in targets) Set(m, t.field, t.value);
            return m;
        }
        var missions = new Mission[] {
            M<MissionScore>("Score", "Get 500 score during 1 game", 1, 100, ("type", MissionType.During1Gameplay), ("targetScore", 500L)),
            M<MissionEnergy>("Energized", "Get 100 energy during 1 game", 1, 100, ("type", MissionType.During1Gameplay), ("targetAmount", 100)),
            M<MissionReleaseGhosts>("Release ghosts", "Release 10 ghosts", 1, 150, ("type", MissionType.During1Session), ("targetGhostsCount", 10)),
            M<MissionBuffPickup>("Buff pickup", "Pick up 3 buffs", 1, 100, ("type", MissionType.During1Session), ("targetAmount", 3)),
            M<MissionUseSkills>("Use all skills", "Use all skills during 1 session", 1, 100, ("type", MissionType.During1Session)),
            M<MissionSpendEnergy>("Spend energy", "Spend 500 energy in shop", 2, 200, ("type", MissionType.Persistent), ("targetAmount", 500)),
            M<MissionKeepFinger>("Keep Finger", "Keep finger on screen for 30 seconds", 1, 100, ("duration", 30f)),
            M<MissionWaves>("Waves", "Survive 3 special events during 1 session", 2, 200, ("type", MissionType.During1Session), ("wavesCount", 3)),
            M<MissionInertia>("Agile portal master", "Avoid ghosts spawning during portal inertia", 1, 100),
            M<MissionTimeCollapseVsWildHunt>("Time Collapse Vs Wild Hunt", "Destroy Wild Hunt with Time Collapse", 2, 200),
            M<MissionDestroyCastingAngel>("Just in time", "Collect 1 casting angel with Personal Portal", 1, 150, ("type", MissionType.During1Gameplay), ("targetAmount", 1)),
            M<MissionDestroyUnitInPortalsCircle>("Destroy units in portals center", "Destroy 1 unit in portals center", 1, 100, ("type", MissionType.During1Gameplay), ("targetAmount", 1)),
            M<MissionPersonalPortalCollectCount>("Personal Portal master", "Collect 3 units with Personal Portal", 1, 100, ("targetAmount", 3)),
            M<MissionWatchAllAnimations>("Curiosity", "Watch all animations of the menu aliens", 1, 100),
        };
        // MissionsOrder receives the missions in the order listed above.
        Set(root.GetComponent<MissionsOrder>(), "missions", missions);
    }
}
