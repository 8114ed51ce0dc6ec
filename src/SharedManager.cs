/*
 * Holds shared UI and audio settings behind static accessors on the SharedManager singleton. These
 * cover screen-fader settings per page type, standard button sounds, and background music. The
 * music's volume and pitch come from slot collections whose combined Value is faded in when asked.
 * SetBackgroundMusic records the current clip; ToggleMusic and FadeMusicToPitch act only once a
 * clip exists and the player's music setting is on. It also formats zero-padded numbers with
 * coloured leading zeros.
 */
using Prime31.GoKitLite;
using UnityEngine;
using UnityEngine.UI;


[AddComponentMenu ("Managers/Shared Manager")]
[DisallowMultipleComponent]
public class SharedManager : Singleton<SharedManager> 
{
    #region Fader

    [Header("ScreenFaders")]
    [SerializeField]
    private ScreenFader.ScreenFaderSettings windowFaderSettings;

    [SerializeField]
    private ScreenFader.ScreenFaderSettings tabFaderSettings;

    [SerializeField]
    private ScreenFader.ScreenFaderSettings popUpFaderSettings;


    public static ScreenFader.ScreenFaderSettings GetSettingsForFaderByType (PageType type)
    {
        switch (type) {
            case PageType.Window:
                return Instance.windowFaderSettings;
            case PageType.Tab:
                return Instance.tabFaderSettings;
            case PageType.Popup:
                return Instance.popUpFaderSettings;
        }

        // An unknown PageType logs an error and returns null, so callers must handle null.
        Logger.LogErrorFormat(Instance, "Unknown PageType: {0}", type);
        return null;
    }

    #endregion

    #region Sounds & Music

    #region Variables

    #region Misc

    [Header("Button sfx settings")]
    [SerializeField]
    private SoundClip stdBtnPressedSound;
    [SerializeField]
    private SoundClip stdBtnReleasedSound;
    [SerializeField]
    private SoundClip stdBtnPressedDisabledSound;
    [SerializeField]
    private SoundClip stdBtnReleasedDisabledSound;

    [Header("Notifications sfx settings")]
    [SerializeField]
    private SoundClip defaultNotificationSFX;

    /// <summary>
    /// Last clip passed to SetBackgroundMusic; ToggleMusic and FadeMusicToPitch do nothing while it
    /// is null.
    /// </summary>
    private AudioClip lastBackgroundMusicClip;

    public SoundClip DefaultNotificationSFX { get { return defaultNotificationSFX; } }
    #endregion

    #region Background Music

    [Header ("Background music settings")]
    [SerializeField]
    private float backgroundMusicFadeTime = 0.67f;
    [SerializeField]
    private float backgroundMusicPitchFadeTime = 0.67f;

    [SerializeField]
    private FloatSlots volumeScaleSlots = new FloatSlots(0, 1f, 1f, 3, AggregationType.Product);

    [SerializeField]
    private FloatSlots pitchScaleSlots = new FloatSlots(0, 1f, 1f, 1, AggregationType.Product);
    #endregion

    #endregion

    /// <summary>
    /// Setting a slot changes only the stored value; the audible volume changes only when
    /// startApplyingImmidiately triggers a fade to the new Value.
    /// </summary>
    public static void SetVolumeScaleSlot (int slotId, float value, bool startApplyingImmidiately)
    {
        Instance.volumeScaleSlots.SetSlot (slotId, value);

        if (startApplyingImmidiately)
            ToggleMusic (true);
    }

    public static void SetPitchScaleSlot (int slotId, float value, bool startApplyingImmidiately)
    {
        Instance.pitchScaleSlots.SetSlot (slotId, value);

        if (startApplyingImmidiately)
            FadeMusicToPitch ();
    }

    public static void ResetVolumeScaleSlots (bool startApplyingImmidiately)
    {
        Instance.volumeScaleSlots.ResetAll (false);

        if (startApplyingImmidiately)
            ToggleMusic (true);
    }

    public static void ResetPitchScaleSlots (bool startApplyingImmidiately)
    {
        Instance.pitchScaleSlots.ResetAll (false);

        if (startApplyingImmidiately)
            FadeMusicToPitch ();
    }

    public void AttachButtonsSounds()
    {
        // FindObjectsOfType returns only active objects, so buttons and toggles that are inactive
        // now get no sounds.
        AddButtonBehaviours (FindObjectsOfType<Button>(), FindObjectsOfType<Toggle>());
    }

    #region Background

    #region Public Static External API

    public static void SetBackgroundMusic (AudioClip clip, bool startPlayback, bool initiallyMuted)
    {
        // Passing the clip already set returns early, so the music does not restart.
        if (Instance.lastBackgroundMusicClip == clip)
            return;

        // The clip is recorded even without playback, so a later ToggleMusic(true) can start it.
        Instance.lastBackgroundMusicClip = clip;

        if (startPlayback) 
        {
            StartBackgroundMusic (initiallyMuted);
        }
    }
    #endregion

    #region Private Core

    private static void StartBackgroundMusic(bool initiallyMuted)
    {
        // Playback starts at volume 0 when muted or when the player has music off; otherwise it
        // starts at the slots' combined volume.
        SoundKit.instance.playBackgroundMusic (Instance.lastBackgroundMusicClip, (initiallyMuted || !PlayerProfile.BackgroundMusicOn) ? 0f : Instance.volumeScaleSlots.Value, true);
    }

    public static void ToggleMusic (bool on)
    {
        if (on) 
        {
            if (Instance.lastBackgroundMusicClip == null)
                return;

            if (!PlayerProfile.BackgroundMusicOn)
                return;

            // With no background sound yet, playback starts muted, and the fade below raises it
            // from 0 instead of cutting in at full volume.
            if (SoundKit.instance.backgroundSound == null)
            {
                StartBackgroundMusic (true);
            }

            SoundKit.instance.backgroundSound.fade(Instance.backgroundMusicFadeTime, Instance.volumeScaleSlots.Value, GoKitHelpers.EaseFunctionForType(GoEaseType.SineIn), null);
        }
        else
        {
            if (SoundKit.instance.backgroundSound == null)
                return;

            // Turning off fades volume to 0 without stopping playback, so ToggleMusic(true) can
            // fade the same sound back in.
            SoundKit.instance.backgroundSound.fade(Instance.backgroundMusicFadeTime, 0, GoKitHelpers.EaseFunctionForType(GoEaseType.SineOut), null);
        }
    }

    private static void FadeMusicToPitch()
    {
        SharedManager s = Singleton<SharedManager>.Instance;

        if (s.lastBackgroundMusicClip == null || !PlayerProfile.BackgroundMusicOn || SoundKit.instance.backgroundSound == null)
            return;

        // SineIn is used when the pitch rises and SineOut when it falls.
        GoEaseType easeType = s.pitchScaleSlots.Value > SoundKit.instance.backgroundSound.audioSource.pitch ? GoEaseType.SineIn : GoEaseType.SineOut;

        SoundKit.instance.backgroundSound.fadePitch(s.backgroundMusicPitchFadeTime, s.pitchScaleSlots.Value, GoKitHelpers.EaseFunctionForType(easeType), null);
    }
    #endregion

    #endregion

    #endregion

    public static string FormatScoreOrEnergy (long value, Color zeroDigitsColor, int minDigitsCount)
    {
        if (value == 0)
        {
            // Zero is drawn as minDigitsCount coloured zeros, so with 3 digits it shows "000", all
            // in the zero colour.
            return string.Format ("<color=#{0}>{1}</color>", Utility.ToHexStr (zeroDigitsColor), new string ('0', minDigitsCount));
        }
        else
        {
            string valStr = value.ToString ();
            if (valStr.Length < minDigitsCount) {
                // Only the padding zeros are coloured: 42 with 5 digits gives three coloured zeros
                // followed by "42". A value already as long as minDigitsCount is returned
                // unchanged.
                valStr = string.Format ("<color=#{0}>{1}</color>{2}", Utility.ToHexStr (zeroDigitsColor), new string ('0', minDigitsCount - valStr.Length), valStr);
            }
            return valStr;
        }
    }

    #region Utility
    private void AddButtonBehaviours(params Selectable[][] selectableCollections)
    {
        foreach (var selectableCollection in selectableCollections)
        {
            foreach (var selectable in selectableCollection)
            {
                // Selectables that already have a ButtonBehaviour keep it, so calling
                // AttachButtonsSounds again adds no duplicates.
                if (selectable.GetComponent<ButtonBehaviour>() == null)
                {
                    var buttonBehaviour = selectable.gameObject.AddComponent<ButtonBehaviour>();
                    buttonBehaviour.PressedSound = stdBtnPressedSound;
                    buttonBehaviour.ReleasedSound = stdBtnReleasedSound;
                    buttonBehaviour.PressedSoundDisabled = stdBtnPressedDisabledSound;
                    buttonBehaviour.ReleasedSoundDisabled = stdBtnReleasedDisabledSound;
                }
            }
        }        
    }
    #endregion
}
