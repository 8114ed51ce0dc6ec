/*
 * Runs one coroutine loop that waits out the tutorial, then on each dice-roll interval may pick
 * one of three special events. When it picks one, it announces it, waits a preparation delay, runs
 * the event to completion, marks it finished and pauses before rolling again. Awake caches
 * reusable WaitForSeconds objects and the Wild Hunt circle curves from the serialized parameter
 * blocks, and these must exist before the loop starts in Start. State changes go out through
 * EventRelay, and this component's own handler turns them into sounds and notifications.
 * ResetSpecialEvents stops the loop, cancels any active event and restarts it.
 */
#define DEBUG_IMPORTANT

using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// DisallowMultipleComponent only stops duplicates on one GameObject, so Awake also checks the
/// whole scene and logs when it finds another instance.
/// </summary>
[DisallowMultipleComponent, AddComponentMenu("Managers/SpecialEventManager")]
public class SpecialEventManager : MonoBehaviour {
	[Header("Events settings"), SerializeField] private AngelRushParams angelRushParams;
	[SerializeField] private WildHuntParams wildHuntParams;
	[SerializeField] private BabyBoomParams  babyBoomParams;
	/// <summary>
	/// These WaitForSeconds objects are built once in CacheEnumeratorValues and reused on every
	/// yield, so edits to the serialized delays after Awake have no effect.
	/// </summary>
	private WaitForSeconds diceRollDelay;
	private WaitForSeconds delayBetweenEvents;
	private WaitForSeconds delayPreparation;
	private WaitForSeconds delayPostAngelRush;
	private WaitForSeconds delayBabyBoomSpawn;
	private WaitForSeconds[] wildHuntIdleDelays;
	private WaitForSeconds[] wildHuntBreakDelays;

	// Circle around player
	private List<DemonBehaviour> huntingDemons;
	/// <summary>
	/// Sized to the largest break-through count over the three circles, so SelectRandomMfromN can
	/// fill it for any circle.
	/// </summary>
	private DemonBehaviour[] selectedDemons;
	private float[] wildHuntRadiuses;
	/// <summary>
	/// Each curve captures wildHuntRadiuses by reference, so it reads the radius stored in that
	/// array when it is evaluated.
	/// </summary>
	private Steer2D.ParametricCurve[] wildHuntCirclesCurves;

	[SerializeField, Tooltip("This delay starts after next event was chosen. During this time notification with time counter will be shown")]
	private float eventStartDelay = 10f;
	[SerializeField] private float diceRollInterval = 1f;
	[SerializeField] private float minDelayBetweenEvents = 2f;

	/// <summary>
	/// DiceRoll returns an index that is cast straight to SpecialEventType, so the order of entries
	/// here must match that enum.
	/// </summary>
	[ProbabilitiesDistribution(new string[] { "Angel Rush", "Wild Hunt", "Baby Boom" })]
	[SerializeField] private ProbabilitiesDistribution eventProbabilities = new ProbabilitiesDistribution(3);

	/// <summary>
	/// Indexed by (int)SpecialEventType when building notification text, so the order must match
	/// the enum values.
	/// </summary>
	public readonly string[] EventNames = new string[] {"Angel Rush", "Wild Hunt", "Baby Boom"};
	private StringBuilder sb = new StringBuilder(256);

	public bool IsAngelRush { get; private set; }
	public bool IsWildHunt { get; private set; }
	public bool IsBabyBoom { get; private set; }
	public bool IsAnyEventActive { get { return IsAngelRush || IsWildHunt || IsBabyBoom; } }
	/// <summary>
	/// Set before a Wild Hunt or Baby Boom starts and cleared when it ends or is reset. Angel Rush
	/// never sets it.
	/// </summary>
	public bool RegularSpawnShouldBePaused { get; private set; } // While some events are active spawn should be disabled

	/// <summary>
	/// Call order matters. OnValidate clamps the parameters first, and CacheEnumeratorValues reads
	/// CircleParams[0..2], so a Wild Hunt setup with fewer than three circles throws here after
	/// ValidateParams has only logged an error.
	/// </summary>
	private void Awake() {
		if (FindObjectsOfType<SpecialEventManager>().Length > 1) {
			Logger.LogError("Multiple Special event managers found in scene", this);
		}

		// OnValidate is an editor callback, so calling it here applies the same checks in a
		// running game.
		OnValidate();
		GameManager.EnemyManager.SetMaxHousesCount(babyBoomParams.TotalCouples);
		CacheEnumeratorValues();

		EventRelay.OnSpecialEventStateChange += OnSpecialEventStateChange;
	}

	private void Start() {
		// The house rects use map dimensions from GameManager.MapManager. The loop is started only
		// after they are built, because Baby Boom reads them.
		babyBoomParams.ConstructRects();
		StartCoroutine(GetEventsUpdateEnumerator());
	}

	private void OnValidate() {
		babyBoomParams.ValidateParams();
		wildHuntParams.ValidateParams();
	}

	/// <summary>
	/// Stops the loop first so it cannot set a flag again. It then fires Canceled for each active
	/// event, which the local handler ignores. Finally it clears the flags and restarts a fresh
	/// loop, which waits for the tutorial again.
	/// </summary>
	public void ResetSpecialEvents() {
		StopAllCoroutines();

		if (IsAngelRush) {
			IsAngelRush = false;
			EventRelay.FireOnSpecialEventStateChange(SpecialEventType.AngelRush, SpecialEventState.Canceled, 0f, 0f);
		}
		if (IsWildHunt) {
			IsWildHunt = false;
			EventRelay.FireOnSpecialEventStateChange(SpecialEventType.WildHunt, SpecialEventState.Canceled, 0f, 0f);
		}
		if (IsBabyBoom) {
			IsBabyBoom = false;
			EventRelay.FireOnSpecialEventStateChange(SpecialEventType.BabyBoom, SpecialEventState.Canceled, 0f, 0f);
		}
		RegularSpawnShouldBePaused = false;

		huntingDemons.Clear();
		StartCoroutine(GetEventsUpdateEnumerator());

		GC.Collect();
	}

	/// <summary>
	/// Example: MaxCircleRadius 8.5 with fractions 1, 0.6 and 0.3 gives radii 8.5, 5.1 and 2.55.
	/// The first curve's length is 2π·8.5, about 53.4.
	/// </summary>
	private void CacheEnumeratorValues() {
		diceRollDelay = new WaitForSeconds(diceRollInterval);
		delayBetweenEvents = new WaitForSeconds(minDelayBetweenEvents);
		delayPreparation = new WaitForSeconds(eventStartDelay);
		delayPostAngelRush = new WaitForSeconds(angelRushParams.PostEventDelayDuration);
		delayBabyBoomSpawn = new WaitForSeconds(babyBoomParams.CouplesSpawnInterval);

		// Wild hunt
		wildHuntIdleDelays = new WaitForSeconds[] {
			new WaitForSeconds(wildHuntParams.CircleParams[0].DurationOfIdleRun),
			new WaitForSeconds(wildHuntParams.CircleParams[1].DurationOfIdleRun),
			new WaitForSeconds(wildHuntParams.CircleParams[2].DurationOfIdleRun)
		};
		wildHuntBreakDelays = new WaitForSeconds[] {
			new WaitForSeconds(wildHuntParams.CircleParams[0].DelayBetweenBreakThrough),
			new WaitForSeconds(wildHuntParams.CircleParams[1].DelayBetweenBreakThrough),
			new WaitForSeconds(wildHuntParams.CircleParams[2].DelayBetweenBreakThrough)
		};
		// The capacity is the first circle's demon count, because only the first circle spawns
		// demons into this list.
		huntingDemons = new List<DemonBehaviour>(wildHuntParams.CircleParams[0].DemonsInCircle);
		selectedDemons = new DemonBehaviour[wildHuntParams.GetMaxBreakThroughCount()];

		wildHuntRadiuses = new float[3];
		for (int i = 0; i < 3; i++) {
			wildHuntRadiuses[i] = wildHuntParams.CircleParams[i].CircleDiameterFraction * wildHuntParams.MaxCircleRadius;
		}

		wildHuntCirclesCurves = new Steer2D.ParametricCurve[] {
			new Steer2D.ParametricCurve(t => GetPointOnCircle(t, wildHuntRadiuses[0]), Mathf.PI * 2f * wildHuntRadiuses[0]),
			new Steer2D.ParametricCurve(t => GetPointOnCircle(t, wildHuntRadiuses[1]), Mathf.PI * 2f * wildHuntRadiuses[1]),
			new Steer2D.ParametricCurve(t => GetPointOnCircle(t, wildHuntRadiuses[2]), Mathf.PI * 2f * wildHuntRadiuses[2])
		};
	}

	private IEnumerator GetEventsUpdateEnumerator() {
		// This delay is created on each run of the loop, so a reset also gives Angel Rush a new
		// timer.
		SimpleDelay delayAngelRushDiceRoll = new SimpleDelay(angelRushParams.DiceRollInterval, true, false);

		while (GameManager.TutorialManager.IsRunning) { // Wait until tutorial is over
			yield return null;
		}

		while (true) {
			yield return diceRollDelay;

			int eventId = eventProbabilities.DiceRoll();
			// -1 means no event was picked. The loop waits another diceRollInterval and rolls
			// again.
			if (eventId == -1) { // Felt into dead zone, this pretty common case in this algorithm when probabilities is not 1
				continue;
			}

			SpecialEventType eventType = (SpecialEventType)eventId;
			// Both time values equal eventStartDelay, which is what makes the handler push the
			// "will start soon" notification.
			EventRelay.FireOnSpecialEventStateChange(eventType, SpecialEventState.Preparing, eventStartDelay, eventStartDelay);
			yield return delayPreparation;


			// Wait until enemies die
			if (eventType != SpecialEventType.AngelRush) {
				RegularSpawnShouldBePaused = true;
				while (GameManager.EnemyManager.EnemiesCount > 0) {
					yield return null;
				}
			}

			// The flag is set before Started is fired, so listeners already see the event as
			// active.
			SetEventEnabledById(eventType, true);
			EventRelay.FireOnSpecialEventStateChange(eventType, SpecialEventState.Started, 0f, 0f);

			if (eventType == SpecialEventType.BabyBoom) {
				// This picks a random first sector. Each following house takes the next sector
				// clockwise.
				babyBoomParams.RandomizeHouseSpawnSectors();

				// A delay comes before each couple. With 3 couples and an interval of 2 s, they
				// appear at 2, 4 and 6 s after Started.
				for (int i = 0; i < babyBoomParams.TotalCouples; i++) {
					yield return delayBabyBoomSpawn;
					CreateBabyBoomCouple();
				}

				while (GameManager.EnemyManager.EnemiesCount > 0 || GameManager.EnemyManager.ActiveHouses > 0) { // Wait until all houses and humans are dead
					yield return null;
				}

				GameManager.EnemyManager.ReturnAllHousesToPool();
				RegularSpawnShouldBePaused = false;
			} else if (eventType == SpecialEventType.WildHunt) {
				// Each circle step narrows the demons onto a smaller curve, lets them run for the
				// idle duration and then sends a few outward. Every wait is followed by a check
				// that exits early once all enemies are dead.
				float shiftAngle = 0f;
				bool formingCircle = false;

				for (int circleIdx = 0; circleIdx < 3; circleIdx++) {
					var circleParams = wildHuntParams.CircleParams[circleIdx];
					float circleRadius = wildHuntRadiuses[circleIdx];
					DemonBehaviour demon;

					if (circleIdx == 0) {
						GameManager.EnemyManager.SpawnDemonsInCircle(
							EnemyType.Demon, circleRadius, circleParams.DemonsInCircle, huntingDemons,
							EnemySpawnPurpose.SpecialEvent, EnemyState.PerformingSpecialAction
						);
						// Demon 0 is the head, and its current angle sets where the curve
						// positions start.
						SetFollowCurveForDemons(huntingDemons, wildHuntCirclesCurves[circleIdx], 0, huntingDemons[0].Angle);
					} else { // Set trajectory for demons, find head and angle separation between them
						// The first demon still performing the action becomes the head, and its
						// angle rotates the new circle. Example: with 5 slots and the head at slot
						// 1, demon 3 aims 2/5 of a turn past the head's angle.
						int headId = -1;
						for (int j = 0; j < circleParams.DemonsInCircle; j++) { // All demons are going smash mode, probably it's possible to send them all already towards circle
							demon = huntingDemons[j];
							if (demon.State == EnemyState.PerformingSpecialAction) {
								if (headId == -1) {
									headId = j;
									shiftAngle = demon.Angle;
								}
								demon.NarrowCircle(GetPointOnCircle((float)(j - headId) / circleParams.DemonsInCircle, circleRadius, shiftAngle), circleRadius);
							}
						}
						formingCircle = true;
						// Demons within 0.2 units of their target are idled, and the loop repeats
						// each frame until none are still moving. This keeps the new circle evenly
						// spaced before they follow it.
						while (formingCircle) { // Wait while enemies run before circle, otherway it will be imprecise and may seem unfair
							formingCircle = false;
							for (int j = 0; j < circleParams.DemonsInCircle; j++) {
								demon = huntingDemons[j];
								if (demon.State == EnemyState.PerformingSpecialAction) {
									if (demon.IsNearTarget(0.2f)) {
										demon.Idle();
									} else { // Note trajectory is circle without any tangents, so demons will be within circle near target point
										formingCircle = true;
									}
								}
							}
							yield return null;

							if (GameManager.EnemyManager.EnemiesCount == 0) { // Check if there all demons are dead
								break;
							}
						}
						if (GameManager.EnemyManager.EnemiesCount == 0) { // Check if there all demons are dead
							break;
						}
						// The same head and angle used for the targets are reused, so each demon's
						// position on the curve matches where it stopped.
						SetFollowCurveForDemons(huntingDemons, wildHuntCirclesCurves[circleIdx], headId, shiftAngle);
					}

					// All demons follow circle curve CircleParams[circleIdx]
					yield return wildHuntIdleDelays[circleIdx];

					if (GameManager.EnemyManager.EnemiesCount == 0) { // Check if there all demons are dead
						break;
					}

					// Take random demons and send them towards circle with higher radius (for last circle they will just ran away)
					int breakThroughCount = wildHuntParams.GetBreakThroughCount(circleIdx);
					Utility.SelectRandomMfromN(huntingDemons, selectedDemons, breakThroughCount);
					for (int j = 0; j < breakThroughCount; j++) {
						demon = selectedDemons[j];
						if (demon.State == EnemyState.PerformingSpecialAction) {
							demon.BreakThrough();
							// The break delay is waited only after a demon actually broke through.
							// Demons that are no longer active are skipped without a wait.
							yield return wildHuntBreakDelays[circleIdx];
						}

						if (GameManager.EnemyManager.EnemiesCount == 0) { // Check if there all demons are dead
							break;
						}
					}

					if (GameManager.EnemyManager.EnemiesCount == 0) { // Check if there all demons are dead
						break;
					}
				}

				while (GameManager.EnemyManager.EnemiesCount > 0) {
					yield return null;
				}

				RegularSpawnShouldBePaused = false;
				huntingDemons.Clear();
			} else if (eventType == SpecialEventType.AngelRush) {
				// Truncated count of roll intervals. Example: a duration of 15 with an interval of
				// 0.5 gives 30.
				int intervalsCount = (int)(angelRushParams.Duration / angelRushParams.DiceRollInterval);
				int resurrectsCount = 0;

				delayAngelRushDiceRoll.Start();
				GameManager.EnemyManager.ForceSpawnAngelsCount = 3; // Force spawn 3 angels on the start. At least one must be successfully spawned
				for (int intervalSafeId = 0; intervalSafeId < intervalsCount; intervalSafeId++) {
					while (!delayAngelRushDiceRoll.Finished) {
						yield return null;
					}
					delayAngelRushDiceRoll.ShiftReset();

					// With 30 intervals, the second forced spawn happens at index 15.
					if (intervalSafeId == intervalsCount / 2) {
						GameManager.EnemyManager.ForceSpawnAngelsCount = 3; // Spawn 3 angels again
					}

					bool shouldResurrect = UnityEngine.Random.value < angelRushParams.ResurrectionProbability;
					if (!shouldResurrect) {
						// A failed random roll is overridden when resurrections lag behind the
						// pro-rata share of ForceResurrectsCount. Example: with 30 intervals and 4
						// forced, at index 14 the progress is 0.5, so the target is 2. If only 1
						// has happened, this interval resurrects.
						float currentProgress = (float)(intervalSafeId + 1) / intervalsCount;
						int totalResurrections = Utility.RoundToInt(currentProgress * angelRushParams.ForceResurrectsCount);
						shouldResurrect = resurrectsCount < totalResurrections;
					}

					if (shouldResurrect) {
						AngelBehaviour angel = GameManager.EnemyManager.GetRandomNonCastingNonTeleportingAngel();
						if (angel != null) {
							Vector2 resurrectPos = angelRushParams.GetRandomResurrectPosition();

							// This tries up to two re-rolls while the spot overlaps a collider of
							// EnemyRadius. The last position is used even if it still overlaps.
							int raycastsTries = 0;
							while(++raycastsTries < 3 && 
								Physics2D.OverlapCircle(resurrectPos, EnemyBehaviour.EnemyRadius) != null) {
									resurrectPos = angelRushParams.GetRandomResurrectPosition();
							}

							angel.StartResurrectCast(new AngelBehaviour.ResurrectionParams(resurrectPos, -90f, angelRushParams.ResurrectedUnitIdleTime));

							// Counted only when an angel was available, so intervals without one
							// keep the catch-up pending.
							resurrectsCount++;
						}
					}
				}

				yield return delayPostAngelRush;
			}

			// Finished is fired for every event type, but the local handler shows a notification
			// only for Angel Rush.
			SetEventEnabledById(eventType, false);
			EventRelay.FireOnSpecialEventStateChange(eventType, SpecialEventState.Finished, 0f, 0f);
			yield return delayBetweenEvents;
		}
	}

	private void SetEventEnabledById(SpecialEventType eventId, bool enabled) {
		if (eventId == SpecialEventType.AngelRush) {
			IsAngelRush = enabled;
		} else if (eventId == SpecialEventType.WildHunt) {
			IsWildHunt = enabled;
		} else if (eventId == SpecialEventType.BabyBoom) {
			IsBabyBoom = enabled;
		}
	}

	/// <summary>
	/// When more than one flag is set, Angel Rush is returned first, then Baby Boom, then Wild
	/// Hunt. The loop itself runs only one event at a time.
	/// </summary>
	public SpecialEventType? GetActiveEvent() {
		if (IsAngelRush) {
			return SpecialEventType.AngelRush;
		} else if (IsBabyBoom) {
			return SpecialEventType.BabyBoom;
		} else if(IsWildHunt) {
			return SpecialEventType.WildHunt;
		} else {
			return null;
		}
	}

	#region Baby Boom
	[Serializable]
	private class BabyBoomParams {
		[Header("Sounds")]
		public SoundClip StartSound;

		[Header("Rects + Strips area settings"), SerializeField, Tooltip("Offsets from side of the map where houses can be spawned. Must be > 0")]
		private Vector2 mapOffsetsForRectArea = new Vector2(4f, 2f);
		[SerializeField, Tooltip("Houses cannot be spawned inside this rect")]
		private Vector2 centerOffsetForRectArea = new Vector2(5f, 5f);
		/// <summary>
		/// Replaced by a 12-entry array in ConstructMultipleRects.
		/// </summary>
		private Rect[] rects = new Rect[4];

		/// <summary>
		/// Index of the next sector to use. It wraps around modulo rects.Length.
		/// </summary>
		private int currentSectorId;

		public float CouplesSpawnInterval = 2f;
		public int TotalCouples = 3;
		[Tooltip("Spawn of units that will build the house")]
		public float HumanSpawnAngleRangeRelativeToHouse = 30f;

		/// <summary>
		/// Negative offsets are raised to 0. No other fields are checked.
		/// </summary>
		public void ValidateParams() {
			mapOffsetsForRectArea.x = Mathf.Max(0f, mapOffsetsForRectArea.x);
			mapOffsetsForRectArea.y = Mathf.Max(0f, mapOffsetsForRectArea.y);
		}

		public void ConstructRects() {
			ConstructMultipleRects();
		}

		public void RandomizeHouseSpawnSectors() {
			currentSectorId = UnityEngine.Random.Range(0, rects.Length);
		}

		/// <summary>
		/// Round-robin over sectors. Example: starting at 10 of 12 gives sectors 10, 11 and then 0.
		/// </summary>
		public Vector2 GetRandomHouseSpawnPosition() {
			Rect currentSector = rects[currentSectorId];
			currentSectorId = (currentSectorId + 1) % rects.Length;
			return Utility.GetRandomPoint(currentSector);
		}

		/// <summary>
		/// Builds 12 sectors around the centre in clockwise index order: 0–3 across the top from
		/// left to right, 4–5 down the right side, 6–9 across the bottom from right to left, and
		/// 10–11 up the left side. Gaps of houseMaxSize separate neighbouring sectors.
		/// </summary>
		private void ConstructMultipleRects() {
			rects = new Rect[12];

			// Horizontal strips for up and down, build rects from top left corner
			float width = GameManager.MapManager.Width - mapOffsetsForRectArea.x * 2f;
			float height = GameManager.MapManager.DesignHeight - mapOffsetsForRectArea.y * 2f;
			float houseMaxSize = Utility.Max(HouseBehaviour.Size) * 3f;
			// There are four top rects with three gaps between them. Example: a width of 40 and a
			// gap of 3 give (40−9)/4 = 7.75.
			float rectWidth = (width - houseMaxSize * 3) / 4;

			float rectHeight = height * 0.5f - centerOffsetForRectArea.y;

			float startX = -width * 0.5f;
			for (int i = 0; i < 4; i++) {
				// These rects have negative heights, so each spans downward from its y. The top
				// row starts at the upper edge, and the bottom row ends at the lower edge.
				rects[i] = new Rect(startX, height * 0.5f, rectWidth, -rectHeight);
				rects[4 - i - 1 + 4 + 2] = new Rect(startX, -height * 0.5f + rectHeight, rectWidth, -rectHeight);

				startX += rectWidth + houseMaxSize;
			}

			// Vertical strips for left and right, build rects from bottom right corner
			float stripWidth = width * 0.5f - centerOffsetForRectArea.x;
			// This is the height left after the top and bottom rows and their gaps, less one more
			// gap, split between two stacked side strips.
			float maxHeight = (height - (rectHeight + houseMaxSize) * 2 - houseMaxSize) * 0.5f;
			float bottom = height * 0.5f - rectHeight - houseMaxSize;

			for (int i = 0; i < 2; i++) {
				rects[2 - i - 1 + 8 + 2] = new Rect(-width * 0.5f, bottom, stripWidth, -maxHeight);
				// The left strip runs from −width/2 to −centerOffset.x, and the right strip runs
				// from centerOffset.x to width/2, which keeps the centre clear.
				rects[i + 4] = new Rect(centerOffsetForRectArea.x, bottom, stripWidth, -maxHeight);
				bottom -= maxHeight + houseMaxSize;
			}
		}

		private enum HouseSpawnAreaType {
			Donut,
			Rects,
			Strips
		}
	}
	#endregion

	#region Wild hunt
	[Serializable]
	private class WildHuntCircleParams {
		public int DemonsInCircle = 5;
		[Tooltip("Fraction of map height")]
		public float CircleDiameterFraction = 1f;
		public float DurationOfIdleRun = 3f;
		public float DelayBetweenBreakThrough = 2f;
	}

	[Serializable]
	private class WildHuntParams {
		[Header("Sounds")]
		public SoundClip startSound;
		public float MaxCircleRadius = 8.5f;
		public WildHuntCircleParams[] CircleParams = new WildHuntCircleParams[3];

		public int GetBreakThroughCount(int circleIdx) {
			int demonsCountInNextCircle = (circleIdx == CircleParams.Length-1) ? 0 : CircleParams[circleIdx+1].DemonsInCircle;
			return CircleParams[circleIdx].DemonsInCircle - demonsCountInNextCircle;
		}

		public int GetMaxBreakThroughCount() {
			// Assumes exactly three circles, like every other use of CircleParams in this class.
			return Mathf.Max(GetBreakThroughCount(0), Mathf.Max(GetBreakThroughCount(1), GetBreakThroughCount(2)));
		}

		public void ValidateParams() {
			// Only logs an error. Code that indexes circles 0–2 still runs afterwards.
			if (CircleParams.Length != 3) {
				Logger.LogError("Not correct count of CircleParams. Expected 3, found " + CircleParams.Length, null);
			}
		}
	}
	#endregion

	#region Angel Rush
	[Serializable]
	private class AngelRushParams {
		[Header("Sounds")]
		public SoundClip startSound;

		public float Duration = 15f;
		[Tooltip("In the end of this interval with probability ResurrectionProbability random angel is chosen to resurrect someone")]
		public float DiceRollInterval = 0.1f;
		public float ResurrectionProbability = 0.3f;
		/// <summary>
		/// The minimum number of resurrections, spread evenly over the duration by the catch-up
		/// rule in the loop.
		/// </summary>
		public int ForceResurrectsCount = 4;

		[SerializeField] private Vector2 resurrectionOuterHalfSize = new Vector2(7.5f, 12f);
		[SerializeField] private float resurrectionInnerRadius = 6.5f;
		public float ResurrectedUnitIdleTime = 2f;

		[Tooltip("Delay so that we don't show finish message while last angel is still playing resurrect animation")]
		public float PostEventDelayDuration = 4f;

		/// <summary>
		/// Whatever the utility returns is clamped to the ±half-size rectangle.
		/// </summary>
		public Vector2 GetRandomResurrectPosition() {
			Vector2 pos = Utility.RandomInRectAndCircleRange(resurrectionOuterHalfSize, resurrectionInnerRadius);
			pos.x = Mathf.Clamp(pos.x, -resurrectionOuterHalfSize.x, resurrectionOuterHalfSize.x);
			pos.y = Mathf.Clamp(pos.y, -resurrectionOuterHalfSize.y, resurrectionOuterHalfSize.y);
			return pos;
		}
	}
	#endregion

	#region Events callbacks
	private void OnSpecialEventStateChange(SpecialEventType eventType, SpecialEventState state, float time, float maxTime) {
		Logger.LogImportantFormat(this, false, "<color=green>Special event {0} {1}</color>", eventType, state);

		// Canceled is returned from early, so a reset produces no sound or message.
		if (state == SpecialEventState.Canceled) {
			return;
		}

		if (state == SpecialEventState.Started) {
			switch (eventType) {
				case SpecialEventType.AngelRush:
					angelRushParams.startSound.Play();
					break;
				case SpecialEventType.BabyBoom:
					babyBoomParams.StartSound.Play();
					break;
				case SpecialEventType.WildHunt:
					wildHuntParams.startSound.Play();
					break;
			}
		}

		// The builder is reused between calls, so it is emptied before formatting.
		sb.Length = 0;

		if (state == SpecialEventState.Preparing) {
			// Only a Preparing call where time equals maxTime pushes a notification. Calls with a
			// smaller time do not.
			if (time == maxTime) {
				sb.AppendFormat("Special event {0} will start soon", EventNames[(int)eventType]);
				GameManager.GUIManager.DefaultNotificationManager.PushNotification(sb.ToString());
			}
		} else if (state == SpecialEventState.Finished) {
			if (eventType == SpecialEventType.AngelRush) {
				sb.AppendFormat("{0} has finished", EventNames[(int)eventType]);
				GameManager.GUIManager.DefaultNotificationManager.PushNotification(sb.ToString());
			}
		}
	}

	#endregion

	#region Baby Boom events

	private void CreateBabyBoomCouple() {
		Vector2 housePos = babyBoomParams.GetRandomHouseSpawnPosition();

		// Spawn house
		HouseBehaviour house = GameManager.EnemyManager.SpawnHouse(housePos, 0f);

		// Spawn couple close to house
		float fromHouseToHumanAngle = Mathf.Atan2(housePos.y, housePos.x);
		float spawnAngleRange = babyBoomParams.HumanSpawnAngleRangeRelativeToHouse * 0.5f * Mathf.Deg2Rad;
		Vector2 angleRange = new Vector2(fromHouseToHumanAngle - spawnAngleRange, fromHouseToHumanAngle + spawnAngleRange);

		HumanBehaviour human1 = (HumanBehaviour)GameManager.EnemyManager.SpawnEnemyOnAngleRange(EnemyType.Human, angleRange, EnemySpawnPurpose.SpecialEvent, EnemyState.PerformingSpecialAction);
		HumanBehaviour human2 = (HumanBehaviour)GameManager.EnemyManager.SpawnEnemyOnAngleRange(EnemyType.Human, angleRange, EnemySpawnPurpose.SpecialEvent, EnemyState.PerformingSpecialAction);
		// Each human is given the house and the other human as its partner.
		human1.SetTargetHouse(house, human2);
		human2.SetTargetHouse(house, human1);
	}
	#endregion

	#region Wild hunt events
	private void SetFollowCurveForDemons(List<DemonBehaviour> demons, Steer2D.ParametricCurve curve, int headId, float firstDemonAngle) {
		// The head's angle converted to a fraction of a turn. Example: with 4 demons, head 0 and
		// an angle of π, the starts are 0.5, 0.75, 1.0 and 1.25, and values above 1 are passed on
		// unchanged.
		float lengthFraction = firstDemonAngle / (Mathf.PI * 2f);
		int demonsCount = demons.Count;
		DemonBehaviour demon;

		for (int i = 0; i < demonsCount; i++) {
			demon = demons[i];
			// Inactive demons are skipped but keep their index, so the remaining ones stay spaced
			// as if every slot were filled.
			if (demon.State == EnemyState.PerformingSpecialAction) {
				demon.SetFollowCurve(curve, (float)(i - headId) / demonsCount + lengthFraction);
			}
		}
	}

	/// <summary>
	/// t is a fraction of a full turn. Example: t = 0.25 with radius 2 and no shift gives (0, 2).
	/// </summary>
	private static Vector2 GetPointOnCircle(float t, float radius, float shiftAngle = 0f) {
		float angle = Mathf.PI * 2f * t + shiftAngle;
		return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
	}
	#endregion
}
