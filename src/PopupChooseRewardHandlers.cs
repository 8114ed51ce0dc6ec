/*
 * Popup that offers a mission's reward as energy, pots, or a choice between the two. SetMission
 * shows a button for each positive reward, fills its label from a format captured in Init, and
 * picks the title by how many buttons are shown. Pressing a button calls Mission.TakeReward with
 * true for energy or false for pots, then closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupChooseRewardHandlers : UIPage
{
    [Header("Strings")]
    [SerializeField]
    private string singleRewardText = "Get your reward!";

    [Header("Buttons")]
    [SerializeField]
    [NonNull]
    private Button btnEnergy;
    [SerializeField]
    [NonNull]
    private Button btnPots;

    [Header("Texts")]
    [SerializeField]
    [NonNull]
    private Text textEnergyAmount;
    [NonNull]
    [SerializeField]
    private Text textPotsAmount;
    [SerializeField]
    [NonNull]
    private Text textTitle;

    private Mission mission;

    // Internal states
    private static string energyFormat;
    private static string potsFormat;
    private static string defaultRewardText;

    public override void Init(PageType pageType, params UIPage[] pageChildPopupPages)
    {
        base.Init(pageType, pageChildPopupPages);

        // The static formats are read only by the first Init. Later the same labels hold formatted
        // amounts, so reading them again would lose the {0} placeholder used by string.Format.
        if (energyFormat == null)
        {
            energyFormat = textEnergyAmount.text;
            potsFormat = textPotsAmount.text;
            defaultRewardText = textTitle.text;
        }
    }

    /// <summary>
    /// Returns 1 when the button is shown and 0 when it is hidden, so the sum in SetMission counts
    /// the visible rewards.
    /// </summary>
    private int AddButton(string format, int amount, Button btn, Text text)
    {
        if (amount > 0)
        {
            btn.gameObject.SetActive(true);
            text.text = string.Format(format, amount);
            return 1;
        }
        btn.gameObject.SetActive(false);
        return 0;
    }

    public void SetMission(Mission mission)
    {
        this.mission = mission;

        int rewardsCount = AddButton(energyFormat, mission.EnergyReward, btnEnergy, textEnergyAmount)
                         + AddButton(potsFormat, mission.PotsReward, btnPots, textPotsAmount);
        if (rewardsCount == 0)
        {
            Logger.LogErrorFormat(this, "Mission {0} has no rewards at all", mission.Title);
        }
        else
        {
            // With two rewards the authored scene title is used, and with one the singleRewardText
            // field. With none, only an error is logged and the title is left unchanged.
            textTitle.text = rewardsCount == 2 ? defaultRewardText : singleRewardText;
        }
    }

    #region Interface impl

    public override void OnAndroidBackButtonPressed()
    {
        OnButtonClosePressed();
    }

    #endregion
    #region Interface for UI

    public void OnButtonEnergyPressed()
    {
        mission.TakeReward(true);
        Close(null);
    }

    public void OnButtonPotsPressed()
    {
        mission.TakeReward(false);
        Close(null);
    }

    public void OnButtonClosePressed()
    {
        Close(null);
    }
    #endregion
}
