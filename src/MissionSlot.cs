/*
 * Shows one mission as a list row: title, description, reward text, progress slider and the skip
 * and get-reward buttons. Init must run first. It caches the toggle, wires the buttons for the
 * slot index and records where the expand image starts. SetMissionData then fills the fixed texts
 * and calls Refresh. Refresh updates progress and button visibility, and it can be called again
 * whenever the mission changes. A null mission hides the row.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Custom mission presentation.
/// </summary>
public class MissionSlot : MonoBehaviour {

	[NonNull]
	[SerializeField]
	private Text title;

	[SerializeField]
	[NonNull]
	private Text description;

	[NonNull]
	[SerializeField]
	private Text textReward;

	[NonNull]
	[SerializeField]
	private Text textProgress;

	[SerializeField]
	[NonNull]
	private Slider sliderProgress;

	[SerializeField]
	[NonNull]
	private Image imgComplete;

	[NonNull]
	[SerializeField]
	private Image imgExpand;

	[Header("Buttons")]
	[NonNull]
	[SerializeField]
	private Button btnSkip;

	[NonNull]
	[SerializeField]
	private Button btnGetReward;


	[Header("Messages strings")]
	[SerializeField]
	[Multiline]
	private string skipSuccessfulText = "MISSION SKIPPED!";

	[SerializeField]
	[Multiline]
	private string missionReturnNote = "\n<color=#22CCFFFF>NOTE: mission will appear later</color>";

	[Range(0f, 0.3f)]
	[SerializeField]
	[Tooltip("When slider max small value it's fill looks scretched")]
	private float minSliderValue = 0.02f;

	private Mission mission;

	private Toggle toggle;

	[SerializeField]
	[Tooltip("X position for expand image, when no skip or get reward button is available")]
	private float xPosImgExpandWithoutButton = -100;

	private Vector2 initialImgExpandPosition;

	/// <summary>
	/// Shared by all slots. It is taken once, from the first slot initialized, with a trailing
	/// space added, and becomes the prefix of every reward string.
	/// </summary>
	private static string initialRewardText = null;


	public void Init(int slotIdx) {
		toggle = GetComponent<Toggle>();
		btnGetReward.onClick.AddListener(() => { OnButtonGetRewardPressed(slotIdx); });
		btnSkip.onClick.AddListener(() => { OnButtonSkipPressed(slotIdx); });

		initialImgExpandPosition = imgExpand.rectTransform.anchoredPosition;

		if(initialRewardText == null) {
			initialRewardText = textReward.text + " ";
		}
	}

	public void SetMissionData(Mission mission) {
		this.mission = mission;

		if (mission == null) {
			gameObject.SetActive(false);
			return;
		}

		title.text = this.mission.Title;
		description.text = this.mission.Description;
		textReward.text = GetRewardText();
		// A mission with a ProgressMax of zero or less hides the slider, and Refresh then leaves
		// the progress slider and text alone.
		sliderProgress.gameObject.SetActive(mission.ProgressMax > 0);

		Refresh();
	}

	public void Refresh() {
		if (mission == null) {
			gameObject.SetActive(false);
			return;
		}

		if (sliderProgress.gameObject.activeSelf) {
			// Example: progress 1 of 100 gives 0.01, which is raised to the 0.02 minimum so the
			// fill stays visible. Progress 0 stays at 0, and a completed mission shows full
			// whatever its progress.
			sliderProgress.normalizedValue = mission.IsCompleted ? 1f : mission.Progress == 0 ? 0f : Mathf.Max(minSliderValue, (float)mission.Progress / mission.ProgressMax);
			textProgress.text = mission.IsCompleted ? ("Completed") : mission.ProgressText;
		}

		// update buttons visibility
		btnSkip.gameObject.SetActive(Singleton<AdsProvider>.Instance.AdsEnabled && !mission.IsCompleted && mission.IsSkippable());
		btnGetReward.gameObject.SetActive(mission.IsCompleted);
		// The expand image moves to xPosImgExpandWithoutButton only when neither button is
		// visible; otherwise it goes back to the position recorded in Init.
		RefreshExpandImagePosition(!btnSkip.gameObject.activeSelf && !btnGetReward.gameObject.activeSelf);

		imgComplete.gameObject.SetActive(mission.IsCompleted);
	}

	private void RefreshExpandImagePosition(bool noButton) {
		Vector2 newPos = initialImgExpandPosition;
		if (noButton) {
			newPos.x = xPosImgExpandWithoutButton;
		}

		imgExpand.rectTransform.anchoredPosition = newPos;
	}

	private void OnDisable() {
		if(toggle != null) {
			toggle.isOn = false;
		}
	}

	/// <summary>
	/// One builder is shared by all slots and reused by setting its length to zero, so building a
	/// reward string does not allocate a new builder.
	/// </summary>
	private static System.Text.StringBuilder sb = new StringBuilder(64);

	private string GetRewardText() {
		int energy = mission.EnergyReward;
		int pot = mission.PotsReward;
		sb.Length = 0;
		sb.Append(initialRewardText);

		// Example: 50 energy and 3 pots give the prefix followed by "50 ENERGY or 3 POTS". With 0
		// energy and 3 pots the text after the prefix starts with " or 3 POTS".
		if (energy > 0) {
			sb.Append(energy);
			sb.Append(" ENERGY");
		}

		if (pot > 0) {
			sb.Append(" or ");
			sb.Append(pot);
			sb.Append(" POTS");
		}
		return sb.ToString();
	}

	private void OnButtonGetRewardPressed(int slotIdx) {
		GameManager.GUIManager.PopupChooseRewardHandlers.SetMission(mission);
		GameManager.GUIManager.PopupChooseRewardHandlers.Open(GameManager.GUIManager.PopupPauseHandlers, false);
	}

	private void OnButtonSkipPressed(int slotIdx) {
		if (mission.IsSkippable()) {
			// The mission is skipped only when the confirmation callback receives true; any other
			// answer leaves it unchanged.
			GameManager.GUIManager.PopupConfirmPurchaseHandlers.SetParams(confirmed => {
				if (confirmed) {
					mission.Skip();
				}
			}, skipSuccessfulText, missionReturnNote, "skip_mission");
			GameManager.GUIManager.PopupConfirmPurchaseHandlers.Open(GameManager.GUIManager.PopupPauseHandlers, false);
			// Runs right after the popup opens, before the player answers, so it prints the
			// mission order from before any skip.
			Singleton<MissionManager>.Instance.PrintCurrentMissionOrder();
		}
	}
}
