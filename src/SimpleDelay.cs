/*
 * A value-type timer that compares the time passed since a start timestamp with a duration,
 * reading either Time.time or Time.unscaledTime. Because it is a struct, a copy has its own
 * timestamp, so Start and ShiftReset only take effect when called through the field that holds it.
 */
using UnityEngine;

public struct SimpleDelay {
    private float startTimestamp;
    private float duration;
    private bool useScaledTime;

    public SimpleDelay(float duration, bool useScaledTime = true, bool initiallyFinished = false) {
        this.duration = duration;
        this.useScaledTime = useScaledTime;
        this.startTimestamp = 0;

        startTimestamp = CurrentTimestamp;

        if (initiallyFinished) {
            // Moving the start back by one duration makes TimePassed equal to duration at once, so
            // Finished is true straight away.
            startTimestamp -= duration; // Will be finished right after initialization
        }
    }

    private float CurrentTimestamp {
        get {
        return useScaledTime ? Time.time : Time.unscaledTime;
        }
    }

    public float StartTimestamp {
        get {
            return startTimestamp;
        }
    }

    public float TimePassed {
        get {
            return CurrentTimestamp - startTimestamp;
        }
    }

    public float Duration {
        get {
            return duration;
        }

        set {
            duration = value;
        }
    }

    public bool Finished {
        get {
            return TimePassed >= duration;
        }
    }

    /// <summary>
    /// Not clamped: 3 seconds into a 2 second delay gives 1.5, and a zero duration gives infinity
    /// or NaN.
    /// </summary>
    public float T {
        get {
            return TimePassed / duration;
        }
    }

    public float TimeAfterFinished {
        get {
            // Negative until the delay finishes.
            return TimePassed - Duration;
        }
    }

    public void Start() {
        startTimestamp = CurrentTimestamp;
    }

    public void ShiftReset() {
        // Keeps any overshoot: with duration 1, start 10 and now 11.3, the start moves to 11 and
        // 0.3 has passed. If several durations were missed, one shift still leaves it finished.
        startTimestamp += duration;
    }
}
