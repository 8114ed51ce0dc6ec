/*
 * Popup that shows an error message and closes after autoCloseDelay seconds or when the close or
 * back button is pressed. SetErrorMessage sets the text and an optional callback. The callback
 * runs once in the OnClosedActions override and is then cleared.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

[AddComponentMenu("Pages/Popups/PopupErrorHandlers")]
[DisallowMultipleComponent]
public class PopupErrorHandlers : UIPage
{
    [SerializeField]
    [NonNull]
    private Text textError;
    [SerializeField]
    private float autoCloseDelay = 2.5f;

    private Action onCloseCallback;

    public override void Open(UIPage previousPage, bool immidiate = false)
    {
        base.Open(previousPage, immidiate);
        // Each Open starts a fresh timer that closes the popup when it ends.
        StartCoroutine(GetCloseRoutine());
    }

    private IEnumerator GetCloseRoutine()
    {
        var startTime = Time.realtimeSinceStartup;
        // Uses real time since startup, so Time.timeScale does not affect the delay.
        while (Time.realtimeSinceStartup - startTime < autoCloseDelay)
        {
            yield return null;
        }
        OnButtonClosePressed();
    }

    #region Overriden methods

    protected override void OnClosedActions()
    {
        if (onCloseCallback != null)
        {
            onCloseCallback();
            onCloseCallback = null;
        }
    }

    public void SetErrorMessage(string text, Action onCloseCallback = null)
    {
        textError.text = text;
        this.onCloseCallback = onCloseCallback;
    }

    #endregion

    #region Interface impl

    public override void OnAndroidBackButtonPressed()
    {
        OnButtonClosePressed();
    }

    #endregion

    #region Interface for UI

    public void OnButtonClosePressed()
    {
        // Stops the timer so that a manual close is not followed by a second timed close.
        StopAllCoroutines();
        Close(null);
    }

    #endregion
}
