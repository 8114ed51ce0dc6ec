/*
 * Holds static events for score, energy, game state, enemies, spells, missions, ads, pointer input
 * and statistics. Each event has one Fire method that raises it only when something is subscribed.
 * Publishers call the Fire methods and listeners attach to the events directly. Because the events
 * are static, subscriptions last until their subscribers remove them or ResetEvents clears them.
 * The class keeps no other state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Global event provider. Consider to be a simple class for other classes to utilize it's global events. Lives only within Gameplay Scene.
/// </summary>
public class EventRelay  {

	/// <summary>
	/// The total is a long, but the increment is a double, so listeners receive the fractional gain
	/// next to the whole-number score.
	/// </summary>
	public delegate void ScoreChanged(long newScore, double increment);
	public static event ScoreChanged OnScoreChanged = null;

	public delegate void EnergyChanged (int newEnergy, EnergyIncrementSource source);
	public static event EnergyChanged OnEnergyChanged = null;

	public delegate void ScreenOrientationChanged(SimpleScreenOrientation newScreenOrientation);
	public static event ScreenOrientationChanged OnScreenOrientationChanged = null;

	public delegate void MissionStateChanged(Mission mission, int slotIdx, MissionState state);
	public static event MissionStateChanged OnMissionStateChanged = null;

	/// <summary>
	/// The defaults here belong to the delegate type only; FireOnSpecialEventStateChange always
	/// passes time and maxTime explicitly, using its own defaults of 0.
	/// </summary>
	public delegate void SpecialEventStateChange(SpecialEventType eventType, SpecialEventState state, float time = 0f, float maxTime = 0f);
	public static event SpecialEventStateChange OnSpecialEventStateChange = null;

	public delegate void EnemySpawned(EnemyType type);
	public static event EnemySpawned OnEnemySpawned = null;

	public delegate void EnemyPreparedForPooling(EnemyBehaviour enemy, EnemyPoolingReason reason);
	public static event EnemyPreparedForPooling OnEnemyPreparedForPooling = null;

	public delegate void GamestateChanged(GameState newGameState);
	public static event GamestateChanged OnGamestateChanged;

	/// <summary>
	/// skillUsage is an array, so every listener gets the caller's array itself and sees any change
	/// another listener makes to it. eventType and lastDebuff are nullable, so listeners must
	/// handle null.
	/// </summary>
	public delegate void StatGameOver(int score, int energy, SpecialEventType? eventType, SpellType? lastDebuff, Vector3[] skillUsage, int saveMeCount, int overallSkills, float gameplayDuration, int ghostsCount, int buffsCount);
	public static event StatGameOver OnStatGameOver;

	public delegate void StatTutorialStateChanged(TutorialSystem.TutorialState state, int completionCount);
	public static event StatTutorialStateChanged OnStatTutorialStateChanged;

	public delegate void StatShopPageOpened();
	public static event StatShopPageOpened OnStatShopPageOpened;

	public delegate void GameplaySceneLoadStateChanged(bool loaded);
	public static event GameplaySceneLoadStateChanged OnGameplaySceneLoadStateChanged;

	public delegate void SpellEffectChanged(Spell spell, bool isSkill, SpellState state, object customData);
	public static event SpellEffectChanged OnSpellEffectChanged = null;

	public delegate void SpellEffectEndTimeChanged(ISpellEffectCollection spell, Sprite icon, float endTime, bool allFinished);
	public static event SpellEffectEndTimeChanged OnSpellEffectEndTimeChanged = null;

	public static event AdStateChange OnAdStateChange = null;
	public delegate void AdStateChange(AdType adType, AdState adState);

	public delegate void AdEnabledSettingChanged(bool enabled);
	public static event AdEnabledSettingChanged OnAdEnabledSettingChanged = null;

	public static event VCShopItemPurchase OnVCShopItemPurchase = null;
	public delegate void VCShopItemPurchase(ShopItemData itemData);

	public delegate void PointerDragged(PointerEventData eventData);
	public static event PointerDragged OnPointerDragged;

	public delegate void PointerDradEnded(PointerEventData eventData);
	public static event PointerDradEnded OnPointerDradEnded;

	public delegate void PointerDown(PointerEventData eventData);
	public static event PointerDown OnPointerDown;

	public delegate void PointerUp(PointerEventData eventData);
	public static event PointerUp OnPointerUp;

	public delegate void PointerClicked(PointerEventData eventData);
	public static event PointerClicked OnPointerClicked;

	public delegate void PointerTopLevelClicked(GameObject clickedObject);
	public static event PointerTopLevelClicked OnPointerTopLevelClicked;

	public static event CharacterAnimationPlayed OnCharacterAnimationPlayed;
	public delegate void CharacterAnimationPlayed(int characterIdx, int animationIdx);

	/// <summary>
	/// Every Fire method checks for null before invoking, because raising an event with no
	/// subscribers would throw a NullReferenceException.
	/// </summary>
	public static void FireOnScoreChanged(long newScore, double increment) {
		if(OnScoreChanged != null) {
			// Subscribers run synchronously in the order they subscribed. An exception in one
			// stops the rest from running and reaches the caller of this Fire method.
			OnScoreChanged(newScore, increment);
		}
	}

	public static void FireOnEnergyChanged(int newEnergy, EnergyIncrementSource source) {
		if(OnEnergyChanged != null) {
			OnEnergyChanged(newEnergy, source);
		}
	}

	public static void FireOnScreenOrientationChanged(SimpleScreenOrientation newScreenOrientation) {
		if(OnScreenOrientationChanged != null) {
			OnScreenOrientationChanged(newScreenOrientation);
		}
	}

	public static void FireOnMissionStateChanged(Mission mission, int slotIdx, MissionState state) {
		if (OnMissionStateChanged != null) {
			// Achievement missions are filtered out here, so listeners only hear about regular
			// missions. A null mission is not filtered and is forwarded as null.
			if(mission == null || !mission.IsAchievement) {
				OnMissionStateChanged(mission, slotIdx, state);
			}
		}
	}

	public static void FireOnSpecialEventStateChange(SpecialEventType eventType, SpecialEventState state, float time = 0, float maxTime = 0) {
		if (OnSpecialEventStateChange != null)
			OnSpecialEventStateChange(eventType, state, time, maxTime);
	}

	public static void FireOnEnemySpawned(EnemyType type) {
		if(OnEnemySpawned != null)
			OnEnemySpawned(type);
	}

	public static void FireOnEnemyPreparedForPooling(EnemyBehaviour enemy, EnemyPoolingReason reason) {
		if(OnEnemyPreparedForPooling != null)
			OnEnemyPreparedForPooling(enemy, reason);
	}

	public static void FireOnGamestateChanged(GameState newGameState) {
		if(OnGamestateChanged != null) {
			OnGamestateChanged(newGameState);
		}
	}

	/// <summary>
	/// All ten values are forwarded unchanged in the same order, so a listener's parameter order
	/// must match the delegate exactly.
	/// </summary>
	public static void FireOnStatGameOver(int score, int energy, SpecialEventType? eventType, SpellType? lastDebuff, Vector3[] skillUsage, int saveMeCount, int overallSkills, float gameplayDuration, int ghostsCount, int buffsCount) {
		if(OnStatGameOver != null) {
			OnStatGameOver(score, energy, eventType, lastDebuff, skillUsage, saveMeCount, overallSkills, gameplayDuration, ghostsCount, buffsCount);
		}
	}

	public static void FireOnStatTutorialStateChanged(TutorialSystem.TutorialState state, int completionCount) {
		if(OnStatTutorialStateChanged != null) {
			OnStatTutorialStateChanged(state, completionCount);
		}
	}

	public static void FireOnStatShopPageOpened() {
		if(OnStatShopPageOpened != null) {
			OnStatShopPageOpened();
		}
	}

	public static void FireOnGameplaySceneLoadStateChanged(bool loaded) {
		if(OnGameplaySceneLoadStateChanged != null) {
			OnGameplaySceneLoadStateChanged(loaded);
		}
	}

	/// <summary>
	/// customData defaults to null, so callers without extra data can omit it and listeners must
	/// accept null.
	/// </summary>
	public static void FireOnSpellEffectChanged(Spell spell, bool isSkill, SpellState state, object customData = null) {
		if (OnSpellEffectChanged != null) {
			OnSpellEffectChanged(spell, isSkill, state, customData);
		}
	}

	public static void FireOnSpellEffectEndTimeChanged(ISpellEffectCollection effectCollection, Sprite icon, float endTime, bool allFinished) {
		if (OnSpellEffectEndTimeChanged != null) {
			OnSpellEffectEndTimeChanged(effectCollection, icon, endTime, allFinished);
		}
	}

	public static void FireOnAdStateChange(AdType adType, AdState adState) {
		if(OnAdStateChange != null) {
			OnAdStateChange(adType, adState);
		}
	}

	public static void FireOnAdEnabledSettingChanged(bool enabled) {
		if (OnAdEnabledSettingChanged != null) {
			OnAdEnabledSettingChanged(enabled);
		}
	}

	public static void FireOnVCShopItemPurchase(ShopItemData itemData) {
		if(OnVCShopItemPurchase != null) {
			OnVCShopItemPurchase(itemData);
		}
	}

	/// <summary>
	/// Every pointer Fire method forwards the same PointerEventData object to all listeners, so a
	/// change one listener makes is visible to the listeners after it.
	/// </summary>
	public static void FireOnPointerDragged(PointerEventData eventData) {
		if(OnPointerDragged != null) {
			OnPointerDragged(eventData);
		}
	}

	public static void FireOnPointerDradEnded(PointerEventData eventData) {
		if(OnPointerDradEnded != null) {
			OnPointerDradEnded(eventData);
		}
	}

	public static void FireOnPointerDown(PointerEventData eventData) {
		if(OnPointerDown != null) {
			OnPointerDown(eventData);
		}
	}

	public static void FireOnPointerUp(PointerEventData eventData) {
		if(OnPointerUp != null) {
			OnPointerUp(eventData);
		}
	}

	public static void FireOnPointerClicked(PointerEventData eventData) {
		if(OnPointerClicked != null) {
			OnPointerClicked(eventData);
		}
	}

	/// <summary>
	/// Unlike the other pointer events, this one passes only the clicked GameObject, not the full
	/// pointer data.
	/// </summary>
	public static void FireOnPointerTopLevelClicked(GameObject clickedObject) {
		if(OnPointerTopLevelClicked != null) {
			OnPointerTopLevelClicked(clickedObject);
		}
	}

	public static void FireOnCharacterAnimationPlayed(int characterIdx, int animationIdx) {
		if (OnCharacterAnimationPlayed != null) {
			OnCharacterAnimationPlayed(characterIdx, animationIdx);
		}
	}

	/// <summary>
	/// Clears all events, mostly used to be called during the start of scene iteration.
	/// </summary>
	public static void ResetEvents() {
		// Clears fourteen of the twenty-four events: score, energy, game state, special event,
		// spell, enemy and pointer events. Ten stay attached until their subscribers remove
		// themselves: screen orientation, mission state, game-over statistics, tutorial
		// statistics, shop page, scene load, ad state, ad setting, shop purchase and character
		// animation. Setting an event to null also drops its references to the subscriber objects.
		OnScoreChanged = null;
		OnEnergyChanged = null;
		OnGamestateChanged = null;
		OnSpecialEventStateChange = null;
		OnSpellEffectChanged = null;
		OnSpellEffectEndTimeChanged = null;
		OnEnemySpawned = null;
		OnEnemyPreparedForPooling = null;
		OnPointerDragged = null;
		OnPointerDradEnded = null;
		OnPointerDown = null;
		OnPointerUp = null;
		OnPointerClicked = null;
		OnPointerTopLevelClicked = null;
	}
}
