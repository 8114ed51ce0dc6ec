/*
 * Advances a difficulty clock t during gameplay outside the tutorial. Every updateInterval seconds
 * it maps t through a wave-shaped curve to the spawn interval and unit speed it passes to
 * EnemyManager. The clock stops on plateaus whose start times come from GetPlateau, and each
 * plateau lasts PlateauDuration. When a special event finishes, the clock rolls back to the last
 * plateau reached.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Controls difficulty adjustments in runtime.
/// 
/// This script is responsible for defining:
/// <li /> enemy spawn interval
/// <li />enemy movement speed
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Managers/DifficultyManager")]
public class DifficultyManager : MonoBehaviour
{
    private const string _logColor = "teal";

    /// <summary>
    /// Time interval in seconds before each difficulty update
    /// </summary>
    [SerializeField]
    private float updateInterval = 2f;

	[SerializeField]
	private DifficultyCurveParams difficultyCurveParams;

	[System.Serializable]
	private class DifficultyCurveParams {
		[Tooltip("Overall duration of difficulty getting to max value.\nThis value must be > PlateausCount * PlateauDuration")]
		public float LerpDuration = 120;
		public int PlateausCount = 1;
		public float PlateauDuration = 10;
		[Range(0, 1)]
		public float SteepnessPower = .44f;
	}

	public bool IsMax { get; private set; }

	[Header("Difficulty Lerpers")]
	[SerializeField]
	private DifficultyLerper spawnDelayLerper;
	[SerializeField]
	private DifficultyLerper unitSpeedLerper;
	
	[System.Serializable]
	private class DifficultyLerper {
		[Tooltip("Difficulty value will be lerped in this range")]
		[SerializeField]
		private Vector2 valuesRange = new Vector2(1, 4);

		public Vector2 ValuesRange { get { return valuesRange; } }

		/// <summary>
		/// Returns the start time of plateau n on the clock. Example with LerpDuration 120,
		/// PlateausCount 1 and PlateauDuration 10: the non-plateau span is 110 s, so plateau 0
		/// starts at (5 − π) / 4π × 110 ≈ 16.3 s and plateau 1 at (3π + 5) / 4π × 110 ≈ 126.3 s.
		/// </summary>
		public float GetPlateau(int n, DifficultyCurveParams curveParams) {
			//http://www.wolframalpha.com/input/?i=pi*-4+%2B+2*pi*n+%2B+5
			float normalSectionsDuration = curveParams.LerpDuration - curveParams.PlateauDuration * curveParams.PlateausCount;
			return (2 * Mathf.PI * 2 * n - Mathf.PI + 5)
													/ (2 * Mathf.PI * 2 * curveParams.PlateausCount)
													* normalSectionsDuration;
		}
		/// <summary>
		/// Divides time by the non-plateau span and clamps the result to 0–1, so any t beyond that
		/// span gives the same value as its end. The fraction becomes PlateausCount full turns, is
		/// shaped by a linear-plus-cosine term, clamped again, raised to SteepnessPower and finally
		/// lerped across valuesRange.
		/// </summary>
		public float GetValue(float time, DifficultyCurveParams curveParams) {
			float plateausCount = curveParams.PlateausCount;
			float normalSectionsDuration = curveParams.LerpDuration - curveParams.PlateauDuration * plateausCount;
			//using numbering compatible with following equations
			time = Mathf.Clamp01(time / normalSectionsDuration);
			//http://www.wolframalpha.com/input/?i=-2*pi*2(n-1)*5-2*cos(2pi*(n-1)-pi-+pi+2)
			float angle = time * 2 * Mathf.PI * plateausCount;
			//http://www.wolframalpha.com/input/?i=-20(n-1)%2B2cos(2*pi(n-1))%2B4
			time = Mathf.Pow(Mathf.Clamp01((angle * 2 - 5 - 2 * Mathf.Cos(angle - 2.5f)) / (12.35f * plateausCount) )
								, curveParams.SteepnessPower);
			return Utility.Lerp(valuesRange, time);
		}
	}

	private bool inited;

	private SimpleDelay updateDelay;
	private bool updateDelayStarted;
	/// <summary>
	/// Difficulty clock in seconds. It does not advance while onPlateau is set.
	/// </summary>
	private double t;

	/// <summary>
	/// Index of the next plateau to enter. It stays at PlateausCount once the final plateau has
	/// been reached.
	/// </summary>
	int nextPlateauN;
	bool onPlateau;

	#region Init Methods

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
	}
	#endregion

	#region Update Methods

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		if (GameManager.GameState != GameState.Gameplay)
			return;

		if (GameManager.TutorialManager.IsRunning)
			return;

		// Subscribes lazily on the first gameplay frame, and only once.
		if (!inited) {
			inited = true;
			EventRelay.OnSpecialEventStateChange += OnSpecialEventStateChange;
		}

		if (!updateDelayStarted) {
			updateDelayStarted = true;
			updateDelay = new SimpleDelay(updateInterval);
			updateDelay.Start();
		}
		if (!onPlateau)
		{
			t += Time.deltaTime;
		}
		if (!updateDelay.Finished)
			return;
		// The overshoot is read before ShiftReset so the time is not lost when a plateau ends.
		float timeShift = updateDelay.TimeAfterFinished;
		updateDelay.ShiftReset();
		// Leaving a plateau adds the overshoot past PlateauDuration to t and restores the normal
		// tick interval.
		if (onPlateau) {
			onPlateau = false;
			t += timeShift;
			updateDelay.Duration = updateInterval;
		}
		// Once t passes the next plateau's start, the clock snaps onto that plateau.
		if (t > spawnDelayLerper.GetPlateau(nextPlateauN, difficultyCurveParams))
		{
			GetOnPlateau();
		}


		RecalculateAndApplyDifficulty();
	}

    private void RecalculateAndApplyDifficulty()
    {
        float time = (float)t;
        float spawnInterval = spawnDelayLerper.GetValue(time, difficultyCurveParams);
        float unitSpeed = unitSpeedLerper.GetValue(time, difficultyCurveParams);
		GameManager.EnemyManager.SetSpawnTimeAndUnitSpeed(spawnInterval, unitSpeed);
    }

	void GetOnPlateau()
	{
		// Sets t to the plateau start, so the applied values stay fixed for the whole plateau.
		t = spawnDelayLerper.GetPlateau(nextPlateauN, difficultyCurveParams);
		// On the final plateau the index is not advanced, so later checks compare t against that
		// same start and IsMax stays true.
		if (nextPlateauN == difficultyCurveParams.PlateausCount)
		{
			IsMax = true;
		}
		else
		{
			nextPlateauN++;
			IsMax = false;
		}
		// The next completion of the delay therefore ends the plateau.
		updateDelay.Duration = difficultyCurveParams.PlateauDuration;
		onPlateau = true;

		RecalculateAndApplyDifficulty();
	}

	/// <summary>
	/// Called when a special event finishes.
	/// </summary>
	void RollbackToLastPlateau()
	{
		if (nextPlateauN > 0)
		{
			// While on a plateau, nextPlateauN already points past it, so stepping back two lands
			// on the plateau before it. On the final plateau the index was not advanced, and off a
			// plateau the last one reached is one step back. Example: sitting on plateau 1 with
			// nextPlateauN 2 moves to plateau 0 and leaves nextPlateauN at 1.
			if (onPlateau && nextPlateauN > 1 && !IsMax)
			{
				nextPlateauN -= 2;
			}
			else
			{
				nextPlateauN -= 1;
			}
			GetOnPlateau();
			// Restarts the delay so the replayed plateau lasts a full PlateauDuration.
			updateDelay.Start();
		}
		else
		{
			// No plateau has been reached yet, so the clock restarts from zero.
			t = 0;
		}
	}
	#endregion

	#region Interface Methods

	private void OnSpecialEventStateChange(SpecialEventType eventType, SpecialEventState state, float time, float maxTime)
	{
		if (state != SpecialEventState.Finished)
			return;
		RollbackToLastPlateau();
	}

	#endregion
}
