/*
 * Shows how many active missions are completed and animates an alert badge while any are. The
 * count comes from MissionManager; the animator bool follows it, and a shake trigger repeats every
 * shakeInterval seconds while the count is above zero. While enabled, the badge listens to
 * EventRelay mission changes. A Completed change sets the bool, restarts shaking and fires the
 * counter trigger without touching the text, while RewardTaken re-reads the count.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CombiButton), typeof(Animator))]
public class MissionAlertBehaviour : MonoBehaviour
{
    /// <summary>
    /// hasCompletedMissions {bool}
    /// </summary>
    private static readonly int boolHasCompletedId = Animator.StringToHash("hasCompletedMissions");

    /// <summary>
    /// noteAlert {trigger}
    /// </summary>
    private static readonly int triggerShakeId = Animator.StringToHash("noteAlert");

    /// <summary>
    /// counterIncrement {trigger}
    /// </summary>
    private static readonly int triggerCounterId = Animator.StringToHash("counterIncrement");

    [SerializeField]
    [NonNull]
    private Text textCounter;

    private Animator anim;

    [SerializeField]
    private float shakeInterval = 15f;

    private void Awake()
    {
        this.anim = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        // Reading the count before subscribing makes the text and bool match the manager's state
        // at enable time.
        this.RefreshCounter();

        EventRelay.OnMissionStateChanged += this.OnMissionStateChanged;

        if (Singleton<MissionManager>.Instance.GetCompletedActiveMissionsCount() > 0)
        {
            this.StartShaking();
        }
    }

    private void OnDisable()
    {
        EventRelay.OnMissionStateChanged -= this.OnMissionStateChanged;
        this.CancelInvoke();
    }

    private void RefreshCounter()
    {
        int completedCount = Singleton<MissionManager>.Instance.GetCompletedActiveMissionsCount();

        this.textCounter.text = completedCount.ToString();
        this.anim.SetBool(boolHasCompletedId, completedCount > 0);

        // A zero count stops the shake, while a positive count leaves any running shake schedule
        // alone.
        if (completedCount < 1)
        {
            this.CancelInvoke();
        }
    }

    private void OnMissionStateChanged(Mission mission, int slotIdx, MissionState state)
    {
        if (state == MissionState.Completed)
        {
            // The bool is forced true here instead of re-reading the count.
            this.anim.SetBool(boolHasCompletedId, true);
            this.StartShaking();
            this.anim.SetTrigger(triggerCounterId);
        }
        else if (state == MissionState.RewardTaken)
        {
            this.RefreshCounter();
        }
    }

    private void StartShaking()
    {
        // Cancelling first keeps one schedule on repeated calls, and the zero delay makes the
        // first shake fire at once.
        this.CancelInvoke();
        this.InvokeRepeating(nameof(OnTriggerShake), 0f, shakeInterval);
    }

    private void OnCounterIncrementTriggered()
    {
        this.RefreshCounter();
    }

    private void OnTriggerShake()
    {
        this.anim.SetTrigger(triggerShakeId);
    }
}
