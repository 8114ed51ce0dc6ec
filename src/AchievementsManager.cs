using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;


public class AchievementsManager : Singleton<AchievementsManager> {
    public enum LoadStatus
    {
        NotLoaded,
        Loading,
        Loaded
    }

    public enum LeaderboardName 
    {
        Score
    }
    
    private Leaderboard[]                       leaderboards;
    private Achievement[]                       achievements;

    private Dictionary<string, string>          leaderboardsIds = new Dictionary<string, string>();
    private Dictionary<string, string>          achievementsIds = new Dictionary<string, string>();

    private LoadStatus                          achievementsStatus;

    private int                                 lastReportedIndex;

    #region interface properties
    public bool Authenticating {
        get { return mAuthenticating; }
        private set { mAuthenticating = value; }
    }
    #endregion

    protected override void Init() {
        {
            TextAsset ids = Resources.Load<TextAsset>("gpResources");
            string[] entries = ids.text.Split(new char[]{'\n'});
            foreach(string entry in entries) {
                string[] parts = entry.Split(new char[]{','});
                if(parts[0].StartsWith("achievement")) {
                    string platformId = parts[1].Substring(1, parts[1].Length - 2);
                    achievementsIds.Add(parts[0].Substring(11), platformId);
                } else if(parts[0].StartsWith("leaderboard")) {
                    string platformId = parts[1].Substring(1, parts[1].Length - 2);
                    leaderboardsIds.Add(parts[0].Substring(11), platformId);
                }
            }
        }

        #if DEBUG_IMPORTANT
        GooglePlayGames.OurUtils.Logger.WarningLogEnabled = false;
        #endif
        PlayGamesPlatform.DebugLogEnabled = false;

        PlayGamesPlatform.Activate();

        string name = LeaderboardName.Score.ToString();
        string id = leaderboardsIds[name];
        leaderboards = new Leaderboard[] {
            new Leaderboard(name, id),
        };

        PlayGamesPlatform.Instance.SetDefaultLeaderboardForUI(id);

        CreateAchievements();

        SocialAuthenticate();
    }

    private void CreateAchievements() {
        

        GameObject achievementsObject = new GameObject("Achievements");
        DontDestroyOnLoad(achievementsObject);

        const int IDX_OFFSET = (1 << 30) - 1;

        int i = -1;

        var ids = achievementsIds;
        List<Achievement> achievements = new List<Achievement>(32);
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionScore>().InitForAchievement(200000, MissionType.Persistent), ++i + IDX_OFFSET, ids["IronMan"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionEnergy>().InitForAchievement(50000, MissionType.Persistent), ++i + IDX_OFFSET, ids["Storehouse"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionEnergy>().InitForAchievement(100000, MissionType.Persistent), ++i + IDX_OFFSET, ids["PortalsPowerStorage"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionReleaseGhosts>().InitForAchievement(100, MissionType.Persistent), ++i + IDX_OFFSET, ids["NeedMoreGhosts"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionReleaseGhosts>().InitForAchievement(500, MissionType.Persistent), ++i + IDX_OFFSET, ids["BreakerOfChains"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionBuffPickup>().InitForAchievement(500, MissionType.Persistent, false), ++i + IDX_OFFSET, ids["StarCollector"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionBuffPickup>().InitForAchievement(1000, MissionType.Persistent, false), ++i + IDX_OFFSET, ids["Stargazer"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionSpendEnergy>().InitForAchievement(25000, MissionType.Persistent), ++i + IDX_OFFSET, ids["Shopaholic"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionUseSkills>().InitForAchievement(MissionType.Persistent, false), ++i + IDX_OFFSET, ids["GottaTryemAll"], achievements.Count));

        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionKeepFinger>().InitForAchievement(180), ++i + IDX_OFFSET, ids["ControlsProMaster"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionScore>().InitForAchievement(3000, MissionType.During1Gameplay), ++i + IDX_OFFSET, ids["MorningGym"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionScore>().InitForAchievement(6000, MissionType.During1Gameplay), ++i + IDX_OFFSET, ids["HeavyLifting"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionEnergy>().InitForAchievement(1000, MissionType.During1Gameplay), ++i + IDX_OFFSET, ids["SolarStation"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionEnergy>().InitForAchievement(2000, MissionType.During1Gameplay), ++i + IDX_OFFSET, ids["NuclearPowerPlant"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionEnergy>().InitForAchievement(3000, MissionType.During1Gameplay), ++i + IDX_OFFSET, ids["PortalsEnergyStation"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionTimeCollapseVsWildHunt>(), ++i + IDX_OFFSET, ids["JustInTime"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionDestroyCastingAngel>().InitForAchievement(1, MissionType.During1Gameplay), ++i + IDX_OFFSET, ids["GreenSignalInterrupt"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionPersonalPortalCollectCount>().InitForAchievement(3), ++i + IDX_OFFSET, ids["TriplePersonalBodyguard"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionDestroyUnitInPortalsCircle>().InitForAchievement(1, MissionType.During1Gameplay, EnemyTypeFlags.Any, 0.4f), ++i + IDX_OFFSET, ids["EmergencyEvacuation"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionInertia>(), ++i + IDX_OFFSET, ids["Goldfinger"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionBuffPickup>().InitForAchievement(1, MissionType.During1Gameplay, true), ++i + IDX_OFFSET, ids["Scout"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionBuffPickup>().InitForAchievement(2, MissionType.During1Gameplay, true), ++i + IDX_OFFSET, ids["Survivalist"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionBuffPickup>().InitForAchievement(5, MissionType.During1Gameplay, true), ++i + IDX_OFFSET, ids["GearBrylls"], achievements.Count));
        achievements.Add(new Achievement(achievementsObject.AddComponent<MissionWatchAllAnimations>(), ++i + IDX_OFFSET, ids["Curiosity"], achievements.Count));
        
        this.achievements = achievements.ToArray();
        CheckLastAchievementIdx(i);

        bool fail = false;
        for (int k = 0; k < this.achievements.Length; k++) {
            if (this.achievements[k].PersistentId != k + IDX_OFFSET) {
                Logger.LogPreErrorLogFormat(this
                                          , "Achievement mission PersistentId value is incorrect. Expected: {0}, Got: {1}"
                                          , k + IDX_OFFSET, this.achievements[k].PersistentId);
                fail = true;
            }
        }

        if (fail)
            Logger.LogError("Error validating achievements list. See log for details", this);

        StartTrackingAchievements(MissionTrackingType.Global);
    }

    private void CheckLastAchievementIdx(int idx) {
        if (idx != achievements.Length - 1)
            Logger.LogErrorFormat(this, "Last achievement idx not correct. Expected: {0}, got: {1}", achievements.Length, idx);
    }

    private IAchievement TryGetAchievementById(IAchievement[] items, string id) {
        for(int i = 0; i < items.Length; ++i) {
            if (items[i].id == id) return items[i];
        }
        return null;
    }

    private void TryLoadAchievements() {
        
    }

    public void TryReportAchievements() {
        var achievements = this.achievements;
        int count = 0;
        int length = achievements.Length;
        int i = 0;
        for (; i < length; i++) {
            if (achievements[(lastReportedIndex + i) % length].TryReportExternal()) {
                if(++count == int.MaxValue) break;
            }
        }
        lastReportedIndex = (lastReportedIndex + i) % length;
    }

    private bool mAuthenticating;
    private void SocialAuthenticate() {
        if (Social.localUser.authenticated || Authenticating) return;

        Authenticating = true;
        Social.localUser.Authenticate((bool success) => {
            Authenticating = false;
            if (success) {
                TryLeaderboardsSync();
                TryLoadAchievements();
            }
            EventRelay.GameplaySceneLoadStateChanged del = new EventRelay.GameplaySceneLoadStateChanged(OnGameplaySceneLoadStateChanged);
            EventRelay.OnGameplaySceneLoadStateChanged -= del;
            EventRelay.OnGameplaySceneLoadStateChanged += del;
            Logger.LogImportant(false, "Game Center authentication status: " + (success ? "Success" : "Failed"), this);
        });
    }

    private void OnGameplaySceneLoadStateChanged(bool loaded) {
        if(Social.localUser.authenticated) {
            TryLeaderboardsSync();
            TryLoadAchievements();
            TryReportAchievements();
        }
        if (loaded) {
            StartTrackingAchievements(MissionTrackingType.Gameplay);
        } else {
            StopTrackingAchievements(MissionTrackingType.Gameplay);
            SaveAllAchievementsPersistent(MissionTrackingType.Global);
        }
    }
    
    private void StartTrackingAchievements(MissionTrackingType trackingTypes) {

        int len = achievements.Length;
        for (int i = 0; i < len; ++i) {
            var a = achievements[i];
            if (a.TrackingType.HasType(trackingTypes))
                a.StartTracking(trackingTypes);
        }
    }
    private void StopTrackingAchievements(MissionTrackingType trackingTypes) {

        int len = achievements.Length;
        for (int i = 0; i < len; ++i) {
            var a = achievements[i];
            if (a.TrackingType.HasType(trackingTypes))
                a.StopTracking(trackingTypes);
        }
    }
    private void SaveAllAchievementsPersistent(MissionTrackingType trackingTypes) {

        int len = achievements.Length;
        for (int i = 0; i < len; ++i) {
            var a = achievements[i];
            if (a.TrackingType.HasType(trackingTypes))
                a.TrySavePersistent();
        }
    }

    private void OnApplicationPause(bool paused) {
        if (paused)
            SaveAllAchievementsPersistent(MissionTrackingType.Gameplay | MissionTrackingType.Global);
    }

    private void OnApplicationQuit() {
        SaveAllAchievementsPersistent(MissionTrackingType.Gameplay | MissionTrackingType.Global);
    }

    #region Leaderboard Implementation
    #region Interface methods

    public Leaderboard GetLeaderboard(LeaderboardName leaderboard) {
        return leaderboards[(int)leaderboard];
    }
    #endregion

    private void TryLeaderboardsSync() {
        TryFetchLeaderboardScores();
        TryPublishLeaderboardScores();
    }

    private void TryPublishLeaderboardScores() {
        for (int i = 0; i < leaderboards.Length; ++i)
            leaderboards[i].TryPostToGameCenter();
    }

    private void TryFetchLeaderboardScores() {
        leaderboards[(int)AchievementsManager.LeaderboardName.Score].TryFetchScores();
    }
    #endregion

    private void ShowConnectionFailedDialog() {
        string serviceName = Application.platform == RuntimePlatform.Android ? "Google Play" : Application.platform == RuntimePlatform.IPhonePlayer ? "Game Center" : "";
        NPBinding.UI.ShowAlertDialogWithSingleButton("Not Signed In",
                                                    string.Format("Please sign in through {0} and try again", serviceName),
                                                    "Ok", null);
    }

    public void OpenLeaderboards(bool tryAuthenticate) {
        if (Social.localUser.authenticated)
            Social.ShowLeaderboardUI();
        else if(tryAuthenticate)
            SocialAuthenticate();
    }
    public void OpenAchievements(bool tryAuthenticate) {
        if (Social.localUser.authenticated)
            Social.ShowAchievementsUI();
        else if (tryAuthenticate)
            SocialAuthenticate();
    }
}
