/*
 * Wraps one Mission as a platform achievement and posts its progress to Google Play Games through
 * Unity's Social API. The constructor binds the mission to a persistent slot, subscribes Report to
 * the mission's progress refreshes, and picks a completion callback by mode. In one-event mode
 * (OneEvent, type 0 or AbsoluteHidden), a completed mission is posted as a full unlock, and the
 * completion is remembered in PlayerProfile so it can be posted again later. Other missions send
 * their progress as steps. BeingPosted blocks a second post until the platform callback runs.
 */
using System;
using UnityEngine;
using GooglePlayGames;

public class Achievement {

    #region Service Methods
    public Achievement(Mission mission, int persistentId, string achievementId, int orderId) {
        this.mission = mission;
        this.Id = achievementId;
        // PlayerProfile key for the remembered one-event completion. The cache stays set until a
        // post succeeds on the platform.
        cacheId = achievementId + "_cache";
        OrderId = orderId;

        isCompletedCache = PlayerProfile.GetBool(cacheId, false);

        mission.AssignToSlot(0, persistentId, -1, false, true);
        mission.OnProgressRefresh += Report;

        // Marks an AbsoluteHidden mission that was already completed at load, so a later
        // ReportExternal can unlock it.
        if (mission.AchievementType == AchievementMissionType.AbsoluteHidden && mission.IsCompleted)
            SetIsCompletedCache();
        
        CreateEmptyAchievement();

        // Step mode removes only the amount actually sent (reportCacheProgress) from persistent
        // progress, and only on success. A failed post leaves the progress in place to be sent
        // again.
        if (!GetIsOneEventMode())
            dReportedCallback = (bool success) => {
                ProcessPostingResult(success);
                if (success) ClearCache(reportCacheProgress);
                BeingPosted = false;
            };
        else
            dReportedCallback = (bool success) => {
                ProcessPostingResult(success);
                BeingPosted = false;
            };
    }
    #endregion
    
    #region Internal logic
    public string Id { get; private set; }
    public int OrderId { get; private set; }
    public int PersistentId { get { return mission.PersistentId; } }
    public bool BeingPosted { get; private set; }
    public MissionTrackingType TrackingType { get { return mission.TrackingType; } }

    private UnityEngine.SocialPlatforms.IAchievement  achievement;
    private Mission mission;
    private bool isCompletedCache;
    private string cacheId;

    private Action<bool> dReportedCallback;

    private long reportCacheProgress;
    private double reportCacheDProgress;

    /// <summary>
    /// Reads the platform's unlock state. When the user is not signed in this returns false, so
    /// callers also check authentication on their own.
    /// </summary>
    private bool IsCompleted {
        get {
            if (!Social.localUser.authenticated) return false;
            var a = PlayGamesPlatform.Instance.GetAchievement(Id);
            return a != null && a.IsUnlocked;
        }
    }

    private void ProcessPostingResult(bool success) {
    }

    private bool GetCanPostToGameCenter() {
        var res = !BeingPosted
               && achievement != null
               && !IsCompleted
               && Social.localUser.authenticated
               ;
        // One-event mode needs a remembered completion. Step mode needs some progress to send.
        return res && (GetIsOneEventMode() ? isCompletedCache : (mission.Progress > 0));
    }

    private bool GetIsOneEventMode() {
        return mission.Type == MissionType.OneEvent || mission.Type == 0 || mission.AchievementType == AchievementMissionType.AbsoluteHidden;
    }

    private void SetIsCompletedCache() {
        if (!isCompletedCache) {
            isCompletedCache = true;
            PlayerProfile.SaveBool(cacheId, true);
        }
    }

    private void CreateEmptyAchievement() {
        if (achievement == null) {
            achievement = Social.CreateAchievement();
            achievement.id = Id;
        }
    }

    private void ClearCache(long postedAmount) {
        mission.ClearProgressPersistent(postedAmount);
    }

    /// <summary>
    /// Runs on each mission progress refresh. In step mode it posts only when the platform's
    /// current steps plus the new steps reach TotalSteps. Smaller amounts stay in the mission until
    /// the manager calls TryReportExternal.
    /// </summary>
    private void Report() {
        if (GetIsOneEventMode())
        {
            if (mission.IsCompleted)
            {
                SetIsCompletedCache();
                ReportExternal();
            }
        }
        else if(GetCanPostToGameCenter())
        {
            var progress = mission.Progress;
            // Large maxima count in steps of a thousandth, as ReportExternal sends them.
            if (mission.ProgressMax > 10000L)
                progress /= mission.ProgressMax / 1000L;
            var a = PlayGamesPlatform.Instance.GetAchievement(Id);

            // Uses the platform's cached steps. A null achievement means nothing is posted from
            // here.
            if (a != null && a.CurrentSteps + progress >= a.TotalSteps)
                ReportExternal();
        }
    }
    #endregion

    #region Interface methods
    /// <summary>
    /// Missions already unlocked on the platform are not tracked again.
    /// </summary>
    public void StartTracking(MissionTrackingType type) {
        if(!IsCompleted)
            mission.StartTracking(type);
    }

    public void StopTracking(MissionTrackingType type) {
        if(mission.IsTracking)
            mission.StopTracking(type);
    }

    public void TrySavePersistent() {
        if (mission.Type == MissionType.Persistent)
            mission.SavePersistent();
    }

	public bool TryReportExternal()
	{
		return ReportExternal();
	}

    protected bool ReportExternal() {
        if (!GetCanPostToGameCenter()) return false;

        if (GetIsOneEventMode()) {
            // Either the live mission state or the remembered cache lets the unlock through.
            if (!mission.IsCompleted && !isCompletedCache) return false;
            achievement.percentCompleted = 100;

            BeingPosted = true;
            achievement.ReportProgress(dReportedCallback);
            return true;
        }

        long progress = mission.Progress;
        var unlockableAchievement = PlayGamesPlatform.Instance.GetAchievement(Id);
        if (unlockableAchievement == null) { Logger.LogErrorFormat(null, "Achievement {0} not found while reporting in ReportExternal", Id); return false; }
        if (unlockableAchievement.IsUnlocked) return false;

        // Example: ProgressMax 50000 gives 50 per step. Progress 1234 sends 24 steps and records
        // 1200 as sent, so 34 stays in the mission after ClearCache. Progress under 50 returns
        // false without posting.
        var isScaled = mission.ProgressMax > 10000L;
        var progressPerStep = mission.ProgressMax / 1000L;
        if (isScaled && progress < progressPerStep)
            return false;

        BeingPosted = true;
        reportCacheProgress = progress;
        if (isScaled) {
            progress /= progressPerStep;
            reportCacheProgress = progress * progressPerStep;
        }
        
        // Absolute missions send their total, which the platform keeps as at least that many
        // steps. Other missions send the new steps as an increment.
        if (mission.AchievementType == AchievementMissionType.Absolute)
            PlayGamesPlatform.Instance.SetStepsAtLeast(Id, (int)progress, dReportedCallback);
        else
            PlayGamesPlatform.Instance.IncrementAchievement(Id, (int)progress, dReportedCallback);
        return true;
    }
    #endregion
}
