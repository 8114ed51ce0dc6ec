/*
 * Keeps a saved ordering of the serialized missions. currentOrder maps each display position to an
 * index into missions; Init loads it from the player profile as semicolon-separated integers, and
 * it is saved again after each move. The indexer and GetMissionPersistentId read through this
 * mapping, so Init has to run before either of them. TryShuffleMission moves a mission past
 * neighbours that share its GroupId.
 */
using UnityEngine;
using System.Diagnostics;
using System.Text;
using LitJson;


public class MissionsOrder : MonoBehaviour
{
	[SerializeField] Mission[] missions = new Mission[0];

	StringBuilder sb = new StringBuilder(256);

	const string STORAGE_KEY = "missions_order";

	bool inited;

	int[] currentOrder;


	public int Count { get { return missions.Length; } }
	public Mission this[int key] { get { return missions[currentOrder[key]]; } }


	public void Init()
	{
		// Init runs only once, so the order already held in memory is never reloaded over.
		if(inited) return;
		inited = true;

		int count = Count;
		currentOrder = new int[count];

		string s = PlayerProfile.GetString(STORAGE_KEY, null);
		if(s == null)
		{
			Utility.FillArrayWithIncreasingValues(currentOrder, 0, 1);
		}
		else
		{
			var splitted = s.Split(';');
			// Reads exactly Count entries from the stored string. For example, "2;0;1" with three
			// missions gives {2,0,1}, so position 0 shows missions[2].
			for(int i = 0; i < count; ++i)
			{
				currentOrder[i] = int.Parse(splitted[i]);
			}
		}
	}


	/// <summary>
	/// Calls to this check are kept only in builds that define DEBUG.
	/// </summary>
	[Conditional("DEBUG")]
	void CheckMissionsSettings()
	{
		int missionsCount = missions.Length;
		for(int i = 0; i < missionsCount; ++i)
		{
			Mission m = missions[i];

			if(m.PotsReward <= 0 && m.EnergyReward <= 0)
			{
				Logger.LogErrorFormat(this, "Mission {0} has no rewards", m);
			}
		}
	}


	public int GetMissionPersistentId(int idx)
	{ return currentOrder[idx]; }

	public bool CanShuffleMission(int idx, int positionsOffset)
	{ return GetShufflePosition(idx, positionsOffset) > -1; }

	public bool TryShuffleMission(int idx, int positionsOffset, int preferredShuffleDistance)
	{
		int shufflePos = GetShufflePosition(idx, positionsOffset);
		if(shufflePos == -1) return false;

		// The target position is clamped to the last slot. For example, with 5 missions, idx 3 and
		// a distance of 4, newIdx is 4.
		int newIdx = Mathf.Min(Count - 1, idx + preferredShuffleDistance);

		// actual swap of ids
		int tmp = currentOrder[idx];
		// Worked example: order {a,b,c,d,e}, where a and b share a group and c does not. With idx
		// 0 and offset 1, shufflePos is 2; with a distance of 3, newIdx is 3. c takes slot 0, d
		// slides back into slot 2, and a lands in slot 3, giving {c,b,d,a,e}.
		currentOrder[idx] = currentOrder[shufflePos];

		if(newIdx < shufflePos)
		{
			for(int i = shufflePos; i > newIdx; --i) currentOrder[i] = currentOrder[i - 1];
		}
		else
		{
			for(int i = shufflePos; i < newIdx; ++i) currentOrder[i] = currentOrder[i + 1];
		}
		
		currentOrder[newIdx] = tmp;

		SavePersistent();

		return true;
	}

	/// <summary>
	/// Scans from idx+positionsOffset for the first mission whose GroupId differs from the one at
	/// idx. It returns -1 when none is found, and that -1 is what makes a shuffle fail.
	/// </summary>
	int GetShufflePosition(int idx, int positionsOffset)
	{
		int count = Count;

		int missionGroupId = missions[currentOrder[idx]].GroupId;

		for(int i = idx + positionsOffset; i < count; ++i)
		{
			if(missions[currentOrder[i]].GroupId != missionGroupId) return i;
		}

		return -1;
	}


	void SavePersistent()
	{
		PlayerProfile.SaveString(STORAGE_KEY, ToString());
	}

	public override string ToString()
	{
		// The builder is reused between calls, so its length is reset before each serialization.
		sb.Length = 0;

		int count = Count;
		for(int i = 0; i < count; ++i)
		{
			if(i > 0) sb.Append(';');
			sb.Append(currentOrder[i]);
		}
		
		return sb.ToString();
	}

}
