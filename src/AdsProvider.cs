/*
 * Wraps the Appodeal rewarded video SDK and relays its ad state changes through EventRelay. SDK
 * listener callbacks only queue an entry in a locked static list, and Update drains that list on
 * the main thread, firing one event per entry in arrival order. Init requests Android permissions,
 * initializes rewarded video with the app key and registers this object for callbacks. The list
 * exists only after Init, so Update depends on Init having run. Whether ads are enabled is a
 * stored player setting that defaults to true and announces each change.
 */
using System.Collections.Generic;

using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class AdsProvider : Singleton<AdsProvider>, IPermissionGrantedListener, IRewardedVideoAdListener {
    /// <summary>
    /// One queued callback: which ad type changed and to which state.
    /// </summary>
    private struct AdsCallbackCache {
        public AdType AdType;
        public AdState AdState;

        public AdsCallbackCache(AdType adType, AdState adState) {
            AdType = adType;
            AdState = adState;
        }
    }

    private const string ADS_ENABLED_KEY = "VIDEO_ADS_ENABLED";

    private string appKey = "YOUR_APPODEAL_APP_KEY";

    /// <summary>
    /// Shared between the callback path and Update, so every access locks on this list; locking
    /// while it is still null throws ArgumentNullException.
    /// </summary>
    private static List<AdsCallbackCache> callbacksCache;
    
    public bool AdsEnabled {
        get {
            return PlayerProfile.GetBool(ADS_ENABLED_KEY, true);
        }
        set {
            PlayerProfile.SaveBool(ADS_ENABLED_KEY, value);
            EventRelay.FireOnAdEnabledSettingChanged(value);
        }
    }

    protected override void Init() {
        // A second call is reported, and the list is still replaced, discarding any entries queued
        // in the old one.
        if (callbacksCache != null) {
            Logger.LogError("Multiple calls to AdsProvider Init()", this);
        }

        callbacksCache = new List<AdsCallbackCache>(4);

        Appodeal.requestAndroidMPermissions(this);
        Appodeal.initialize(appKey, Appodeal.REWARDED_VIDEO);
        Appodeal.setRewardedVideoCallbacks(this);
    }

	// It is important to fire all the events in the main thread
    private void Update() {
        // Events fire while the lock is held, so callbacks arriving meanwhile wait and are not
        // lost between the loop and Clear.
        lock (callbacksCache) {
            for (int i = 0; i < callbacksCache.Count; i++) {
                var entry = callbacksCache[i];
                Logger.LogImportantFormat(null, false, "Ad state changed. Type: {0}, State: {1}", entry.AdType, entry.AdState);
                EventRelay.FireOnAdStateChange(entry.AdType, entry.AdState);
            }

            callbacksCache.Clear();
        }
    }

    public bool ShowVideo(string placement) {
        // When nothing is loaded, the SDK's show is not called and false is returned; otherwise
        // the result of show is passed back.
        if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO)) {
            return Appodeal.show(Appodeal.REWARDED_VIDEO, placement);
        }

        return false;
    }

    public bool IsAdLoaded(AdType adType) {
        // Maps game AdType flags onto Appodeal flags; only REWARDED_VIDEO is mapped, so any other
        // type asks isLoaded with 0.
        int flags = 0;
        if ((adType & AdType.REWARDED_VIDEO) != 0)
            flags |= Appodeal.REWARDED_VIDEO;
        return Appodeal.isLoaded(flags);
    }

    /// <summary>
    /// Static so it does not depend on the instance that registered; it runs on whatever thread the
    /// SDK calls back on.
    /// </summary>
    private static void ProcessAdStateChange(AdType adType, AdState adState) {
        lock (callbacksCache) {
            callbacksCache.Add(new AdsCallbackCache(adType, adState));
        }
    }

    public void onRewardedVideoLoaded() {
        ProcessAdStateChange(AdType.REWARDED_VIDEO, AdState.Loaded);
    }

    public void onRewardedVideoFailedToLoad() {
        ProcessAdStateChange(AdType.REWARDED_VIDEO, AdState.FailedToLoad);
    }

    public void onRewardedVideoShown() {
        ProcessAdStateChange(AdType.REWARDED_VIDEO, AdState.Shown);
    }

    public void onRewardedVideoClosed() {
        ProcessAdStateChange(AdType.REWARDED_VIDEO, AdState.Closed);
    }

    public void onRewardedVideoFinished(int amount, string name) {
        ProcessAdStateChange(AdType.REWARDED_VIDEO, AdState.Finished);
    }

    public void writeExternalStorageResponse(int result) {
        
    }

    public void accessCoarseLocationResponse(int result) {
        
    }
}
