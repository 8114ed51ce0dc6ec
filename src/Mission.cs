using UnityEngine;

/// <summary>
/// Base for missions and achievements: progress, rewards, tracking and saved progress.
/// </summary>
public abstract class Mission : MonoBehaviour {
    #region Delegates
    public event System.Action OnProgressRefresh;
    #endregion

    #region Inspector
    [SerializeField]
    protected string title;
    [SerializeField]
    protected string description;

    [Header("Rewards")]
    [SerializeField]
    private int potsReward;
    [SerializeField]
    private int energyReward;
    #endregion

    #region Properties
    public int SlotIdx { get; protected set; }
    public bool IsTracking { get; private set; }

    #region UI
    public string Title { get { return title; } }
    public string Description { get { return description; } }
    public int PotsReward { get { return potsReward; } }
    public int EnergyReward { get { return energyReward; } }
    public long Progress { get; protected set; }
    public long ProgressMax { get; protected set; }
    /// <summary>
    /// Clamped at 0 so overshooting progress never shows a negative count.
    /// </summary>
    public string ProgressText { get { return Mathf.Max(ProgressMax - Progress, 0) + " to go"; } }
    #endregion

    #region State
    // for my ui animator, distinguish new, incompleted, completed
    public bool IsCompleted { get; protected set; }
    public bool IsRewardTakenWithEnergy { get; protected set; } // to set cost label glyph
    #endregion

    // Persistence
    public int PersistentId { get; private set; }
    public string PersistentIdStr { get; private set; } // for performance
    public int OrderIdx { get; private set; } // for special offers clicking invent menu

    public virtual MissionTrackingType TrackingType { get { return MissionTrackingType.Gameplay; } }
    public bool IsAchievement { get; private set; }
    public virtual AchievementMissionType AchievementType { get { return AchievementMissionType.Normal; } }

    public int GroupId { get { return groupId; } }
    [SerializeField]
    private int groupId;

    public abstract MissionType Type { get; }
    public abstract Color MarkerColor { get; } // wrongClickAlert
    #endregion

    #region Methods
    /// <summary>
    /// Slot must be created first
    /// </summary>
    public virtual void AssignToSlot(int slotIdx, int persistentId, int orderIdx, bool isCompleted, bool isAchievement = false) {
        SlotIdx = slotIdx;
        PersistentId = persistentId;
        // Profile key for saved progress, built once to avoid string building on each save.
        PersistentIdStr = "mission_prog_" + persistentId;
        OrderIdx = orderIdx;
        IsCompleted = isCompleted;
        IsAchievement = isAchievement;

        // Completed missions are shown full; only persistent ones reload saved progress, session
        // ones start at 0.
        if (isCompleted) {
            Progress = ProgressMax;
            // reward must be taken already
        }
        else if (Type == MissionType.Persistent) { // persistent, ai, techCounter
            SimpleProgressFetch();
        }
    }

    private void OnDestroy() {
        // Drops UI subscribers so they do not outlive this object.
        OnProgressRefresh = null;
    }

    protected void RefreshProgress() {
        if (OnProgressRefresh != null) { OnProgressRefresh(); }
    }

    public virtual void SavePersistent() {
        SimpleProgressSave();
    }

    public virtual void ClearProgressPersistent(long amount) {
        // Only normal achievements lose progress; the result is clamped at 0 and saved.
        if (AchievementType == AchievementMissionType.Normal) { // complete or in progress, process like normal mission
            Progress -= amount;
            if (Progress < 0) {
                Progress = 0L;
            }

            SavePersistent();
        }
    }

    /// <summary>
    /// Can be called after completion, so check for duplicate itself.
    /// </summary>
    public virtual void StartTracking(MissionTrackingType type) {
        if (TrackingType == MissionTrackingType.Gameplay && !GameManager.Initialized) {
            Logger.LogErrorFormat(this, "Started tracking gameplay mission {0} while GameManager is not initialized", title);
        }

        // A repeated start first runs the stop path, so persistent progress is saved and per-gameplay
        // progress may be cleared.
        if (IsTracking) {  // Auto handling (called in Tech)
            StopTracking(type);
        }

        IsTracking = true;
    }

    /// <summary>
    /// Can be called when it's not needed, so check for duplicate itself.
    /// </summary>
    public virtual void StopTracking(MissionTrackingType type) {
        if (Type == MissionType.During1Gameplay) {
            if (!IsCompleted) {
                // Per-gameplay progress is dropped at every stop unless completed.
                SimpleProgressClear();
            }
        }
        else if (Type == MissionType.Persistent) {
            SavePersistent();
        }

        IsTracking = false;
    }

    public void TakeReward(bool withEnergy) {
        if (IsAchievement) {
            Logger.LogErrorFormat(this, "{0}: achievement but tried to TakeReward", name);
            return;
        }
        if (withEnergy) {
            Singleton<StoreFront>.Instance.GrantEnergy(energyReward);
        }
        else {
            Singleton<StoreFront>.Instance.GrantPots(potsReward);
        }
        // Stored only to pick the cost label glyph later.
        IsRewardTakenWithEnergy = withEnergy;  // animation for legacy missions
        EventRelay.FireOnMissionStateChanged(this, SlotIdx, MissionState.RewardTaken);
    }

    /// <summary>
    /// Cannot be applied to achievement missions since it never ends
    /// </summary>
    public bool Skip() {
        if (IsAchievement) {
            Logger.LogErrorFormat(this, "{0}: achievement but tried to Skip", name);
            return false;
        }

        // State changes only when MissionManager accepts the skip.
        if (Singleton<MissionManager>.Instance.TrySkipMission(this)) {
            StopTracking(MissionTrackingType.Gameplay | MissionTrackingType.Global);
            EventRelay.FireOnMissionStateChanged(this, SlotIdx, MissionState.Skipped);
            return true;
        }
        return false;
    }

    public bool IsSkippable() {
        return Singleton<MissionManager>.Instance.CanSkipMission(this);
    }

    public MissionTrackingType GetMaxTrackingMask() {
        MissionTrackingType result = MissionTrackingType.Global;
        if (GameManager.Initialized) {
            result |= MissionTrackingType.Gameplay;
        }
        // Gameplay tracking is offered only once GameManager is initialized, limited to this
        // mission's own types.
        return result & TrackingType;
    }

    #region Protected
    /// <summary>
    /// Call it inside inherited class
    /// </summary>
    protected void MarkAsCompleted() {
        // Stops first so persistent progress is saved before being set to the maximum.
        StopTracking(MissionTrackingType.Gameplay | MissionTrackingType.Global);
        IsCompleted = true;
        Progress = ProgressMax;
        RefreshProgress();

        // Achievements never raise the Completed mission state event.
        if (!IsAchievement) {
            EventRelay.FireOnMissionStateChanged(this, SlotIdx, MissionState.Completed);
        }
    }

    #region Progress clear/save/fetch
    protected void SimpleProgressClear() {
        Progress = 0L;
    }

    // Mission - one int/long always, don't need dict or to avoid rewriting whole dict
    protected void SimpleProgressSave() {
        PlayerProfile.SaveLong(PersistentIdStr, Progress);
    }

    protected void SimpleProgressFetch() {
        Progress = PlayerProfile.GetLong(PersistentIdStr);
    }
    #endregion

    #endregion

    public static MissionTrackingType GetAllTrackingTypes() {
        return MissionTrackingType.Gameplay | MissionTrackingType.Global;
    }
    #endregion
}
