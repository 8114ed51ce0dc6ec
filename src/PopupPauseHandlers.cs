/*
 * Runs the in-game pause popup, which holds a music toggle and up to three mission slots. Init
 * builds the slots once: the two extra slots are clones of firstMissionSlot, and the main slot
 * uses the template itself. Open refreshes every slot and the "no missions" text each time. While
 * the popup is enabled, mission state events update the matching slot. Resume and menu return
 * either to gameplay or to the loading page.
 */
using UnityEngine;
using UnityEngine.UI;
using Velvofen;

[AddComponentMenu("Pages/Popups/PopupPauseHandlers")]
public class PopupPauseHandlers : UIPage
{
    [SerializeField]
    [NonNull]
    private MissionSlot firstMissionSlot;

    [SerializeField][NonNull]
    private SimpleToggle toggleVolume;

    [SerializeField][NonNull]
    private Text textNoMissions;

    /// <summary>
    /// One entry per mission index. A null entry means no slot exists for that mission, and
    /// RefreshAllSlots skips it.
    /// </summary>
    private MissionSlot[] missionSlots = new MissionSlot[MissionManager.CURRENT_MISSIONS_COUNT];

    public override void Init(PageType pageType, params UIPage[] pageChildPopupPages)
    {
        base.Init(pageType, pageChildPopupPages);

        const int MAIN_MISSION_IDX = 0;
        const int MISSION_1_IDX = 1;
        const int MISSION_2_IDX = 2;
        MissionSlot current;

        // Indices 1 and 2 are cloned before the template is configured or deactivated for index 0,
        // so each clone copies the untouched active template. This order has to be kept.
        if (Singleton<MissionManager>.Instance[MISSION_1_IDX] != null)
        {
            current = Instantiate(firstMissionSlot);
            // Passing worldPositionStays as false keeps the clone's local layout values under the
            // shared parent.
            current.transform.SetParent(firstMissionSlot.transform.parent, false);
            current.Init(MISSION_1_IDX);
            current.SetMissionData(Singleton<MissionManager>.Instance[MISSION_1_IDX]);
            missionSlots[MISSION_1_IDX] = current;
        }

        if (Singleton<MissionManager>.Instance[MISSION_2_IDX] != null)
        {
            current = Instantiate(firstMissionSlot);
            current.transform.SetParent(firstMissionSlot.transform.parent, false);
            current.Init(MISSION_2_IDX);
            current.SetMissionData(Singleton<MissionManager>.Instance[MISSION_2_IDX]);
            missionSlots[MISSION_2_IDX] = current;
        }

        if (Singleton<MissionManager>.Instance[MAIN_MISSION_IDX] != null)
        {
            missionSlots[MAIN_MISSION_IDX] = firstMissionSlot;
            firstMissionSlot.Init(MAIN_MISSION_IDX);
            firstMissionSlot.SetMissionData(Singleton<MissionManager>.Instance[MAIN_MISSION_IDX]);
        }
        else
        {
            firstMissionSlot.gameObject.SetActive(false);
        }
    }

    void OnMissionStateChanged(Mission mission, int slotIdx, MissionState state)
    {
        // RewardTaken and Skipped are ignored here. For other states, missionSlots[slotIdx] must
        // already exist, since it is dereferenced directly.
        if (state != MissionState.RewardTaken && state != MissionState.Skipped)
        {
            missionSlots[slotIdx].SetMissionData(mission);
            // The changed slot was just updated with the new data, so it is excluded from the
            // refresh of the others.
            RefreshAllSlots(slotIdx);
        }
    }

    void OnEnable()
    {
        // Events are handled only while the popup is enabled, and subscribing in OnEnable and
        // unsubscribing in OnDisable keeps them paired.
        EventRelay.OnMissionStateChanged += OnMissionStateChanged;
    }

    void OnDisable()
    {
        EventRelay.OnMissionStateChanged -= OnMissionStateChanged;
    }

    void RefreshAllSlots(int skipSlot = -1)
    {
        for (int i = 0; i < missionSlots.Length; i++)
        {
            if (missionSlots[i] != null && i != skipSlot)
            {
                missionSlots[i].Refresh();
            }
        }

        RefreshNoMissionsText();
    }

    void RefreshNoMissionsText()
    {
        const int SLOT_COUNT = MissionManager.CURRENT_MISSIONS_COUNT;
        bool noMissions = true;

        // The loop counts down from SLOT_COUNT-1 to 0. Any mission present clears the flag, so the
        // text appears only when all indices are empty.
        for (int i = SLOT_COUNT; i-- > 0;)
        {
            if (Singleton<MissionManager>.Instance[i] != null)
            {
                noMissions = false;
            }
        }

        textNoMissions.gameObject.SetActive(noMissions);
    }

    public override void Open(UIPage previousPage, bool immidiate = false)
    {
        SharedManager.SetVolumeScaleSlot(GUIManager.POPUPS_VOLUME_SCALE_SLOT, GameManager.GUIManager.PopupsVolumeScale, true);
        toggleVolume.Set(PlayerProfile.BackgroundMusicOn, false);
        RefreshAllSlots();
        // Energy is flushed whenever the game is paused, before the popup finishes opening.
        GameManager.FlushEnergyPersistent(false);
        base.Open(previousPage, immidiate);
    }


    public override void OnAndroidBackButtonPressed()
    {
        OnButtonResumePressed();
    }

    public void OnButtonResumePressed()
    {
        // The IsOpened guard keeps a repeated press or back-button event from changing the game
        // state again after the popup has closed.
        if (!IsOpened)
        {
            return;
        }

        // The popup volume scale is reset to 1 before closing, which undoes the scale that Open
        // applied.
        SharedManager.SetVolumeScaleSlot(GUIManager.POPUPS_VOLUME_SCALE_SLOT, 1f, true);
        Close();
        GameManager.ChangeGameState(GameState.Gameplay);
    }

    public void OnToggleVolumeValueChanged(SimpleToggle toggle)
    {
        PlayerProfile.ToggleMusic(toggle.IsOn);
    }

    public void OnButtonMenuPressed()
    {
        GameManager.PrepareForExitToMenu();
        PageLoadingHandlers launcher = GameManager.GUIManager.PageLoadingHandlers;
        launcher.SetSceneToLoadType(SceneType.Menu, false);
        launcher.Open(this);
    }
}
