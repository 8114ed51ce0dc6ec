/*
 * Keeps three active mission slots filled from a shared mission order, and persists each slot's
 * order index, completion flag and the next order index to hand out through PlayerProfile
 * key-value storage. Init must run first: it restores or fills every slot, binds each mission to
 * its slot, starts tracking and subscribes to mission-state and gameplay-scene events. When a
 * reward is taken, the slot receives the next mission in the order, or is cleared once the order
 * is exhausted. When a mission is skipped, the slot is reloaded from the order at that mission's
 * own index. Completion stores a flag, and persistent missions save progress on scene changes,
 * pause and quit.
 */
using System;
using Lanlavio.Mobile;
using Soomla;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(MissionsOrder))]
[DisallowMultipleComponent]
[AddComponentMenu("Managers/MissionManager")]
public class MissionManager : Singleton<MissionManager> {

	/// <summary>
	/// Sizes currentMissions and sets how many per-slot keys exist, such as "currentMissionIdx0" to
	/// "currentMissionIdx2" and "missionState0" to "missionState2".
	/// </summary>
	public const int CURRENT_MISSIONS_COUNT = 3;

	#region Editor Fields
	[Header("Sound Settings")]
	[SerializeField]
	private SoundClip completedSFX;

	[SerializeField]
	private SoundClip rewardTakenSFX;

	[SerializeField]
	private SoundClip skippedSFX;
	#endregion

	#region Private Fields
	private MissionsOrder missionsOrder;
	/// <summary>
	/// A null entry marks a slot that is empty because the mission order ran out.
	/// </summary>
	private Mission[] currentMissions = new Mission[CURRENT_MISSIONS_COUNT];

	/// <summary>
	/// Position in missionsOrder of the next mission to hand out. It only increases and is saved
	/// each time it advances; skip distances are measured from it.
	/// </summary>
	private int nextMissionIdx;

	[SerializeField]
	private int preferredShuffleDistance = 5;

	[SerializeField]
	private Color completedNotificationColor = Color.blue;
	#endregion

	/// <summary>
	/// The key must be from 0 to 2, and the result is null for an empty slot.
	/// </summary>
	public Mission this[int key]
	{
		get
		{
			return currentMissions[key];
		}
	}

	protected override void Init() {
		missionsOrder = GetComponent<MissionsOrder>();
		missionsOrder.Init();
		nextMissionIdx = PlayerProfile.GetInt("nextMissionIdx", 0);
		for(int i=0;i<CURRENT_MISSIONS_COUNT;++i) {
			// -1 means the slot was never filled or was cleared, so a cleared slot tries again for
			// a new mission on every start.
			int orderIdx = PlayerProfile.GetInt("currentMissionIdx" + i, -1);
			if(orderIdx == -1) {
				// RewardTaken selects the next-mission branch of TryAddNewMission, which never
				// reads oldMission, so passing null is fine. If the order is used up this returns
				// -1, the slot stays null and the AssignToSlot step below is skipped.
				orderIdx = TryAddNewMission(i, MissionState.RewardTaken, null);
			}
			else {
				currentMissions[i] = missionsOrder[orderIdx];
			}

			if(currentMissions[i] != null) {
				// The saved completion flag is passed in, so a mission completed before a restart
				// is restored as completed.
				currentMissions[i].AssignToSlot(i, missionsOrder.GetMissionPersistentId(orderIdx), orderIdx, GetMissionState(i));
			}
		}

		// Global tracking always starts; Gameplay tracking is added only when GameManager is
		// already initialized at this point.
		MissionTrackingType trackingType = MissionTrackingType.Global;
		if(GameManager.Initialized) {
			trackingType |= MissionTrackingType.Gameplay;
		}
		StartTrackingActiveMissions(trackingType);

		// Subscribing after slots are restored means the restore steps above fire no handlers.
		EventRelay.OnMissionStateChanged += OnMissionStateChanged;
		EventRelay.OnGameplaySceneLoadStateChanged += OnGameplaySceneLoadStateChanged;
	}

	private void ClearMissionSlot(int slotIdx) {
		PlayerProfile.SaveInt("currentMissionIdx" + slotIdx, -1);
		PlayerProfile.SaveBool("missionState" + slotIdx, false);
		currentMissions[slotIdx] = null;

		// The SlotCleared event also reaches OnMissionStateChanged, which ignores that state.
		EventRelay.FireOnMissionStateChanged(null, slotIdx, MissionState.SlotCleared);
	}

	private bool GetMissionState(int slotIdx) {
		return PlayerProfile.GetBool("missionState" + slotIdx, false);
	}

	/// <summary>
	/// Handles only RewardTaken, Skipped and Completed. NewAdded and SlotCleared, which this class
	/// fires itself, fall through unhandled.
	/// </summary>
	private void OnMissionStateChanged(Mission mission, int slotIdx, MissionState state) {
		Logger.LogImportantFormat(this, false, "Mission {0} in slot {1} changed state to {2}", mission == null ? "null" : mission.Title, slotIdx, state);
		if (state == MissionState.RewardTaken || state == MissionState.Skipped) {
			// Play sound and no need to modify storage
			if (state == MissionState.RewardTaken)
				rewardTakenSFX.Play();
			else
				skippedSFX.Play();
				
			// Both outcomes replace the slot's mission. A skip reloads the current occupant of the
			// skipped mission's order index, while a taken reward pulls the next unused mission.
			int missionOrderIdx = TryAddNewMission(slotIdx, state, mission);

			if(missionOrderIdx != -1) {
				Mission newMission = currentMissions[slotIdx];
				newMission.AssignToSlot(slotIdx, missionsOrder.GetMissionPersistentId(missionOrderIdx), missionOrderIdx, GetMissionState(slotIdx));

				// The new mission starts tracking at once with its widest mask, instead of waiting
				// for the next scene change.
				MissionTrackingType maxTrackingMask = newMission.GetMaxTrackingMask();
				if(maxTrackingMask != MissionTrackingType.None) {
					newMission.StartTracking(maxTrackingMask);
				}

				EventRelay.FireOnMissionStateChanged(newMission, slotIdx, MissionState.NewAdded);
			}
			else {
				ClearMissionSlot(slotIdx);
			}
		}
		else if(state == MissionState.Completed) {
			// Persisted so that GetMissionState restores the completed state after a restart.
			// TryAddNewMission resets it to false.
			PlayerProfile.SaveBool("missionState" + slotIdx, true);
			completedSFX.Play();
			// The notification needs the GUI that GameManager provides, and it reads
			// mission.Title, so mission must not be null here.
			if (GameManager.Initialized)
				GameManager.GUIManager.DefaultNotificationManager.PushNotification(string.Format("Mission \"{0}\" completed", mission.Title), completedNotificationColor);
		}
	}

	private void OnGameplaySceneLoadStateChanged(bool loaded) {
		if(loaded) {
			StartTrackingActiveMissions(MissionTrackingType.Gameplay);
		}
		else {
			StopTrackingActiveMissions(MissionTrackingType.Gameplay);
		}
		// Only Global-tracked persistent missions are saved here; Gameplay-tracked ones are saved
		// on pause or quit.
		SaveAllMissionsPersistent(MissionTrackingType.Global);
	}

	/// <summary>
	/// Tries to assign new mission on the specified slot.
	/// </summary>
	/// <returns>Order index of newly added mission or -1 on fail (no more missions).</returns>
	/// <param name="slotIdx">Slot index.</param>
	private int TryAddNewMission(int slotIdx, MissionState state, Mission oldMission) {
		// A skip changes no storage: the slot's saved index and nextMissionIdx stay as they are,
		// and oldMission must be non-null.
		if(state == MissionState.Skipped) {
			currentMissions[slotIdx] = missionsOrder[oldMission.OrderIdx];
			return oldMission.OrderIdx;
		}
		else {
			int missionsCount = missionsOrder.Count;

			// Cleared before the check, so the flag is false even when no mission is left.
			PlayerProfile.SaveBool("missionState" + slotIdx, false);
			// Example: with 10 missions and nextMissionIdx at 10, this fails and returns -1, and
			// the caller then clears the slot.
			if(nextMissionIdx < missionsCount) {
				int idx = nextMissionIdx;

				// Post-increment: if nextMissionIdx is 4, the slot gets mission 4, the counter
				// becomes 5, and 5 and 4 are the values saved below.
				currentMissions[slotIdx] = missionsOrder[nextMissionIdx++];

				PlayerProfile.SaveInt("nextMissionIdx", nextMissionIdx);
				PlayerProfile.SaveInt("currentMissionIdx" + slotIdx, idx);
				return idx;
			}
			return -1;
		}
	}

	/// <summary>
	/// Retrieves number of current not completed missions.
	/// </summary>
	/// <returns>Number of current not completed missions.</returns>
	public int GetActiveMissionsCount() {
		// Counts every non-null slot, completed missions included.
		int activeCount = 0;
		for(int i = 0, missionsLength = currentMissions.Length; i < missionsLength; i++) {
			if(currentMissions[i] != null)
				activeCount++;
		}

		return activeCount;
	}

	/// <summary>
	/// Retrieves number of current missions that are completed but not handled.
	/// </summary>
	/// <returns>Number of current completed but unhandled missions.</returns>
	public int GetCompletedActiveMissionsCount() {
		int completedCount = 0;
		for(int i = 0, missionsLength = currentMissions.Length; i < missionsLength; i++) {
			if(currentMissions[i] != null && currentMissions[i].IsCompleted)
				completedCount++;
		}

		return completedCount;
	}

	/// <summary>
	/// Determines whether this instance can skip mission.
	/// </summary>
	/// <returns><c>true</c> if this instance can skip mission the specified mission; otherwise, <c>false</c>.</returns>
	/// <param name="mission">Mission.</param>
	public bool CanSkipMission(Mission mission) {
		// The distance is the number of order positions from this mission up to the first
		// unassigned one; for example, nextMissionIdx 7 and OrderIdx 5 give 2.
		return missionsOrder.CanShuffleMission(mission.OrderIdx, nextMissionIdx - mission.OrderIdx);
	}

	/// <summary>
	/// Sets a value indicating whether mission is skipped.
	/// </summary>
	/// <returns><c>true</c> if mission was skipped.</returns>
	/// <param name="mission">Mission.</param>
	public bool TrySkipMission(Mission mission) {
		// Example: with minDist 2 and preferredShuffleDistance 5, the bounds passed are 2 and 5 +
		// 2 - 1 = 6.
		int minDist = nextMissionIdx - mission.OrderIdx;
		return missionsOrder.TryShuffleMission(mission.OrderIdx, minDist, preferredShuffleDistance + minDist - 1 /* because we use OrderIdx here instead of currentSlotIdx */);
	}

	/// <summary>
	/// Prints the missions order to the logs.
	/// </summary>
	public void PrintCurrentMissionOrder() {
		Logger.LogImportant(false, missionsOrder.ToString(), this);
	}

	private void OnApplicationPause(bool paused) {
		if(paused) {
			// On pause both tracking types are saved, because the process may be killed without a
			// quit callback.
			SaveAllMissionsPersistent(MissionTrackingType.Gameplay | MissionTrackingType.Global);
		}
	}

	private void OnApplicationQuit() {
		SaveAllMissionsPersistent(MissionTrackingType.Gameplay | MissionTrackingType.Global);
	}

	private void StartTrackingActiveMissions(MissionTrackingType trackingTypes) {
		for(int i=0;i<CURRENT_MISSIONS_COUNT;++i) {
			Mission mission = currentMissions[i];
			// Only missions for which Utility.HasType matches the requested types are started, so
			// a Gameplay call leaves Global-only missions untouched.
			if(mission != null && Utility.HasType(mission.TrackingType, trackingTypes)) {
				mission.StartTracking(trackingTypes);
			}
		}
	}

	private void StopTrackingActiveMissions(MissionTrackingType trackingTypes) {
		for(int i=0;i<CURRENT_MISSIONS_COUNT;++i) {
			Mission mission = currentMissions[i];
			if(mission != null && Utility.HasType(mission.TrackingType, trackingTypes)) {
				mission.StopTracking(trackingTypes);
			}
		}
	}

	private void SaveAllMissionsPersistent(MissionTrackingType trackingTypes) {
		for(int i=0;i<CURRENT_MISSIONS_COUNT; ++i)
		{
			Mission mission = currentMissions[i];
			// Only missions of Persistent type store progress; others are skipped even when their
			// tracking type matches.
			if(mission != null && mission.Type == MissionType.Persistent && Utility.HasType(mission.TrackingType, trackingTypes)) {
				mission.SavePersistent();
			}
		}
	}

	/// <summary>
	/// Compares by reference and returns -1 when the mission is in no slot.
	/// </summary>
	private int GetIdxOfMission(Mission mission) {
		for(int i=0;i<CURRENT_MISSIONS_COUNT;++i) {
			if(currentMissions[i] == mission)
				return i;
		}

		return -1;
	}
}
