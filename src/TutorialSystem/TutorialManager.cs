/*
 * Runs a scripted tutorial: on load it uses stored progress to decide whether to run, then a
 * coroutine chains steps that spawn astronauts, show hand hints and colored messages, and wait on
 * the player or the game state. Each catch step lets the player steer the portals until one lines
 * up with the astronaut. It then turns input off and turns the portal in automatically until the
 * astronaut is gone. The shared continuePressed flag links the Continue button to the steps that
 * wait on it. Completion increments a stored counter and reports it, and destroying the manager
 * mid-run reports a drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Steer2D;
using UnityEngine;
using UnityEngine.UI;
using Prime31.GoKitLite;
using Random = UnityEngine.Random;

namespace TutorialSystem
{
	public class TutorialManager : MonoBehaviour
	{
		private const string KEY_COMPLETION_COUNT = "key_tutorialCompletionCount";
		private const string KEY_TUTORIAL_STARTED = "key_tutorialStarted";

		[SerializeField, Header("Hand Helpers"), NonNull]
		private RadialHandHelper radialHandHelper;
		[SerializeField, NonNull]
		private LinearHandHelper linearHandHelper;
		[SerializeField, NonNull]
		private TapHandHelper tapHandHelper;
		
		[SerializeField, NonNull]
		private TextSwitcher textSwitcher;

		[SerializeField, Header("UI Elements"), NonNull]
		private Button btnContinue;

		/// <summary>
		/// Clone of linearHandHelper made in Awake, so two linear hints can sweep different edges
		/// at once.
		/// </summary>
		private LinearHandHelper linearHandHelper2;
		private bool _isRunning;
		
		private bool continuePressed;
		/// <summary>
		/// Maps each color to a "#"-prefixed hex string for rich-text tags; Start fills it only
		/// when the tutorial runs.
		/// </summary>
		private Dictionary<Colors, string> colors = new Dictionary<Colors, string>(3);


		/// <summary>
		/// The setter also copies the value to the logger, so logs show whether the tutorial is
		/// active.
		/// </summary>
		public bool IsRunning
		{
			get { return _isRunning; }
			set
			{
				_isRunning = value;
				Logger.SetKeyValue("IsTutorialRunning", value);
			}
		}

		public static bool TutorialWasOnceStarted
		{
			get { return PlayerProfile.GetBool(KEY_TUTORIAL_STARTED, false); }
			private set { PlayerProfile.SaveBool(KEY_TUTORIAL_STARTED, value); }
		}

		public static int CompletionCount
		{
			get { return PlayerProfile.GetInt(KEY_COMPLETION_COUNT, 0); }
			private set { PlayerProfile.SaveInt(KEY_COMPLETION_COUNT, value); }
		}


		private void Awake()
		{
			// The clone must exist before SetTutorialObjectActive, which stops and hides it along
			// with the other helpers.
			linearHandHelper2 = Instantiate(linearHandHelper);
			linearHandHelper2.transform.parent = linearHandHelper.transform.parent;

			if (!textSwitcher.TwoTextMode)
				Logger.LogErrorFormat(this, "{0}: TextSwitcher associated with TutorialManager must be in Two Text mode", name);
			textSwitcher.ForceInit();
			textSwitcher.SetRichText(true);
			textSwitcher.SetPopupSFX(Singleton<SharedManager>.Instance.DefaultNotificationSFX);

			SetTutorialObjectActive(false);

			// Runs on the first play, or again when the level was started in tutorial mode;
			// otherwise IsRunning stays false.
			if (CompletionCount == 0 || PlayerProfile.LevelStartedInTutorialMode)
			{
				IsRunning = true;
				TutorialWasOnceStarted = true;
			}

			// SetTutorialObjectActive just hid the button. It is shown again only while running,
			// and it stays non-interactable until a step calls ResetContinueButton.
			btnContinue.gameObject.SetActive(IsRunning);
			btnContinue.interactable = false;
		}

		private void Start()
		{
			// When not running, the color map stays empty and no routine starts.
			if (!IsRunning)
				return;

			var portMan = GameManager.PortalManager;

			colors.Add(Colors.Red, "#" + Utility.ToHexStr(portMan.GetPortalColor(EnemyType.Human)));
			colors.Add(Colors.Green, "#" + Utility.ToHexStr(portMan.GetPortalColor(EnemyType.Angel)));
			colors.Add(Colors.Blue, "#" + Utility.ToHexStr(portMan.GetPortalColor(EnemyType.Demon)));
			
			EventRelay.FireOnStatTutorialStateChanged(TutorialState.Started, CompletionCount);

			StartCoroutine(GetTutorialRoutine());
		}

		private void OnDestroy()
		{
			// Still running at destruction means FinishTutorial never ran, so the run is reported
			// as dropped.
			if (IsRunning)
				EventRelay.FireOnStatTutorialStateChanged(TutorialState.Dropped, CompletionCount);
		}

		private void SetTutorialObjectActive(bool enabled)
		{
			// Helpers are stopped before they are deactivated.
			if (!enabled)
			{
				radialHandHelper.Stop();
				linearHandHelper.Stop();
				linearHandHelper2.Stop();
				tapHandHelper.Stop();
			}

			radialHandHelper.gameObject.SetActive(enabled);
			linearHandHelper.gameObject.SetActive(enabled);
			linearHandHelper2.gameObject.SetActive(enabled);
			tapHandHelper.gameObject.SetActive(enabled);
			textSwitcher.gameObject.SetActive(enabled);
			btnContinue.gameObject.SetActive(enabled);
		}

		private void FinishTutorial()
		{
			IsRunning = false;
			// The Completed event reports the incremented count, so a first completion reports 1.
			CompletionCount++;

			EventRelay.FireOnStatTutorialStateChanged(TutorialState.Completed, CompletionCount);
		}


		/// <summary>
		/// Clears the flag and enables the button; callers then poll continuePressed every frame
		/// until OnButtonContinuePressed sets it.
		/// </summary>
		private void ResetContinueButton()
		{
			continuePressed = false;
			btnContinue.interactable = true;
		}

		public void OnButtonContinuePressed()
		{
			continuePressed = true;
			// Disabling the button makes a press count only once per ResetContinueButton.
			btnContinue.interactable = false;
		}


		private IEnumerator GetTutorialRoutine()
		{
			yield return new WaitForSeconds(0.3f);

			Logger.LogImportant(false, "Tutorial: starting first astronaut (green) spawn routine", this);
			// Each step is awaited through yield return StartCoroutine, so the steps run strictly
			// in order; the third step uses the linear hints instead of the radial one.
			yield return StartCoroutine(GetEnemyCatchRoutine(EnemyType.Angel, new Vector2(-10, 7),
				string.Format("<color=yellow><b>Drag</b></color> circle so that <color={0}><b>Green portal</b></color> is on the way of <color={0}><b>Green astronaut</b></color>", colors[Colors.Green]), true));
			textSwitcher.SetTextSmooth(string.Format("<color={0}><b>Cool!</b></color> You got one!", colors[Colors.Green]), 0, true);
			yield return new WaitForSeconds(3);

			Logger.LogImportant(false, "Tutorial: starting second astronaut (blue) spawn routine", this);
			yield return StartCoroutine(GetEnemyCatchRoutine(EnemyType.Demon, new Vector2(10, -3), 
				string.Format("Now lets catch the <color={0}><b>blue</b></color> one", colors[Colors.Blue]), true));

			Logger.LogImportant(false, "Tutorial: starting third astronaut (red) spawn routine", this);
			yield return StartCoroutine(GetEnemyCatchRoutine(EnemyType.Human, new Vector2(-10, -6),
				string.Format("Actually you can drag <color={0}><b>anywhere</b></color> on screen", colors[Colors.Green]), false));

			Logger.LogImportant(false, "Tutorial: miss astronaut routine", this);
			yield return StartCoroutine(GetMissUnitRoutine());

			// The miss step leaves input disabled, so it is turned back on before the buff step.
			GameManager.InputManager.SetInputEnabled(true);

			Logger.LogImportant(false, "Tutorial: starting get buff routine", this);
			yield return StartCoroutine(GetBuffTimeCollapseRoutine());

			textSwitcher.SetTextSmoothAndFadeOut("Thats it!\nEnjoy the game!", 0.5f);
			yield return new WaitForSeconds(3);

			SetTutorialObjectActive(false);
			FinishTutorial();
		}

		private IEnumerator GetEnemyCatchRoutine(EnemyType enemyType, Vector2 spawnPosition, string text, bool radialInput)
		{
			GameManager.InputManager.SetInputEnabled(true);

			var portMan = GameManager.PortalManager;
			var map = GameManager.MapManager;

			var enemy = GameManager.EnemyManager.SpawnEnemy(
				enemyType, spawnPosition, 0, EnemySpawnPurpose.RegularSpawn, EnemyState.Moving, EnemyType.Ghost);

			var agent = enemy.GetComponent<SteeringAgent>();
			agent.ChangeEnabledBehaviors(SteeringBehaviors.Seek);
			// The astronaut seeks a point on its spawn direction just outside the portal circle:
			// with circle radius 4 and enemy radius 1, spawn (−10, 7) gives a target 6.5 from the
			// center along that direction.
			agent.Seek.SetTargetPoint(spawnPosition.normalized * ((portMan.CircleRadius + enemy.Radius) * 1.3f), false);

			textSwitcher.gameObject.SetActive(true);
			textSwitcher.SetTextSmooth(text, 0, true);

			float radius = portMan.CircleRadius * 1.3f;
			// x is the portal's angle, where the hint arc starts, and y is the astronaut's angle
			// at spawn, where it ends.
			Vector2 angleRange = new Vector2(portMan.GetPortalAngle(enemyType), enemy.Angle);

			if (radialInput)
			{
				radialHandHelper.gameObject.SetActive(true);
				radialHandHelper.Reset(Vector2.zero, radius, angleRange, GoKitLite.LoopType.RestartFromBeginning);
			}
			else
			{
				linearHandHelper.gameObject.SetActive(true);
				linearHandHelper2.gameObject.SetActive(true);

				// The two hints sweep along the left and bottom edges at 80% of the map bounds,
				// both starting from the bottom-left corner.
				const float offsetFraction = 0.8f;
				linearHandHelper.Reset(new Vector2(map.Left*offsetFraction, map.Bottom*offsetFraction), new Vector2(map.Left*offsetFraction, map.Top*offsetFraction), GoKitLite.LoopType.PingPong);
				linearHandHelper2.Reset(new Vector2(map.Left*offsetFraction, map.Bottom*offsetFraction), new Vector2(map.Right*offsetFraction, map.Bottom*offsetFraction), GoKitLite.LoopType.PingPong);
			}

			// Captured once at spawn and used as the fixed target for the alignment check and the
			// auto-turn below.
			float enemyAngle = enemy.Angle;

			while (true)
			{
				// Each frame the hint arc is restaged from the portal's current angle; the radial
				// helper applies it at its next loop end.
				angleRange.x = portMan.GetPortalAngle(enemyType);

				if (radialInput)
					radialHandHelper.SetNewData(Vector2.zero, radius, angleRange);

				// The loop ends once the portal's angle is within 10 degrees (about 0.175 rad) of
				// the astronaut's.
				if (Mathf.Abs(Utility.DeltaAngle(angleRange.x, enemyAngle)) < 10 * Mathf.Deg2Rad)
					break;

				yield return null;
			}

			if (radialInput)
				radialHandHelper.FadeOut();
			else
			{
				linearHandHelper.FadeOut();
				linearHandHelper2.FadeOut();
			}

			// Until no enemies remain, the astronaut is sent toward the center, input is held off,
			// and each frame the portal is turned with Utility.LerpAngle at 0.1 toward the
			// astronaut's angle.
			while (GameManager.EnemyManager.EnemiesCount != 0)
			{
				agent.Seek.SetTargetPoint(Vector2.zero, false);
				GameManager.InputManager.SetInputEnabled(false);
				angleRange.x = portMan.GetPortalAngle(enemyType);
				portMan.SetAngleByPortalAngle(Utility.LerpAngle(angleRange.x, enemyAngle, 0.1f), enemyType);
				yield return null;
			}
		}

		private IEnumerator GetMissUnitRoutine()
		{
			GameManager.InputManager.SetInputEnabled(false);

			var portMan = GameManager.PortalManager;
			
			EnemyType spawnType = EnemyType.Angel;
			// Picks a portal other than the Angel one, e.g. Angel = 2 gives portal 0, assuming the
			// enum values are 0 to 2.
			int portalId = ((int) spawnType + 1)%PortalManager.PORTALS_COUNT;
			// The astronaut spawns 10 units out, π/3 (60 degrees) past that portal's angle,
			// wrapped into 0 to 2π.
			float spawnAngle = Mathf.Repeat(portMan.GetPortalAngle((EnemyType) portalId) + Mathf.PI/3, Mathf.PI*2);
			var spawnPosition = (new Vector2(10, 0)).Rotate(spawnAngle);

			var enemy = GameManager.EnemyManager.SpawnEnemy(
				spawnType, spawnPosition, 0, EnemySpawnPurpose.RegularSpawn, EnemyState.Moving, EnemyType.Ghost);

			textSwitcher.gameObject.SetActive(true);
			textSwitcher.SetTextSmooth(
				string.Format("Now let's see what happens if we <color={0}><b>miss</b></color> one", colors[Colors.Red]), 0, true);

			// Input is forced off every frame until the astronaut is pooled, so the player cannot
			// steer a portal to catch it.
			while (enemy.State != EnemyState.Pooled)
			{
				GameManager.InputManager.SetInputEnabled(false);
				yield return null;
			}

			textSwitcher.SetTextSmooth(
				string.Format("As you see, <color={0}><b>ghost</b></color> was spawned\nWhile <color={0}><b>ghosts</b></color> wander near portals, you won't get <color=yellow><b>Score</b></color> and <color=#22CCFFFF><b>Energy</b></color>", colors[Colors.Red]), 0, true);

			// Waits until no enemies remain before offering Continue.
			while (GameManager.EnemyManager.EnemiesCount > 0)
				yield return null;

			ResetContinueButton();
			while (!continuePressed)
				yield return null;

			yield return new WaitForSeconds(0.5f);
			// Empty text clears the message before the next step.
			textSwitcher.SetTextSmooth(string.Empty, 0, true);
		}

		private IEnumerator GetBuffTimeCollapseRoutine()
		{
			var map = GameManager.MapManager;
			float portalsRad = GameManager.PortalManager.CircleRadius;
			// Spawns fall between 2.1 and 4.3 portal radii from the center, and each enemy stops
			// at 1.8 radii.
			Vector2 spawnRadiusRange = new Vector2(portalsRad*2.1f, portalsRad*4.3f);
			float stopOffset = 1.8f*portalsRad;
			// 15 sectors of 0.4π/3 (24 degrees) cover the whole circle; the shuffled order spreads the
			// spawns around without repeats.
			float sectorAngle = Mathf.PI * 0.4f / 3;
			Vector2 pos = Vector2.zero;

			// Indices 0 to 14, shuffled, one sector per spawn.
			int[] sectors = new int[15];
			Utility.FillArrayWithIncreasingValues(sectors, 0, 1);
			Utility.RandomizeOrder(sectors);

			SimpleDelay spawnDelay = new SimpleDelay(0, true, false);
			for (int i = 0; i < 15; ++i)
			{
				while (!spawnDelay.Finished)
					yield return null;

				// The gap before the next spawn shrinks from 1 s at i = 0 to 0.16 s at i = 14.
				spawnDelay.Duration = Mathf.Lerp(1, 0.1f, i/15f);
				spawnDelay.Start();

				// The random offset stays within the first 70% of the sector, e.g. sector 5 gives
				// angles from 2.09 to about 2.39 rad.
				float angle = sectorAngle*sectors[i] + sectorAngle*Random.value*0.7f;
				float length = Utility.RandomFromRange(spawnRadiusRange);
				pos.x = Mathf.Cos(angle)*length;
				pos.y = Mathf.Sin(angle)*length;
				var enemy = GameManager.EnemyManager.SpawnRandomNonGhostEnemy(
					pos, Mathf.Atan2(pos.y, pos.x), EnemySpawnPurpose.RegularSpawn, EnemyState.Moving);

				// Enemies ignore the portals and the circle and seek a stop point on their own
				// spawn direction.
				enemy.SetIgnorePortalsAndCircle();
				var agent = enemy.GetComponent<SteeringAgent>();
				agent.ChangeEnabledBehaviors(SteeringBehaviors.Seek);
				agent.Seek.SetTargetPoint(pos.normalized*stopOffset, false);

				// The warning appears with the tenth spawn.
				if (i == 9)
				{
					textSwitcher.gameObject.SetActive(true);
					textSwitcher.SetTextSmooth(string.Format("<color={0}><b>Wow!</b></color>\nThere are too many of them", colors[Colors.Red]), 0, true);
				}
			}

			yield return new WaitForSeconds(1);

			Vector2 buffTargetPosition = new Vector2(-portalsRad*0.4f, -portalsRad*0.5f);
			var buff = GameManager.SpellManager.SpawnBuffAtFixedPosition(
				SpellType.TimeCollapse, new Vector2(map.Right*1.1f, map.Top*1.1f), buffTargetPosition, 5);
			buff.SetShowsNotification(false).SetCanBePickedWhileMoving(false);

			yield return new WaitForSeconds(4);
			textSwitcher.SetTextSmooth("What's that ? Maybe this little <color=yellow><b>star</b></color> can help us ?", 0, true);

			tapHandHelper.gameObject.SetActive(true);
			
			// The hand is shifted left by half its width and one unit down from the buff's target.
			buffTargetPosition.x -= tapHandHelper.GetSize().x*0.5f;
			buffTargetPosition.y--;

			tapHandHelper.Reset(buffTargetPosition, GoKitLite.LoopType.PingPong);
			// Fades the tap hint once TimeCollapse is used; the handler is removed after every
			// enemy is gone.
			EventRelay.SpellEffectChanged dOnSpellEffectChanged =
				(spell, isSkill, state, customData) => { if (spell.Type == SpellType.TimeCollapse && state == SpellState.Used) tapHandHelper.FadeOut(); };
			EventRelay.OnSpellEffectChanged += dOnSpellEffectChanged;

			while (GameManager.EnemyManager.EnemiesCount > 0)
				yield return null;

			EventRelay.OnSpellEffectChanged -= dOnSpellEffectChanged;

			textSwitcher.SetTextSmooth(string.Format("Phew!\nThat little thing saved the day\nBut remember <color={0}><b>not all</b></color> stars are lucky!", colors[Colors.Red]), 0, true);


			yield return new WaitForSeconds(5);

			// The step ends only after the player presses Continue; GetTutorialRoutine then shows
			// the closing message.
			ResetContinueButton();
			while (!continuePressed)
				yield return null;
		}
	}
}
