/*
 * Counts buff pickups toward a mission target. While the mission is tracked and not completed, it
 * listens to spell effect events and adds one to Progress for each qualifying non-skill effect
 * outside the tutorial. It completes the mission when Progress reaches the target. The target is
 * copied into ProgressMax before the base slot assignment, which may then restore saved progress
 * or fill it for a completed mission.
 */
using UnityEngine;

public class MissionBuffPickup : Mission {
    #region Inspector
    [SerializeField]
    private bool negativeOnly;

    [MissionType(MissionType.During1Gameplay, MissionType.During1Session, MissionType.Persistent)]
    [SerializeField]
    private MissionType type;

    [Header("Specific")]
    [SerializeField]
    private int targetAmount = 20;
    #endregion

    #region Properties
    public override MissionType Type { get { return type; } }
    public override Color MarkerColor { get { return new Color(0.14f, 0.42f, 0.37f); } }
    #endregion

    #region Methods
    /// <summary>
    /// ProgressMax must be set before base.AssignToSlot, because the base copies ProgressMax into
    /// Progress for missions that are already completed.
    /// </summary>
    public override void AssignToSlot(int slotIdx, int persistentId, int orderIdx, bool isCompleted, bool isAchievement) {
        ProgressMax = targetAmount;

        base.AssignToSlot(slotIdx, persistentId, orderIdx, isCompleted, isAchievement);
    }

    public override void StartTracking(MissionTrackingType type) {
        base.StartTracking(type); // no need anymore - check for call multiple times inside
        if (!IsCompleted) {
            // When the mission is already tracking, base.StartTracking runs the overridden
            // StopTracking, which unsubscribes first, so this handler is never added twice.
            EventRelay.OnSpellEffectChanged += OnSpellEffectChanged;
        }
    }

    public override void StopTracking(MissionTrackingType type) {
        EventRelay.OnSpellEffectChanged -= OnSpellEffectChanged;
        base.StopTracking(type);
    }

    #region Achievement
    /// <summary>
    /// Call this before AssignToSlot, since targetAmount is copied into ProgressMax only there; it
    /// returns this so the call can be chained.
    /// </summary>
    public Mission InitForAchievement(int targetAmount, MissionType type, bool negativeOnly) {
        this.targetAmount = targetAmount;
        this.negativeOnly = negativeOnly;
        this.type = type;

        return this;
    }
    #endregion

    #region Listeners
    private void OnSpellEffectChanged(Spell spell, bool isSkill, SpellState state, object customData) {
        if (isSkill || GameManager.TutorialManager.IsRunning) {
            return;
        }

        // With negativeOnly, a debuff counts when it finishes; otherwise any buff, positive or
        // negative, counts when it starts.
        if (negativeOnly) {
            if (!spell.IsNegativeEffect || state != SpellState.Finished) {
                return;
            }
        }
        else {
            if (state != SpellState.Started) {
                return;
            }
        }

        if (++Progress >= ProgressMax) {
            MarkAsCompleted();
        }
        else {
            RefreshProgress();
        }
    }
    #endregion
    #endregion

    #region Editor Addition
    private void Reset() {
        title = "Buff pickup";
        description = "Pick up X buffs";
    }

    public override string ToString() {
        return string.Format("{0}, count: {1}, type: {2}", this.Title, targetAmount, type);
    }
    #endregion
}
