/*
 * A serializable random event that, while inactive, rolls against probability once every
 * reRollInterval seconds and, when a roll succeeds, stays Active for duration seconds. Update is
 * meant to be called every frame and returns true only on the call where the event starts. The
 * timers are created lazily on the first Update, so both start counting from that call.
 */
using System;
using UnityEngine;

[Serializable]
public class DiceRollEvent {
    [SerializeField]
    private float probability = 0.1f;

    [SerializeField]
    private float duration = 5f;

    [SerializeField]
    private float reRollInterval = 1f;

    private SimpleDelay eventActiveCountdown;
    private SimpleDelay eventReRollCountdown;

    private bool active;

    public bool Active {
        get {
            return active;
        }

        private set {
            active = value;
        }
    }

    bool inited;

    /// <summary>
    /// Neither timer starts finished, so no roll can happen until duration seconds after the first
    /// Update.
    /// </summary>
    private void Init() {
        eventActiveCountdown = new SimpleDelay(duration, true);
        eventReRollCountdown = new SimpleDelay(reRollInterval, true);
        inited = true;
    }

    public bool Update() {
        if (!inited)
            Init();

        bool triggered = false;

        // While the active timer runs nothing changes, whether the event is on or still in the
        // initial wait.
        if (!eventActiveCountdown.Finished) {
            return false;
        }

        if (Active) {
            // The first call after an event ends clears Active and restarts the re-roll wait, so
            // the next roll comes at least one interval later.
            Active = false;
            eventReRollCountdown.Start();
        } else {
            if (eventReRollCountdown.Finished) {
                if (UnityEngine.Random.value < probability) {
                    Active = true;
                    triggered = true;
                    eventActiveCountdown.Start();
                } else {
                    // A failed roll moves the next one forward by exactly one interval, keeping
                    // rolls on a fixed grid; with probability 0.1 and interval 1, about one roll
                    // in ten starts the event.
                    eventReRollCountdown.ShiftReset();
                }
            }
        }
        
        return triggered;
    }
}
