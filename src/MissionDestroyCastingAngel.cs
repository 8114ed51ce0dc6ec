/*
 * Counts casting angels whose pooling reason carries both the collected and with-spell flags, and
 * completes when the count reaches targetAmount. The default target of 1 means the first such
 * angel completes the mission. Tracking subscribes to enemy pooling events only while the mission
 * is incomplete, and stopping always unsubscribes before the base saves or clears progress.
 */
using UnityEngine;

public class MissionDestroyCastingAngel : Mission {
    #region Inspector
    [MissionType(MissionType.During1Gameplay, MissionType.During1Session, MissionType.Persistent)]
    [SerializeField]
    private MissionType type;

    [Header("Specific")]
    [SerializeField]
    private int targetAmount = 1;
    #endregion

    #region Data
    /// <summary>
    /// Both flags are required: a reason of Collected alone gives (reason &amp; mask) == Collected,
    /// which is not mask, so the angel is ignored.
    /// </summary>
    private EnemyPoolingReason mask = EnemyPoolingReason.Collected | EnemyPoolingReason.WithSpell;
    #endregion

    #region Properties
    public override MissionType Type { get { return type; } }
    public override Color MarkerColor { get { return new Color(0.99f, 0.99f, 0.48f); } }
    #endregion

    #region Methods
    public override void AssignToSlot(int slotIdx, int persistentId, int orderIdx, bool isCompleted, bool isAchievement) {
        ProgressMax = targetAmount;

        base.AssignToSlot(slotIdx, persistentId, orderIdx, isCompleted, isAchievement);
    }

    public override void StartTracking(MissionTrackingType type) {
        base.StartTracking(type); // no need anymore - check for call multiple times inside
        if (!IsCompleted) {
            // A repeated start cannot double-subscribe, because base.StartTracking calls the
            // overridden StopTracking first, which removes this handler.
            EventRelay.OnEnemyPreparedForPooling += OnEnemyPreparedForPooling;
        }
    }

    public override void StopTracking(MissionTrackingType type) {
        EventRelay.OnEnemyPreparedForPooling -= OnEnemyPreparedForPooling;
        base.StopTracking(type);
    }

    #region Achievement
    /// <summary>
    /// Only takes effect if called before AssignToSlot, which is where targetAmount becomes
    /// ProgressMax.
    /// </summary>
    public Mission InitForAchievement(int targetAmount, MissionType type) {
        this.targetAmount = targetAmount;
        this.type = type;

        return this;
    }
    #endregion

    #region Listeners
    private void OnEnemyPreparedForPooling(EnemyBehaviour enemy, EnemyPoolingReason reason) {
        if (enemy.Type == EnemyType.Angel && enemy.IsCasting && (reason & mask) == mask) {
            // Example with targetAmount 3: the third qualifying angel raises Progress to 3 and
            // calls MarkAsCompleted, which unsubscribes through StopTracking.
            if (++Progress >= ProgressMax) {
                MarkAsCompleted();
            }
            else {
                RefreshProgress();
            }
        }
    }
    #endregion
    #endregion

    #region Editor Addition
    private void Reset() {
        title = "Just in time";
        description = "Collect X casting angels with Personal Portal";
    }

    public override string ToString() {
        return string.Format("{0}, count: {1}, type: {2}", this.Title, targetAmount, type);
    }
    #endregion
}
