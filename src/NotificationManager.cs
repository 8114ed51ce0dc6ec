using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// All Notification outcomes should be sent through this controller object.
/// Notification Manager should be in same UIPage it's Notifications display
/// </summary>
public class NotificationManager : MonoBehaviour
{
    private const int INITIAL_NOTIFICATIONS_ITEMS_POOL_SIZE = 5;

    [SerializeField]
    [NonNull]
    private NotificationItem notificationSample;

    [SerializeField]
    [Tooltip("When more than this amount of items in queue - busy time settings will be used")]
    private int busyThreshold = 1;

    [Tooltip("Fraction of fade out time after which next notification will start to fade in")]
    [Range(0f, 1f)]
    [SerializeField]
    private float displayOverlapFraction = 0.4f;

    [SerializeField]
    [Header("Time Settings")]
    private TextSwitcher.TextSwitcherTimeSettings defaultTimeSettings;

    [SerializeField]
    private TextSwitcher.TextSwitcherTimeSettings busyTimeSettings;

    [Header("Color Settings")]
    [SerializeField]
    private Color defaultTextColor = Color.black;

    [SerializeField]
    private Color defaultBlinkColor = Color.red;

    private ObjectPool<NotificationItem> notificationItemsPool;
    private Queue<NotificationItem> itemsToShow;

    private Transform notificationsParentTr;
    private Vector2 offsetMin;
    private Vector2 offsetMax;

    private bool inited;

    /// <summary>
    /// The last notification that was started to display (not after deque but after actually showing)
    /// Used to identify if status change was made from our last notification
    /// and to reject status change messages from previously shown notifications 
    /// </summary>
    private NotificationItem lastShownItem;

    private bool IsBusy
    {
        get
        {
            // To count currently shown notification - minus 1
            return notificationItemsPool.InUse - 1 > busyThreshold;
        }
    }

    private void Awake()
    {
        // Awake can also be reached early through CheckNonAwakeInit, so this guard keeps the pool
        // and queue from being built twice.
        if (inited) return;
        inited = true;

        notificationSample.CheckTextSwitcherConsistency();

        itemsToShow = new Queue<NotificationItem>(INITIAL_NOTIFICATIONS_ITEMS_POOL_SIZE);
        // Sized to match the queue, so up to five notifications can be in flight before the pool
        // has to grow.
        notificationItemsPool = new ObjectPool<NotificationItem>("Notifications Pool: " + name, notificationSample, INITIAL_NOTIFICATIONS_ITEMS_POOL_SIZE, false);

        // The sample's offsets are captured once so that every reused item is laid out the same
        // way after reparenting.
        RectTransform rt = (RectTransform)notificationSample.transform;
        offsetMin = rt.offsetMin;
        offsetMax = rt.offsetMax;

        // The sample itself is hidden so that only pooled copies ever appear on screen.
        notificationSample.gameObject.SetActive(false);
        notificationsParentTr = notificationSample.transform.parent;
    }

    public void OnNotificationStateChanged(NotificationItem item, TextSwitcher.TextSwitcherState newState)
    {
        // Once an item has fully faded out, it goes back to the pool and the next queued item, if
        // any, is shown without delay.
        if (newState == TextSwitcher.TextSwitcherState.FadedOut)
        {
            notificationItemsPool.PushReparent(item);
            TryShowNotification(item);
        }
        else if (newState == TextSwitcher.TextSwitcherState.StartedFadingOut &&
                 itemsToShow.Count > 0)
        {
            // The next item starts fading in part way through this fade out; for example, with a
            // FadeOutTime of 1 second and a fraction of 0.4, it starts after 0.4 seconds.
            TextSwitcher.TextSwitcherTimeSettings settingsToUse = IsBusy ? busyTimeSettings : defaultTimeSettings;
            float delay = settingsToUse.FadeOutTime * displayOverlapFraction;
            TryShowNotification(item, delay);
        }
    }

#region Used by Editor

    private void Reset()
    {
        defaultTimeSettings = TextSwitcher.TextSwitcherTimeSettings.DefaultSettings;
        busyTimeSettings = TextSwitcher.TextSwitcherTimeSettings.DefaultSettings;
    }

#endregion

    /// <summary>
    /// If a notification is pushed while the page has never been active, Awake has not yet run, so
    /// initialization is forced here and the misuse is logged.
    /// </summary>
    private void CheckNonAwakeInit()
    {
        if (inited == false)
        {
            Awake();
            Logger.LogErrorFormat(this, "{0}: Notifications send while page containing NotificationManager is not active", name);
        }
    }

    private void TryShowNotification(NotificationItem previousItem, float delay = 0f)
    {
        if (itemsToShow.Count < 1) return;

        // A new push (null previous item) starts showing only when its own item is the only one in
        // use; otherwise it waits in the queue. A state change starts the next item only when it
        // comes from the last shown item, so stale callbacks are ignored.
        if (previousItem == null && notificationItemsPool.InUse == 1 ||
            previousItem == lastShownItem)
        {
            // The item is recorded when it starts displaying, not when it is enqueued, so the
            // callback check above matches the item actually on screen.
            lastShownItem = itemsToShow.Dequeue().StartDisplay(delay);
        }
    }

    /// <summary>
    /// Pushes notification with custom text, time, text color and blink settings
    /// </summary>
    public void PushNotification(string text, Color color, TextSwitcher.TextSwitcherTimeSettings timeSettings, bool blink, float blinkTime, Color blinkColor, SoundClip customNotificationSFX = null)
    {
        CheckNonAwakeInit();

        // The item is taken from the pool and fully reset before it is queued, so no leftover
        // text, colors or blink state carry over from earlier use.
        NotificationItem item = notificationItemsPool.PopInactive()
            .Reset(this,
                   text,
                   timeSettings,
                   color,
                   customNotificationSFX == null ? SharedManager.Instance.DefaultNotificationSFX : customNotificationSFX,
                   blink,
                   blinkTime,
                   blinkColor);

        RectTransform itemRt = (RectTransform)item.transform;
        // Passing false keeps the local layout, so the stored offsets below are applied relative
        // to the sample's parent.
        itemRt.SetParent(notificationsParentTr, false);
        itemRt.offsetMin = offsetMin;
        itemRt.offsetMax = offsetMax;

        itemsToShow.Enqueue(item);

        // Passing null marks this as a push rather than a state-change callback.
        TryShowNotification(null);
    }

    /// <summary>
    /// Pushes notification with customized text, time, and text color, but with no blinks
    /// </summary>
    public void PushNotification(string text, Color color, TextSwitcher.TextSwitcherTimeSettings timeSettings)
    {
        PushNotification(text, color, timeSettings, false, 0f, Color.black);
    }

    /// <summary>
    /// Pushes notification with customized text, and text color, but with no blinks
    /// </summary>
    public void PushNotification(string text, Color color)
    {
        CheckNonAwakeInit();

        // Timing is chosen at push time, so a full queue gets the shorter busy settings.
        TextSwitcher.TextSwitcherTimeSettings settingsToUse = IsBusy ? busyTimeSettings : defaultTimeSettings;
        PushNotification(text, color, settingsToUse, false, 0f, Color.black);
    }

    /// <summary>
    /// Pushes notification with customized test, but with default color and time settings, and no blinks
    /// </summary>
    public void PushNotification(string text)
    {
        PushNotification(text, defaultTextColor);
    }
}
