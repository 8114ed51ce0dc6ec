/*
 * Popup that asks the player to watch a rewarded video and reports the outcome through a callback.
 * SetParams supplies the callback, title suffix, success title and ad placement before Open. Open
 * shows the prompt if a rewarded video is loaded and the error state otherwise. Confirming shows
 * the video and listens to EventRelay.OnAdStateChange until it reports Closed, which calls the
 * callback with true and switches to the success state. The error and success states close
 * themselves after autoCloseDelay. Closing calls any pending callback with false, so the callback
 * runs at most once.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[AddComponentMenu("Pages/Popups/PopupConfirmPurchaseHandlers")]
[DisallowMultipleComponent]
public class PopupConfirmPurchaseHandlers : UIPage
{
    /// <summary>
    /// Each state picks the visible texts and buttons. Only Prompt stays open without starting the
    /// close timer.
    /// </summary>
    enum ConfirmState
    {
        Error,
        Prompt,
        Showed
    }

    [SerializeField]
    [NonNull]
    private Selectable raycastBlocker;

    [SerializeField]
    [NonNull]
    [Header("Header text")]
    private Text textTitle;
    [SerializeField]
    [NonNull]
    private Text textTitleSuccess;
    [NonNull]
    [SerializeField]
    private Text textError;

    [NonNull]
    [SerializeField]
    [Header("Buttons")]
    private Button btnOk;
    [NonNull]
    [SerializeField]
    private Button btnCancel;

    [SerializeField]
    private float autoCloseDelay = 2f;
    
    private Action<bool> onCompleteCallback;
    /// <summary>
    /// Static title text from the scene, captured by the first Init.
    /// </summary>
    private static string defaultTitleString;
    private string lastPlacement;

    public override void Init(PageType pageType, params UIPage[] pageChildPopupPages)
    {
        base.Init(pageType, pageChildPopupPages);
        if (defaultTitleString == null)
        {
            defaultTitleString = textTitle.text;
        }
    }

    public override void Open(UIPage previousPage, bool immidiate = false)
    {
        base.Open(previousPage, immidiate);

        // Ads ready? -> show us the prompt, otherwise be an error page
        SetState(Singleton<AdsProvider>.Instance.IsAdLoaded(AdType.REWARDED_VIDEO)
            ? ConfirmState.Prompt
            : ConfirmState.Error);
    }

    public void SetParams(Action<bool> onCompleteCallback, string onSuccessTitle, string additionalTitleString,
        string placement)
    {
        this.onCompleteCallback = onCompleteCallback;
        // The suffix is appended to the captured base title each time, so repeated calls do not
        // stack suffixes.
        textTitle.text = defaultTitleString + additionalTitleString;
        textTitleSuccess.text = onSuccessTitle;
        lastPlacement = placement;
    }

    private void SetState(ConfirmState state)
    {
        textTitle.gameObject.SetActive(state == ConfirmState.Prompt);
        textTitleSuccess.gameObject.SetActive(state == ConfirmState.Showed);
        textError.gameObject.SetActive(state == ConfirmState.Error);
        btnOk.gameObject.SetActive(state == ConfirmState.Prompt);
        btnCancel.gameObject.SetActive(state == ConfirmState.Prompt); 
        // The raycast blocker is enabled only while the prompt is shown.
        raycastBlocker.enabled = state == ConfirmState.Prompt;
        if (state != ConfirmState.Prompt)
        {
            // Stopping earlier coroutines means a switch from Error to Showed restarts the delay
            // instead of running two timers.
            StopAllCoroutines();
            StartCoroutine(GetCloseRoutine());
        }
    }

    #region AdsIntegration

    void OnAdStateChange(AdType adType, AdState adState)
    {
        if (adType != AdType.REWARDED_VIDEO)
        {
            return;
        }

        // Only the Closed state acts. The handler unsubscribes and the game is switched back from
        // ad mode before the callback runs.
        if (adState == AdState.Closed)
        {
            AdsHelper.PrepareGameForAds(false);
            EventRelay.OnAdStateChange -= OnAdStateChange;
            onCompleteCallback(true);
            // Nulled so the later auto-close through OnCancelButtonPressed does not also report
            // false.
            onCompleteCallback = null;
            SetState(ConfirmState.Showed);
        }
    }

    #endregion

    private IEnumerator GetCloseRoutine()
    {
        var startTime = Time.realtimeSinceStartup;
        // Uses real time since startup, so a changed Time.timeScale does not stretch or shrink the
        // delay.
        while (Time.realtimeSinceStartup - startTime < autoCloseDelay)
        {
            yield return null;
        }
        OnCancelButtonPressed();
    }

    private void OnDestroy()
    {
        EventRelay.OnAdStateChange -= OnAdStateChange;
        onCompleteCallback = null;
    }

    #region Interface for UI

    public void OnConfirmButtonPressed()
    {
        bool result = Singleton<AdsProvider>.Instance.ShowVideo(lastPlacement);
        // If the video fails to show, the Error state auto-closes and the callback receives false.
        if (!result)
        {
            SetState(ConfirmState.Error);
        }
        else
        {
            // The game is prepared for ads before listening. The Closed handler later undoes this
            // with PrepareGameForAds(false).
            AdsHelper.PrepareGameForAds(true);
            EventRelay.OnAdStateChange += OnAdStateChange;
        }
    }

    public void OnCancelButtonPressed()
    {
        if (onCompleteCallback != null)
        {
            onCompleteCallback(false);
            onCompleteCallback = null;
        }
        StopAllCoroutines();
        Close(null);
    }

    #endregion
}
