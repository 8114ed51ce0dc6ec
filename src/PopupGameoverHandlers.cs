/*
 * Drives the game-over popup: it shows the final score, the best score or a new-record notice, and
 * the energy earned, and it offers rewarded-video doubling, sharing, restart, menu and shop
 * navigation. Init must run before Open, because Open relies on the button label reference and
 * default text that Init captures. Open fills every text from GameManager and PlayerProfile and
 * decides whether doubling is offered. The button handlers then hand off to other pages owned by
 * GameManager.GUIManager: the confirm-purchase popup, the error popup or the loading page. Sharing
 * disables global input, and OnSharingCompleted re-enables it whether the share succeeded or the
 * dialog threw.
 */
#define DEBUG_IMPORTANT

using System;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Random = UnityEngine.Random;

[DisallowMultipleComponent]
[AddComponentMenu("Pages/Popups/PopupGameoverHandlers")]
public class PopupGameoverHandlers : UIPage
{
    [NonNull]
    [SerializeField]
    [Header("Panel Score")]
    private Text textScore;

    [NonNull]
    [SerializeField]
    private Text textBestScoreLabel;

    [NonNull]
    [SerializeField]
    private Text textBestScoreValue;

    [NonNull]
    [SerializeField]
    private Text textBestScoreNotification;

    [NonNull]
    [SerializeField]
    [Header("Panel Energy")]
    private Text textEnergy;

    [NonNull]
    [SerializeField]
    private Button btnDoubleEnergy;

    [NonNull]
    [SerializeField]
    private Text textDoubleEnergy;

    [NonNull]
    [SerializeField]
    private Text textEnergyDoubled;

    [SerializeField]
    private Texture2D shareImage;

    [SerializeField]
    [Header("Sound Settings")]
    private SoundClip openSFX;

    [Header("Text Formatting")]
    [SerializeField]
    private int minDigitsCount = 6;

    [SerializeField]
    private Color32 zeroDigitsColor = new Color(0.16f, 0.37f, 0.95f);

    [SerializeField]
    [TextArea]
    private string doubleEnergyDisabledText = "NO\nSIGNAL";

    private Text btnDoubleEnergyText;

    private string doubleEnergyNormalText;

    [SerializeField]
    [Header("Sharing Settings")]
    private string shareonFBErrorMessage = "Facebook service is not found!";

    [SerializeField]
    private string shareUniversalErrorMessage = "Something went wrong!\nTry another share service!";

    [SerializeField]
    private string shareMessage = "I just scored {score_current} in {game_title_ns} game!";

    [SerializeField]
    private string shareURL = "https://game.example/share";
    #region MONO_EVENTS

    /// <summary>
    /// Unity calls this in the editor when inspector values change, so fixed numbers are written
    /// into the score and energy texts to preview the current minDigitsCount and zeroDigitsColor
    /// formatting.
    /// </summary>
    private void OnValidate()
    {
        if (textScore != null)
        {
            textScore.text = SharedManager.FormatScoreOrEnergy(1340, zeroDigitsColor, minDigitsCount);
        }

        if (textEnergy != null)
        {
            textEnergy.text = SharedManager.FormatScoreOrEnergy(521, zeroDigitsColor, minDigitsCount);
        }
    }

    #endregion MONO_EVENTS

    #region PUBLIC_METHODS

    public override void Init(PageType pageType, params UIPage[] pageChildPopupPages)
    {
        base.Init(pageType, pageChildPopupPages);
        // Static placeholders are resolved once here, and the per-share values are filled later by
        // ApplyDynamicFormat in OnButtonShareUniversalPressed.
        shareMessage = StringsFormatter.ApplyStaticFormat(shareMessage);
        btnDoubleEnergyText = btnDoubleEnergy.GetComponentInChildren<Text>(true);
        // The button's designed label is saved so that Open can switch back to it after having
        // shown doubleEnergyDisabledText.
        doubleEnergyNormalText = btnDoubleEnergyText.text;

        // Only Init restores this initial visibility, so after a doubling has hidden the button it
        // stays hidden on later Opens of the same instance.
        btnDoubleEnergy.gameObject.SetActive(true);
        textEnergyDoubled.gameObject.SetActive(false);
    }

    public override void Open(UIPage previousPage, bool immidiate = false)
    {
        openSFX.Play();
        SharedManager.SetVolumeScaleSlot(GUIManager.POPUPS_VOLUME_SCALE_SLOT, GameManager.GUIManager.PopupsVolumeScale, true);
        SharedManager.ResetPitchScaleSlots(true);
        // On a new record, the best-score label and value are hidden and the notification is shown
        // instead, because the latest score already is the best.
        bool isNewRecord = GameManager.IsLastScoreRecord;
        textScore.text = SharedManager.FormatScoreOrEnergy(PlayerProfile.DefaultScoreLatestLong, zeroDigitsColor, minDigitsCount);
        textBestScoreNotification.gameObject.SetActive(isNewRecord);
        textBestScoreLabel.gameObject.SetActive(!isNewRecord);
        textBestScoreValue.gameObject.SetActive(!isNewRecord);

        if (isNewRecord)
        {
            PlayerProfile.RateManager.TryPromptIfStrictAndSoft();
        }
        else
        {
            textBestScoreValue.text = SharedManager.FormatScoreOrEnergy(PlayerProfile.DefaultScoreRecordLong, zeroDigitsColor, minDigitsCount);
        }

        // Doubling is offered only with a positive energy and a loaded rewarded video; with 0
        // energy the button stays visible but is not interactable and shows the disabled text.
        bool canDoubleEnergyWithVideo = GameManager.Energy > 0 && Singleton<AdsProvider>.Instance.IsAdLoaded(AdType.REWARDED_VIDEO);
        textEnergy.text = SharedManager.FormatScoreOrEnergy(GameManager.Energy, zeroDigitsColor, minDigitsCount);
        btnDoubleEnergy.interactable = canDoubleEnergyWithVideo;
        btnDoubleEnergyText.text = canDoubleEnergyWithVideo ? doubleEnergyNormalText : doubleEnergyDisabledText;

        // With ads disabled, both the button and its caption are hidden whatever
        // canDoubleEnergyWithVideo decided.
        if (!Singleton<AdsProvider>.Instance.AdsEnabled)
        {
            btnDoubleEnergy.gameObject.SetActive(false);
            textDoubleEnergy.gameObject.SetActive(false);
        }

        base.Open(previousPage, immidiate);
    }

    #endregion PUBLIC_METHODS

    #region UI_STUFF

    #region PRIVATE_METHODS

    /// <summary>
    /// Every share path ends here, including the catch blocks that call it with CLOSED, so global
    /// input is always turned back on.
    /// </summary>
    private void OnSharingCompleted(eShareResult result)
    {
        InputManager.SetGlobalInputEnabled(true);
    }

    #endregion PRIVATE_METHODS

    #region PUBLIC_METHODS

    #region BUTTONS

    public void OnButtonDoubleEnergyPressed()
    {
        // The ad may have been consumed since Open evaluated it, so this is checked again before
        // the confirm popup opens.
        if (!Singleton<AdsProvider>.Instance.IsAdLoaded(AdType.REWARDED_VIDEO))
        {
            return;
        }

        GameManager.GUIManager.PopupConfirmPurchaseHandlers.SetParams(delegate (bool confirmed)
        {
            if (confirmed)
            {
                // The text is computed from the energy before it is added. For example, 521 energy
                // displays 1042, and then AddEnergyImmidiately receives the current 521 as the
                // increment.
                textEnergy.text = SharedManager.FormatScoreOrEnergy(GameManager.Energy * 2, zeroDigitsColor, minDigitsCount);
                btnDoubleEnergy.gameObject.SetActive(false);
                textEnergyDoubled.gameObject.SetActive(true);
                GameManager.AddEnergyImmidiately(GameManager.Energy, EnergyIncrementSource.DoubleEnergyWithVideo);
                // This reads GameManager.Energy after the add, so the temp score receives the
                // doubled value before Reset(true) is called.
                PlayerProfile.EnergyScore.SetTempScore(GameManager.Energy);
                PlayerProfile.EnergyScore.Reset(true);
            }
        }, textEnergyDoubled.text, string.Empty, "double_energy");

        GameManager.GUIManager.PopupConfirmPurchaseHandlers.Open(this);
    }

    public void OnButtonShareFacebookPressed()
    {
        // Unlike universal sharing, global input is not disabled here, and the same error popup is
        // shown whether the service is missing or the dialog throws.
        if (NPBinding.Sharing.IsFBShareServiceAvailable())
        {
            Logger.LogImportant(false, "Starting sharing to Facebook", this);
            FBShareComposer fbShareComposer = new FBShareComposer();
            fbShareComposer.URL = shareURL;

            try
            {
                NPBinding.Sharing.ShowView(fbShareComposer, OnSharingCompleted);
            }
            catch (Exception ex)
            {
                Logger.LogErrorFormat(this, "Error presenting share on Facebook dialog: {0}", ex.Message);
                OnSharingCompleted(eShareResult.CLOSED);
                ShowShareError(shareonFBErrorMessage);
            }
        }
        else
        {
            ShowShareError(shareonFBErrorMessage);
        }
    }

    public void OnButtonShareUniversalPressed()
    {
        Logger.LogImportant(false, "Starting Universal sharing", this);
        string text = StringsFormatter.ApplyDynamicFormat(shareMessage);
        InputManager.SetGlobalInputEnabled(false);
        ShareSheet shareSheet = new ShareSheet();
        shareSheet.URL = shareURL;
        shareSheet.Text = text;
        // Facebook is excluded from the sheet because it has its own button and path.
        shareSheet.ExcludedShareOptions = new eShareOptions[1]
        {
            eShareOptions.FB
        };

        if (shareImage != null)
        {
            shareSheet.AttachImage(shareImage);
        }

        // If the dialog fails to open, the completion callback never fires, so it is invoked
        // manually to re-enable the input disabled above.
        try
        {
            NPBinding.Sharing.ShowView(shareSheet, OnSharingCompleted);
        }
        catch (Exception ex)
        {
            Logger.LogErrorFormat(this, "Error presenting Universal share dialog: {0}", ex.Message);
            OnSharingCompleted(eShareResult.CLOSED);
            ShowShareError(shareUniversalErrorMessage);
        }
    }

    private void ShowShareError(string message)
    {
        PopupErrorHandlers popupErrorHandlers = GameManager.GUIManager.PopupErrorHandlers;
        popupErrorHandlers.SetErrorMessage(message, null);
        popupErrorHandlers.Open(this);
    }

    public void OnButtonRestart()
    {
        // A restart closes the gameplay page toward the loading page, whereas the menu button
        // opens the loading page on top of this popup.
        GameManager.GUIManager.PageLoadingHandlers.SetSceneToLoadType(SceneType.Level, false);
        GameManager.GUIManager.PageGameplayHandlers.Close(GameManager.GUIManager.PageLoadingHandlers, false);
    }

    public void OnButtonMenuPressed()
    {
        GameManager.GUIManager.PageLoadingHandlers.SetSceneToLoadType(SceneType.Menu, false);
        GameManager.GUIManager.PageLoadingHandlers.Open(this);
    }

    public void OnButtonShopPressed()
    {
        // The shop-mode flag is set before loading the menu, so the menu scene can read it when it
        // launches.
        MainMenuManager.SetLaunchInShopMode();
        OnButtonMenuPressed();
    }

    #endregion BUTTONS

    #endregion PUBLIC_METHODS

    #endregion UI_STUFF
}
