/*
 * Main menu page that shows the energy amount, drives the Get Energy button from ad events, starts
 * the game or the tutorial, opens the other menu pages, and asks before sending the app to the
 * background on the Android back key. Init draws the current state and subscribes to store and ad
 * events. For a player who has never completed the tutorial, it also hides the chosen objects and
 * moves the play button. OnDestroy removes those subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using Velvofen;

#region DisallowMultipleComponent, AddComponentMenu

[DisallowMultipleComponent]
[AddComponentMenu("Pages/PageMainHandlers")]

#endregion

public class PageMainHandlers : UIPage
{
    [NonNull]
    [Header("Get Energy")]
    [SerializeField]
    private Text textEnergyValue;

    [SerializeField]
    [NonNull]
    private Button btnGetEnergy;

    [Header("Other")]
    [SerializeField]
    [NonNull]
    private CanvasGroup aliensCanvas;

    [SerializeField]
    [NonNull]
    private Button btnPlay;

    [SerializeField]
    [NonNull]
    private Button btnPlayTutorial;

    [NonNull]
    [SerializeField]
    private RectTransform leftBottomButtonsGroup;

    [NonNull]
    [SerializeField]
    private SimpleToggle musicToggle;

    /// <summary>
    /// Added to the play button's anchored y only while the tutorial has never been completed.
    /// Example: a y of 50 with -100 gives -50.
    /// </summary>
    [SerializeField]
    private float playButtonOffset = -100f;

    [Header("Objects to disable before Tutorial")]
    [SerializeField]
    private GameObject[] objectsToDisable;

    /// <summary>
    /// Stops a second exit dialog from stacking while one is showing.
    /// </summary>
    private bool exitPopupOpened;

    private string[] exitButtons = new string[2] { "Yes", "No" };

    public override void Init(PageType pageType, params UIPage[] pageChildPopupPages)
    {
        base.Init(pageType, pageChildPopupPages);

        musicToggle.Set(PlayerProfile.BackgroundMusicOn, false);

        // Only an active aliens canvas starts transparent and is faded in by the page's fade tick;
        // an inactive one is left alone.
        if (aliensCanvas.gameObject.activeSelf)
        {
            aliensCanvas.alpha = 0f;
            dOnFadeTick = (t) => aliensCanvas.alpha = t;
        }

        // Sets the button's interactable state from the current ad and subscribes to ad state
        // changes for later updates.
        CheckGetEnergyAvailability();

        // Draws the current amount first so the text is right before the first event.
        OnEnergyAmountChanged(StoreFront.Instance.EnergyAmount, 0);
        StoreFront.OnEnergyAmountChanged += OnEnergyAmountChanged;

        OnAdEnabledSettingChanged(AdsProvider.Instance.AdsEnabled);
        EventRelay.OnAdEnabledSettingChanged += OnAdEnabledSettingChanged;

        // A completion count below one means the tutorial has never been finished.
        if (TutorialSystem.TutorialManager.CompletionCount < 1)
        {
            for (int i = 0, iMax = objectsToDisable.Length; i < iMax; i++)
            {
                objectsToDisable[i].SetActive(false);
            }

            RectTransform rt = (RectTransform)btnPlay.transform;
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y + playButtonOffset);
        }
    }

    private void OnEnergyAmountChanged(int amount, int deltaAmount)
    {
        textEnergyValue.text = amount.ToString();
    }

    private void CheckGetEnergyAvailability()
    {
        btnGetEnergy.interactable = AdsProvider.Instance.IsAdLoaded(AdType.REWARDED_VIDEO);
        EventRelay.OnAdStateChange += OnAdStateChange;
    }

    private void OnAdStateChange(AdType adType, AdState adState)
    {
        if (adType == AdType.REWARDED_VIDEO)
        {
            // Loaded enables the button; Closed queries again whether a rewarded video is loaded;
            // other states leave it unchanged.
            if (adState == AdState.Loaded)
            {
                btnGetEnergy.interactable = true;
            }
            else if (adState == AdState.Closed)
            {
                btnGetEnergy.interactable = AdsProvider.Instance.IsAdLoaded(AdType.REWARDED_VIDEO);
            }
        }
    }

    private void OnAdEnabledSettingChanged(bool enabled)
    {
        // The ads setting hides or shows the button, separately from its interactable state.
        btnGetEnergy.gameObject.SetActive(enabled);
    }

    private void OnDestroy()
    {
        StoreFront.OnEnergyAmountChanged -= OnEnergyAmountChanged;
        EventRelay.OnAdStateChange -= OnAdStateChange;
        EventRelay.OnAdEnabledSettingChanged -= OnAdEnabledSettingChanged;
    }

#region Android Back Button

    public override void OnAndroidBackButtonPressed()
    {
        if (exitPopupOpened) return;
        exitPopupOpened = true;

        NPBinding.UI.ShowAlertDialogWithMultipleButtons("Exit",
                                                        "Are you sure ?",
                                                        exitButtons,
                                                    (result) =>
                                                    {
                                                        // Cleared on any result, so the dialog can be shown
                                                        // again.
                                                        exitPopupOpened = false;
                                                        if (result == exitButtons[0])
                                                        {
                                                            try
                                                            {
                                                                // On Yes, calls Activity.moveTaskToBack(true) on
                                                                // Unity's current activity, which sends the app to
                                                                // the background instead of quitting it; any
                                                                // exception is logged and the app stays in front.
                                                                using (AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                                                                if (cls != null)
                                                                {
                                                                    using (AndroidJavaObject act = cls.GetStatic<AndroidJavaObject>("currentActivity"))
                                                                    if (act != null) act.Call<bool>("moveTaskToBack", new object[] { true });
                                                                }
                                                            }
                                                            catch (System.Exception e)
                                                            {
                                                                Logger.LogError("Cannot move app task to background " + e.Message, this);
                                                            }
                                                        }
                                                    });
    }

#endregion

#region UI Events

    public void OnButtonPlayPressed()
    {
        // Players who have finished the tutorial go to the pre-game page; others are sent into the
        // tutorial.
        if (TutorialSystem.TutorialManager.CompletionCount > 0)
        {
            Close(MainMenuManager.Instance.PagePreGameHandlers);
        }
        else
        {
            OnButtonPlayTutorialPressed();
        }
    }

    public void OnButtonPlayTutorialPressed()
    {
        // The scene must be set before Open, because the loading page loads it once opened; true
        // marks the level as tutorial mode.
        MainMenuManager.Instance.PageLoadingHandlers.SetSceneToLoadType(SceneType.Level, true);
        MainMenuManager.Instance.PageLoadingHandlers.Open(this);
    }

    public void OnButtonSettingsPressed()
    {
        MainMenuManager.Instance.PopupSettingsHandlers.Open(this);
    }

    public void OnButtonShopPressed()
    {
        Close(MainMenuManager.Instance.PageShopHandlers);
    }

    public void OnButtonGetEnergyPressed()
    {
        // Checked again at press time; without a loaded ad an error popup opens instead of the
        // reward popup.
        if (AdsProvider.Instance.IsAdLoaded(AdType.REWARDED_VIDEO))
        {
            MainMenuManager.Instance.PopupGetEnergyHandlers.Open(this);
        }
        else
        {
            PopupErrorHandlers peh = MainMenuManager.Instance.PopupErrorHandlers;
            peh.SetErrorMessage("Sorry, Ad is still loading :(");
            peh.Open(this);
        }
    }

    public void OnButtonLeaderboardsPressed()
    {
        AchievementsManager.Instance.OpenLeaderboards(true);
    }

    public void OnButtonAchievementsPressed()
    {
        AchievementsManager.Instance.OpenAchievements(true);
    }

#endregion
}
