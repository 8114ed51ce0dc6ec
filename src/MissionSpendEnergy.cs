/*
 * Counts energy spent through the shop and reports only Global tracking, so progress is not tied
 * to a single game. Each negative change from the shop event adds its size to Progress. The
 * mission completes once Progress reaches targetAmount.
 */
using UnityEngine;

public class MissionSpendEnergy : Mission
{
	[Header("Specific")]
	[SerializeField]
	private int targetAmount = 500;
	[MissionType(MissionType.During1Session, MissionType.Persistent)]
	[SerializeField]
	private MissionType type = MissionType.Persistent;

	public override Color MarkerColor
	{
		get
		{
			return new Color(0.53f, 0.17f, 0.37f);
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
			return MissionTrackingType.Global;
		}
	}

	public override void AssignToSlot(int slotIdx, int persistentId, int orderIdx, bool isCompleted, bool isAchievement)
	{
		// ProgressMax takes the target before the base call runs.
		ProgressMax = targetAmount;
		base.AssignToSlot(slotIdx, persistentId, orderIdx, isCompleted, isAchievement);
	}

	public override void StartTracking(MissionTrackingType type)
	{
		base.StartTracking(type);
		if (!IsCompleted)
		{
			// Subscribed whatever tracking type is passed, as long as the mission is incomplete.
			StoreFront.OnEnergyAmountChanged += OnShopEnergyAmountChanged;
		}
	}

	public override void StopTracking(MissionTrackingType type)
	{
		StoreFront.OnEnergyAmountChanged -= OnShopEnergyAmountChanged;
		base.StopTracking(type);
	}

	public Mission InitForAchievement(int targetAmount, MissionType type)
	{
		this.targetAmount = targetAmount;
		this.type = type;
		return this;
	}

	private void OnShopEnergyAmountChanged(int newBalance, int amountAdded)
	{
		if (amountAdded < 0)
		{
			// amountAdded is negative here, so subtracting it adds the spent amount; spending 120
			// raises Progress by 120.
			Progress -= amountAdded;
			if (Progress >= ProgressMax)
			{
				MarkAsCompleted();
			}
			else
			{
				RefreshProgress();
			}
		}
	}

	private void Reset()
	{
		title = "Spend energy";
		description = "Spend X energy in shop";
	}

	public override string ToString()
	{
		return string.Format("{0}, amount: {1}, type: {2}", Title, targetAmount, type);
	}
}
