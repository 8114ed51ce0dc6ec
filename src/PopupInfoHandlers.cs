/*
 * Shows a buff or debuff info popup with a title, an icon, a description and a "don't show again"
 * toggle. Init prebuilds two rich-text prefixes that embed the hex values of buffColor and
 * debuffColor. SetParams must be called before each opening. It picks the colour and prefix from
 * positiveEffect and stores the callback and resume flag. Pressing OK or the Android back button
 * reports the toggle state through the callback, optionally resumes gameplay, and closes the
 * popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[DisallowMultipleComponent]
[AddComponentMenu("Pages/Popups/PopupInfoHandlers")]
public class PopupInfoHandlers : UIPage
{
    private const string STR_BUFF_PREFIX = "You picked a <color=#{0}>buff</color>: \n";

    private const string STR_DEBUFF_PREFIX = "You picked a <color=#{0}>debuff</color>: \n";

    [NonNull]
    [SerializeField]
    [Header("Elements references")]
    private Text textTitle;

    [SerializeField]
    [NonNull]
    private Text textContent;

    [SerializeField]
    [NonNull]
    private Image imgIcon;

    [SerializeField]
    [NonNull]
    private Toggle toggleDontShow;

    [Header("Colors")]
    [SerializeField]
    private Color32 buffColor = Color.green;

    [SerializeField]
    private Color32 debuffColor = Color.red;

    private static int boolPropChecked = Animator.StringToHash("Checked");

    private string buffPrefix;

    private string debuffPrefix;

    private Action<bool> onClosedCallback;

    private bool resumeGameOnClose;

    public override void Init(PageType pageType, params UIPage[] pageChildPopupPages)
    {
        base.Init(pageType, pageChildPopupPages);
        // For example, with buffColor green, the hex string from Utility.ToHexStr is inserted into
        // <color=#{0}>, so the word "buff" is tinted in the content text.
        buffPrefix = string.Format(STR_BUFF_PREFIX, Utility.ToHexStr(buffColor));
        debuffPrefix = string.Format(STR_DEBUFF_PREFIX, Utility.ToHexStr(debuffColor));
    }

    public void SetParams(string title, string description, bool positiveEffect, Sprite icon, bool resumeGameOnClose, Action<bool> onClosedCallback)
    {
        textTitle.text = title;
        textTitle.color = positiveEffect ? buffColor : debuffColor;
        textContent.text = (positiveEffect ? buffPrefix : debuffPrefix) + description;
        imgIcon.sprite = icon;
        // The toggle is reset on every SetParams, so a choice made during an earlier showing never
        // carries over.
        toggleDontShow.isOn = false;
        this.resumeGameOnClose = resumeGameOnClose;
        this.onClosedCallback = onClosedCallback;
    }

    public override void OnAndroidBackButtonPressed()
    {
        OnButtonOKPressed();
    }

    #region UI

    public void OnToggleDontShowValueChanged()
    {
        GetComponent<Animator>().SetBool(boolPropChecked, toggleDontShow.isOn);
    }

    public void OnButtonOKPressed()
    {
        if (onClosedCallback != null)
        {
            // The callback receives whether "don't show" was checked, and it is cleared so that it
            // fires at most once per SetParams.
            onClosedCallback(toggleDontShow.isOn);
            onClosedCallback = null;
        }

        if (resumeGameOnClose)
        {
            GameManager.ChangeGameState(GameState.Gameplay);
        }

        Close();
    }

    #endregion UI
}
