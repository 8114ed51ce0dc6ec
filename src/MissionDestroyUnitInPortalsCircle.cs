/*
 * Counts enemies of the types selected in enemyTypes that are pooled with both the Collected and
 * WithSpell reasons while their centre lies inside a circle slightly smaller than the portals'
 * circle. AssignToSlot copies targetAmount into ProgressMax before the base call. StartTracking
 * subscribes to the pooling event only while the mission is incomplete. Each qualifying enemy adds
 * one to Progress until the goal completes the mission.
 */
using UnityEngine;

public class MissionDestroyUnitInPortalsCircle : Mission
{
	[MissionType(MissionType.During1Gameplay, MissionType.During1Session, MissionType.Persistent)]
	[SerializeField]
	private MissionType type;

	[Header("Specific")]
	[SerializeField]
	private int targetAmount = 1;
	[SerializeField]
	private EnemyTypeFlags enemyTypes = EnemyTypeFlags.Any;
	[Tooltip("Enemy center will be checked with circle of radius: PortalsCircleRadius - radiusOffsetToCenter")]
	[SerializeField]
	private float radiusOffsetToCentre = 0.4f;

	/// <summary>
	/// Both bits must be present in the pooling reason, so an enemy collected without a spell, or
	/// removed by a spell without being collected, does not count.
	/// </summary>
	private EnemyPoolingReason mask = EnemyPoolingReason.Collected | EnemyPoolingReason.WithSpell;

	public override Color MarkerColor
	{
		get
		{
			return new Color(0.87f, 0.75f, 0.59f);
		}
	}

	public override MissionType Type
	{
		get
		{
			return type;
		}
	}

	public override void AssignToSlot(int slotIdx, int persistentId, int orderIdx, bool isCompleted, bool isAchievement)
	{
		// ProgressMax is assigned before the base call, so the goal is already set when the base
		// method runs.
		ProgressMax = targetAmount;
		base.AssignToSlot(slotIdx, persistentId, orderIdx, isCompleted, isAchievement);
	}

	public override void StartTracking(MissionTrackingType type)
	{
		base.StartTracking(type);
		if (!IsCompleted)
		{
			EventRelay.OnEnemyPreparedForPooling += OnEnemyPreparedForPooling;
		}
	}

	public override void StopTracking(MissionTrackingType type)
	{
		EventRelay.OnEnemyPreparedForPooling -= OnEnemyPreparedForPooling;
		base.StopTracking(type);
	}

	/// <summary>
	/// Overwrites the serialized settings for achievement use and returns this so the call can be
	/// chained.
	/// </summary>
	public Mission InitForAchievement(int targetAmount, MissionType type, EnemyTypeFlags enemtyTypes, float radiusOffsetToCentre)
	{
		this.targetAmount = targetAmount;
		this.type = type;
		this.enemyTypes = enemtyTypes;
		this.radiusOffsetToCentre = radiusOffsetToCentre;

		return this;
	}

	private void OnEnemyPreparedForPooling(EnemyBehaviour enemy, EnemyPoolingReason reason)
	{
		// The enemy type is tested as a bit: a type value of 3 maps to flag 1 << 3 = 8, which must
		// be set in enemyTypes.
		if ((reason & mask) == mask && (enemyTypes & (EnemyTypeFlags)(1 << (int)enemy.Type)) != EnemyTypeFlags.None)
		{
			// The circle radius is shrunk by the offset and then squared so it can be compared
			// with the squared distance. For example, radius 2.4 and offset 0.4 give 2 * 2 = 4.
			float radiusSqr = GameManager.PortalManager.CircleRadius - radiusOffsetToCentre;

			radiusSqr *= radiusSqr;

			// The comparison is strict, so an enemy exactly on the edge does not count.
			if (enemy.DistanceToCentreSqr < radiusSqr)
			{
				if (++Progress >= ProgressMax)
				{
					MarkAsCompleted();
				}
				else
				{
					RefreshProgress();
				}
			}
		}
	}

	private void Reset()
	{
		title = "Destroy units in portals center";
		description = "Destroy X units in portals center";
	}

	public override string ToString()
	{
		return string.Format("{0}, types: {1}, count: {2}, type: {3}", Title, enemyTypes == EnemyTypeFlags.Any ? "All" : enemyTypes.ToString(), targetAmount, type);
	}
}
