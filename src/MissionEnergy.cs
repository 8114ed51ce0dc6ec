/*
 * Tracks energy gained, either within one game or as a running total across games. In
 * During1Gameplay mode, Progress mirrors GameManager.EnergyForAliens when energy is collected. In
 * other modes, persistentProgress holds energy banked through the shop event, and Progress adds
 * GameManager.EnergyNotSaved on top of it. The shop subscription is made only for Global tracking
 * outside During1Gameplay, and the gameplay subscription only for Gameplay tracking; StopTracking
 * mirrors both conditions. SavePersistent writes persistentProgress, and ClearProgressPersistent
 * reduces it.
 */
using UnityEngine;

public class MissionEnergy : Mission
{
	[SerializeField]
	[MissionType(MissionType.During1Gameplay, MissionType.During1Session, MissionType.Persistent)]
	private MissionType type;

	/// <summary>
	/// Energy banked so far, excluding the unsaved amount of the current game.
	/// </summary>
	private long persistentProgress;

	[Header("Specific")]
	[SerializeField]
	private int targetAmount = 50;

	public override Color MarkerColor
	{
		get
		{
			return Color.blue;
		}
	}

	public override MissionType Type
	{
		get
		{
			return type;
		}
	}

	public override MissionTrackingType TrackingType
	{
		get
		{
			return MissionTrackingType.Gameplay | MissionTrackingType.Global;
		}
	}

	public override void AssignToSlot(int slotIdx, int persistentId, int orderIdx, bool isCompleted, bool isAchievement)
	{
		ProgressMax = targetAmount;
		base.AssignToSlot(slotIdx, persistentId, orderIdx, isCompleted, isAchievement);

		if (!IsCompleted)
		{
			// Seeds the banked total from the Progress the base call leaves, so later events add
			// onto it.
			persistentProgress = Progress;
		}
	}

	public override void StartTracking(MissionTrackingType type)
	{
		base.StartTracking(type);
		if (!IsCompleted)
		{
			if (Utility.HasType(type, MissionTrackingType.Global) && Type != MissionType.During1Gameplay)
			{
				StoreFront.OnEnergyAmountChanged += OnShopEnergyAmountChanged;
			}
			if (Utility.HasType(type, MissionTrackingType.Gameplay))
			{
				EventRelay.OnEnergyChanged += OnEnergyChanged;
			}
		}
	}

	public override void StopTracking(MissionTrackingType type)
	{
		if (Utility.HasType(type, MissionTrackingType.Global) && Type != MissionType.During1Gameplay)
		{
			StoreFront.OnEnergyAmountChanged -= OnShopEnergyAmountChanged;
		}
		if (Utility.HasType(type, MissionTrackingType.Gameplay))
		{
			EventRelay.OnEnergyChanged -= OnEnergyChanged;
		}

		// A per-game mission that stops incomplete starts the next game from zero.
		if (this.type == MissionType.During1Gameplay && !IsCompleted)
		{
			persistentProgress = 0L;
		}
		base.StopTracking(type);
	}

	public Mission InitForAchievement(int targetAmount, MissionType type)
	{
		this.targetAmount = targetAmount;
		this.type = type;
		return this;
	}

	public override void SavePersistent()
	{
		PlayerProfile.SaveLong(PersistentIdStr, persistentProgress);
	}

	public override void ClearProgressPersistent(long amount)
	{
		// Clamped at zero, so a total of 30 cleared by 50 becomes 0.
		persistentProgress -= amount;
		if (persistentProgress < 0L)
		{
			persistentProgress = 0L;
		}

		// The base call takes the amount off Progress again, leaving the reduced running total.
		Progress = persistentProgress + amount;
		base.ClearProgressPersistent(amount);
	}

	private void CheckCompleted()
	{
		if (Progress >= ProgressMax)
		{
			MarkAsCompleted();
		}
		else
		{
			RefreshProgress();
		}
	}

	private void OnEnergyChanged(int newEnergy, EnergyIncrementSource source)
	{
		if (Type == MissionType.During1Gameplay)
		{
			// Only energy-collection changes count per game. Progress is set rather than added, so
			// repeated events cannot double count.
			if (source != EnergyIncrementSource.CollectEnergy)
			{
				return;
			}
			Progress = GameManager.EnergyForAliens;
		}
		else
		{
			// Adds the unsaved in-game energy on top of the banked total. For example, 40 banked
			// plus 15 unsaved gives 55.
			Progress = persistentProgress + GameManager.EnergyNotSaved;
		}

		CheckCompleted();
	}

	private void OnShopEnergyAmountChanged(int newBalance, int amountAdded)
	{
		// Only gains are banked; negative amounts from spending are ignored.
		if (amountAdded > 0 && Type != MissionType.During1Gameplay)
		{
			persistentProgress += amountAdded;
			// GameManager.EnergyNotSaved is read only once GameManager is initialized; before
			// that, only the banked total counts.
			Progress = persistentProgress + (GameManager.Initialized ? GameManager.EnergyNotSaved : 0);

			CheckCompleted();
		}
	}

	private void Reset()
	{
		title = "Energized";
		description = "Get X energy";
	}

	public override string ToString()
	{
		return string.Format("{0}, count: {1}, type: {2}", Title, targetAmount, type);
	}
}
