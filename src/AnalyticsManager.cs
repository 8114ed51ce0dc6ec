/*
 * Sends Unity Analytics custom events for game over, missions, tutorial, shop purchases and in-app
 * purchase failures, mostly in response to EventRelay events subscribed in Init. Some handlers
 * post an event at once. Others only raise session counters (shop opens, gameplay loads, mission
 * completions and skips), which OnApplicationPause reports as one "Exit" event and clears on
 * resume. Game over produces two events: the score summary and a per-skill event built by
 * PostSkillsUsageData. Every send result goes through Log.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Random = UnityEngine.Random;
using Dict = System.Collections.Generic.Dictionary<string, object>;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
    private int shopPageOpenedCount;
    private int gameplaysCount;
    private int missionsDone;
    private int missionsSkipped;
    /// <summary>
    /// Start of the current measured stretch in unscaled seconds, so "playedTime" ignores
    /// Time.timeScale and covers only the time since Init or the last resume.
    /// </summary>
    private float playStartedTime;

    protected override void Init()
    {
        playStartedTime = Time.unscaledTime;

        EventRelay.OnStatGameOver += OnStatGameOver;
        EventRelay.OnMissionStateChanged += OnMissionStateChanged;
        EventRelay.OnStatTutorialStateChanged += OnStatTutorialStateChanged;
        EventRelay.OnVCShopItemPurchase += OnVCShopItemPurchase;
        EventRelay.OnStatShopPageOpened += OnStatShopPageOpened;
        EventRelay.OnGameplaySceneLoadStateChanged += OnGameplaySceneLoadStateChanged;
    }

    /// <summary>
    /// Returns early on AnalyticsResult.Ok, so only rejected or failed sends reach the logger, with
    /// the result name appended to the message.
    /// </summary>
    private void Log(string msg, AnalyticsResult result)
    {
        const bool LOG = false;

        if (result == AnalyticsResult.Ok)
            return;
        Logger.LogImportant(LOG, msg + result, this);
    }

    private void OnMissionStateChanged(Mission mission, int slotIdx, MissionState state)
    {
        // Skips are counted before the filter below, so they appear in the Exit summary even
        // though they post no event of their own.
        if (state == MissionState.Skipped)
            missionsSkipped++;

        if (state != MissionState.Completed
            && state != MissionState.RewardTaken)
        {
            return;
        }

        // The event name combines the persistent id with the mission's ToString text, e.g. "id: 12
        // " followed by that text.
        string name = string.Format("id: {0} {1}", mission.PersistentId, mission);

        var eventParams = new Dict { { "name", name } };
        // The guard above leaves only Completed or RewardTaken here, so one of the branches below
        // always replaces this initial value.
        AnalyticsResult result = AnalyticsResult.InvalidData;
        if (state == MissionState.Completed)
        {
            missionsDone++;
            result = Analytics.CustomEvent("Mission Done", eventParams);
        }
        else if (state == MissionState.RewardTaken)
        {
            // Records which currency paid for the reward, based on the mission's
            // IsRewardTakenWithEnergy flag.
            eventParams.Add("rewardType", mission.IsRewardTakenWithEnergy ? "Energy" : "Pots");
            result = Analytics.CustomEvent("Mission Reward Taken", eventParams);
        }
        Log("Analytics->OnMissionStateChanged->", result);
    }

    private void OnStatGameOver(int score, int energy, SpecialEventType? eventType, SpellType? lastDebuff, Vector3[] skillUsage, 
        int saveMeCount, int overallSkills, float gameplayDuration, int ghostsCount, int buffsCount)
    {
        // Nullable enums are sent as their name, or as the literal text "null" when they have no
        // value.
        AnalyticsResult result = Analytics.CustomEvent("GameOver", new Dict
        {
            {"score", score},
            {"energy", energy},
            {"event", eventType?.ToString() ?? "null"},
            {"debuff", lastDebuff?.ToString() ?? "null" },
            {"saveMeCount", saveMeCount },
            {"overallSkills", overallSkills },
            {"duration", gameplayDuration },
            {"ghostsCount", ghostsCount },
            {"buffsCount", buffsCount },
        });
        Log("Analytics->OnStatGameOver->", result);

        PostSkillsUsageData(skillUsage);
    }

    private void PostSkillsUsageData(Vector3[] skillUsage)
    {
        const int MaxStatsCount = 5;
        if (skillUsage.Length > MaxStatsCount)
        {
            // we can't post more than 10 custom attributes for each event
            Logger.LogError("Analytics manager is not designed to log more than " + MaxStatsCount + " skills usage stats", this);
            return;
        }

        // Index i is cast to SpellType to build each key, so skillUsage must be ordered by
        // SpellType value. The x component is sent as the count, and y and z are used only as the
        // two ends of a time span.
        int skillsCount = skillUsage.Length;
        var skillStats = new Dict(skillsCount * 2);
        for (int i = 0; i < skillsCount; i++)
        {
            string skillName = ((SpellType) i).ToString();
            Vector3 skillStat = skillUsage[i];

            skillStats.Add(skillName + "_count", skillStat.x);
            // Requiring x > 1.5 treats the float count as at least 2, which also keeps x − 1 from
            // being zero. The span is divided by the x − 1 gaps between uses. For example, x = 3,
            // y = 10 and z = 30 give avgTime (30 − 10) / 2 = 10.
            if (skillStat.x > 1.5f
                && skillStat.z - skillStat.y > 0.1f)
            {
                skillStats.Add(skillName + "_avgTime", (skillStat.z - skillStat.y) / (skillStat.x - 1) );
            }
        }
        AnalyticsResult skillStatResult = Analytics.CustomEvent("GameOverSkills", skillStats);
        Log("Analytics->OnStatGameOverSkills->", skillStatResult);
    }

    private void OnStatTutorialStateChanged(TutorialSystem.TutorialState state, int completionCount)
    {
        AnalyticsResult result = Analytics.CustomEvent("Tutorial", new Dict
        {
            {"state", state.ToString() }
            ,{"completions", completionCount }
        });
        Log("Analytics->OnStatTutorialStateChanged->", result);
    }

    private void OnVCShopItemPurchase(ShopItemData itemData)
    {
        // itemLevel carries the level only for skill upgrades and is −1 for every other item type.
        // energy is the StoreFront balance read at the moment this event is sent.
        AnalyticsResult result = Analytics.CustomEvent("Purchase", new Dict
        {
            {"name", itemData.Title },
            {"type", itemData.Type.ToString() },
            {"itemLevel", itemData.Type == ShopItemType.SkillUpgrade ? itemData.Level : -1 },
            {"energy", Singleton<StoreFront>.Instance.EnergyAmount },
            {"cost", itemData.PriceInt },
        });
        Log("Analytics->OnShopItemPurchase->", result);
    }

    /// <summary>
    /// Called directly by other code rather than through EventRelay, unlike the handlers above.
    /// </summary>
    public void ReportIAPFail(string productId, PurchaseFailureReason reason)
    {
        AnalyticsResult result = Analytics.CustomEvent("IAPFailed", new Dict
        {
            {"productId", productId },
            {"reason", reason.ToString() },
        });
        Log("Analytics->ReportIAPFail->", result);
    }

    public void ReportIAPValidationFailed(string productId, ValidationStep step)
    {
        AnalyticsResult result = Analytics.CustomEvent("IAPValidationFailed", new Dict
        {
            {"productId", productId },
            {"validationStep", step.ToString() },
        });
        Log("Analytics->ReportIAPValidationFailed->", result);
    }

    private void OnStatShopPageOpened()
    {
        shopPageOpenedCount++;
    }

    private void OnGameplaySceneLoadStateChanged(bool loaded)
    {
        if (loaded)
        {
            gameplaysCount++;
        }
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            float timePlayed = Time.unscaledTime - playStartedTime;

            // Reports the counters gathered since the last resume, or since Init if there has been
            // no resume yet.
            AnalyticsResult result = Analytics.CustomEvent("Exit", new Dict
            {
                { "gameplays", gameplaysCount },
                { "playedTime", timePlayed },
                { "missionsDone", missionsDone },
                { "missionsSkipped", missionsSkipped },
                { "shopOpened", shopPageOpenedCount },
            });
            Log("Analytics->OnApplicationPause->", result);
        }
        else
        {
            // On resume, every counter and the start time restart, so the next Exit event covers
            // only this new foreground stretch.
            gameplaysCount = 0;
            missionsDone = 0;
            missionsSkipped = 0;
            shopPageOpenedCount = 0;
            playStartedTime = Time.unscaledTime;
        }
    }

}
