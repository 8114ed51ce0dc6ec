/*
 * Builds the ring of three portals around a central circle and drives the ring's rotation and
 * visual effects. Awake collects every PortalBehaviour in the scene and sorts them so array index
 * equals enemy type. It then orients and spaces them evenly, scales the circle sprite to the
 * configured radius, and adds two circle-part sprites whose rotation follows the portals' width.
 * Every frame it advances the shader values of the smart- and golden-portal spell effects. While
 * an inertia effect is set during gameplay, it keeps turning the ring with a decaying speed that
 * the input module feeds through SetInertialRotationSpeed. Width changes are tweened, and each
 * tween step rescales the portals and re-places both portals and circle parts.
 */
using System;
using UnityEngine;

/// <summary>
/// Manager of portals and central circle.
/// </summary>
[AddComponentMenu("Managers/PortalManager")]
[DisallowMultipleComponent]
public class PortalManager : MonoBehaviour {

	#region Public consts
	/// <summary>
	/// Loops, angle spacing and the portals array all assume exactly this many portals, one per
	/// enemy type.
	/// </summary>
	public const int PORTALS_COUNT = 3;
	#endregion

	#region Editor fields
	[SerializeField]
	private float radius = 1.55f;

	[SerializeField]
	private int circlePartOrderInLayer = -4;

	[SerializeField]
	private float portalCorrectionDistance = 0f;

	[SerializeField]
	[NonNull]
	private Transform circleTransform;

	[Header("Circle part sprite settings")]
	[SerializeField]
	private TintedSprite circlePartSprite;

	[Tooltip("Rotation that must be applied to circle sprite to get ideal vertical layout (in degrees)")]
	[SerializeField]
	private float circleSpriteCorrectionRotation = 0f;

	[Tooltip("Distance to shift circle part's sprite to match portal nicely")]
	[SerializeField]
	private float circleSpriteCorrectionDistance = 0.1f;

	[NonNull]
	[SerializeField]
	private PortalsInputModuleBase inputModule;

	[Header("Destruction settings")]
	[SerializeField]
	private PortalBehaviour.PortalDestructionEffectParams destructionEffectParams;

	[Header("Input settings")]
	[Tooltip("Degrees per second")]
	[SerializeField]
	private float maxInertialRotationSpeed = 10f;

	[Header("Spell effects settings")]
	[SerializeField]
	private PortalBehaviour.PortalSpellEffectsParams spellEffectsParams;

	[Header("Scale change settings")]
	[SerializeField]
	private float scaleChangeDuration = 2f;

	[SerializeField]
	private Prime31.GoKitLite.GoEaseType scaleChangeEasing = Prime31.GoKitLite.GoEaseType.SineOut;
	#endregion

	#region Public properties
	/// <summary>
	/// Zero disables inertia. Higher values make the speed decay more slowly, because Update lerps
	/// toward zero by a factor of (1 - RotationInertia) per 60 fps frame.
	/// </summary>
	public float RotationInertia { get; private set; }
	public bool CurrentlyUnderInertiaEffect { get { return RotationInertia > 0; } }

	public float MaxInertialRotationSpeed { get { return maxInertialRotationSpeed; } }
	public float InertialRotationSpeed { get; private set; }

	public float CircleRadius {
		get {
			return radius;
		}
	}
	#endregion

	#region Private fields

	#region Spell effects
	private bool isSmartPortalsEffectActive;
	private bool isGoldenPortalsEffectActive;

	/// <summary>
	/// Shader slider position, kept below 1 by wrapping in UpdateSpellShaderEffects.
	/// </summary>
	private float spSliderPos;
	/// <summary>
	/// Index of the first of the three smart-portal colors, cycling through SP_COLORS_COUNT.
	/// </summary>
	private int spColorShift;
	/// <summary>
	/// Effect speed multiplier, eased between 0 and 1 as the spell starts and nears its end.
	/// </summary>
	private float spSpeedScale;
	private float spEndTime;

	private float gpSpeedScale;
	private float gpEndTime;

	/// <summary>
	/// Taken from portal 0 once in Awake and sent to the effect materials as UV bounds.
	/// </summary>
	private Vector4 portalUVs;
	private Vector4 goldenPortalUVs;
	#endregion

	/// <summary>
	/// Sorted by EnemyType in Awake, so lookups by (int)type rely on one portal per type.
	/// </summary>
	private PortalBehaviour[] portals;
	private Transform[] circleParts;
	/// <summary>
	/// Angular size of a portal at its Awake width; the circle parts rotate relative to this
	/// baseline.
	/// </summary>
	private float defaultPortalAngle;
	private bool wasRotatingCircle;

	/// <summary>
	/// -1 means no width tween is running.
	/// </summary>
	private int tweenIdPortalsScale = -1;
	/// <summary>
	/// x holds the start scale and y holds the target scale of the current width tween.
	/// </summary>
	private Vector2 portalsScaleRange;
	private float lastPortalsScale = 1f;
	/// <summary>
	/// Created once in Awake, so each width tween reuses the same delegate instances.
	/// </summary>
	private Action<Transform, float> dOnPortalsScaleUpdate;
	private Action<Transform> dOnPortalsScaleCompletion;
	#endregion

	private void LogCheckPortalsCount() {
		// Only logs; Awake continues, and any index past the end of the array will throw.
		if(portals.Length != PORTALS_COUNT) {
			Logger.LogErrorFormat(this, "{0}: Incorrect count of portals found. Expecting {1}. Got {2}", name, PORTALS_COUNT, portals.Length);
		}
	}

	private void LogCheckCirclePartSprite() {
		if(!circlePartSprite.IsSet) {
			Logger.LogErrorFormat(this, "{0}: Circle part sprite not set up. Portals scale will not work", name);
		}
	}

	private void Awake() {
		// Only logs; the duplicate still runs its own setup.
		if(FindObjectsOfType<PortalManager>().Length > 1) {
			Logger.LogError("Multiple Portal managers found in scene", this);
		}

		inputModule.Init(radius, this);
		spellEffectsParams.Init();

		transform.localPosition = Vector3.zero;
		portals = FindObjectsOfType<PortalBehaviour>();
		LogCheckPortalsCount();
		LogCheckCirclePartSprite();

		// With exactly one portal for each type from 0 to 2, index i holds the portal of type i.
		Array.Sort(portals, (x, y) => (int)x.EnemyType - (int)y.EnemyType);
		// Apply circle sprite scale:
		float scale = radius / (circleTransform.GetComponent<SpriteRenderer>().sprite.bounds.size.x * 0.5f);
		// The sprite's half width is its own radius; for example, a sprite 2 units wide and radius
		// 1.55 give a uniform scale of 1.55.
		Vector3 circleScale = new Vector3(scale, scale, scale);

		circleParts = new Transform[2] {
			new GameObject("CirclePart_0").transform,
			new GameObject("CirclePart_1").transform
		};

		for(int i=0;i<2;++i) {
			Transform circlePart = circleParts[i];
			SpriteRenderer sprite = circlePart.gameObject.AddComponent<SpriteRenderer>();
			circlePartSprite.ApplyToSpriteRenderer(sprite);
			sprite.sortingOrder = circlePartOrderInLayer;

			// Zero local transforms keep both parts centered on the circle until
			// SetCirclePartsPositions rotates them.
			circlePart.SetParent(circleTransform);
			circlePart.localPosition = Vector3.zero;
			circlePart.localScale = Vector3.one;
			circlePart.localRotation = Quaternion.identity;
		}

		for(int i=0;i<PORTALS_COUNT;++i) {
			// Calculate portal angle in radians:
			float pos = (float)i / PORTALS_COUNT;
			float angle = pos * Mathf.PI * 2;

			// Each portal is turned 90 degrees past its position angle, giving 90, 210 and 330
			// degrees, so it lies across the radius it sits on.
			portals[i].transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Rad2Deg * (Mathf.PI * 0.5f + angle));
			portals[i].Init(destructionEffectParams, spellEffectsParams);
		}

		// Only portal 0 is sampled, so all portals are assumed to share the same sprite layout.
		portalUVs = portals[0].GetPortalUVs();
		goldenPortalUVs = portals[0].GetGoldenPortalsUVs();

		SetPortalsPositions();

		circleTransform.localScale = circleScale;
		// Captured at the current width, so the first SetCirclePartsPositions call gives both
		// parts zero rotation.
		defaultPortalAngle = GetPortalAngleLength();
		SetCirclePartsPositions();

		dOnPortalsScaleUpdate = OnPortalsScaleUpdate;
		dOnPortalsScaleCompletion = OnPortalsScaleCompletion;

		#region Spell effects
		EventRelay.OnSpellEffectEndTimeChanged += OnSpellEffectEndTimeChanged;
		#endregion
	}

	private void Update() {
		UpdateSpellShaderEffects();

		// The spell shaders are updated before this check, so they keep animating outside gameplay
		// and without inertia.
		if(!CurrentlyUnderInertiaEffect || GameManager.GameState != GameState.Gameplay) {
			return;
		}

		float dt = Time.deltaTime;

		// Example: with inertia 0.9 at 60 fps the factor is about 0.1, so a speed of 100 drops to
		// about 90 in one frame.
		InertialRotationSpeed = Mathf.Lerp(InertialRotationSpeed, 0f, (1f - RotationInertia)*(dt / 0.0167f));
		transform.Rotate(0f, 0f, InertialRotationSpeed * dt);
	}

	#region Spell effects
	private void UpdateSpellShaderEffects() {
		PortalBehaviour.PortalSpellEffectsParams info = spellEffectsParams;

		float time = Time.time;
		float dt = Time.deltaTime;

		if(isSmartPortalsEffectActive) {
			// Example: end time 30, decrease duration 2 and safe offset 0.5 start slowing at 27.5.
			// Moving at 1/duration per second, a full-speed effect reaches 0 at 29.5.
			float speedDecreaseStart = spEndTime - info.speedDecreaseDuration - info.speedDecreaseSafeOffset;
			if(time > speedDecreaseStart) {
				spSpeedScale = Mathf.MoveTowards(spSpeedScale, 0f, dt / info.speedDecreaseDuration);
			} else {
				spSpeedScale = Mathf.MoveTowards(spSpeedScale, 1f, dt / info.speedIncreaseDuration);
			}

			// Example: 0.95 + 0.1 gives 1.05, which wraps to 0.05 and shifts the colors one step.
			// The 1.9 cap keeps the value below 0.9 after one subtraction.
			spSliderPos = Mathf.Min(1.9f, spSliderPos + dt * info.spColorSpeed * spSpeedScale);
			if(spSliderPos > 1f) {
				spSliderPos -= 1f;
				ShiftSmartPortalsColors(-1);
				UpdateSmartPortalsColors();
			}

			UpdateSmartPortalsUniforms();
		}

		if(isGoldenPortalsEffectActive) {
			float speedDecreaseStart = gpEndTime - info.speedDecreaseDuration - info.speedDecreaseSafeOffset;
			if(time > speedDecreaseStart) {
				gpSpeedScale = Mathf.MoveTowards(gpSpeedScale, 0f, dt / info.speedDecreaseDuration);
			} else {
				gpSpeedScale = Mathf.MoveTowards(gpSpeedScale, 1f, dt / info.speedIncreaseDuration);
			}

			UpdateGoldenPortalsUniforms();
		}
	}

	private void ShiftSmartPortalsColors(int direction) {
		// Adding the color count before the modulo keeps the result non-negative; with a count of
		// N and direction -1, shift 0 becomes N - 1.
		spColorShift = (spColorShift + PortalBehaviour.PortalSpellEffectsParams.SP_COLORS_COUNT + direction) % PortalBehaviour.PortalSpellEffectsParams.SP_COLORS_COUNT;
	}

	private void UpdateSmartPortalsColors() {
		PortalBehaviour.PortalSpellEffectsParams info = spellEffectsParams;
		Material mat = info.spMat;
		// The three material colors take consecutive palette entries starting at spColorShift,
		// wrapping past the end.
		mat.SetColor(PortalBehaviour.PortalSpellEffectsParams.spFirstColorProp, info.spColors[spColorShift]);
		mat.SetColor(PortalBehaviour.PortalSpellEffectsParams.spSecondColorProp, info.spColors[(spColorShift + 1) % PortalBehaviour.PortalSpellEffectsParams.SP_COLORS_COUNT]);
		mat.SetColor(PortalBehaviour.PortalSpellEffectsParams.spThirdColorProp, info.spColors[(spColorShift + 2) % PortalBehaviour.PortalSpellEffectsParams.SP_COLORS_COUNT]);
	}

	private void UpdateSmartPortalsUniforms() {
		PortalBehaviour.PortalSpellEffectsParams info = spellEffectsParams;
		info.spMat.SetFloat(PortalBehaviour.PortalSpellEffectsParams.spSliderPosProp, spSliderPos);
		info.spMat.SetFloat(PortalBehaviour.PortalSpellEffectsParams.effectSpeedProp, spSpeedScale);
		info.spMat.SetVector(PortalBehaviour.PortalSpellEffectsParams.uvBoundsProp, portalUVs);
	}

	private void UpdateGoldenPortalsUniforms() {
		PortalBehaviour.PortalSpellEffectsParams info = spellEffectsParams;
		info.gpMat.SetFloat(PortalBehaviour.PortalSpellEffectsParams.effectSpeedProp, gpSpeedScale);
		info.gpMat.SetVector(PortalBehaviour.PortalSpellEffectsParams.uvBoundsProp, goldenPortalUVs);
	}

	/// <summary>
	/// Only the smart-portal and golden-portal collections are handled. A later end time for an
	/// already active effect updates only the end time, so the animation does not restart.
	/// </summary>
	private void OnSpellEffectEndTimeChanged(ISpellEffectCollection spell, Sprite icon, float endTime, bool allFinished) {
		if(spell == GameManager.SpellManager.SpellSmartPortalsEffectCollection) {
			PortalBehaviour.PortalSpellEffectsParams info = spellEffectsParams;
			if(allFinished) {
				isSmartPortalsEffectActive = false;
				// Passing null is how the smart-portal material is removed from every portal.
				SetPortalsMaterial(null);
				return;
			} else {
				spEndTime = endTime;
				if(!isSmartPortalsEffectActive) {
					isSmartPortalsEffectActive = true;
					SetPortalsMaterial(info.spMat);
					spSliderPos = 0f;
					spColorShift = 0;
					spSpeedScale = 0f;

					UpdateSmartPortalsColors();
					UpdateSmartPortalsUniforms();
				}
			}
		} else if(spell == GameManager.SpellManager.SpellGoldenPortalsEffectCollection) {
			if(allFinished) {
				isGoldenPortalsEffectActive = false;
				SetPortalsGoldenLayerActive(false);
				return;
			} else {
				gpEndTime = endTime;
				if(!isGoldenPortalsEffectActive) {
					isGoldenPortalsEffectActive = true;
					SetPortalsGoldenLayerActive(true);
					gpSpeedScale = 0f;

					UpdateGoldenPortalsUniforms();
				}
			}
		}
	}

	private void SetPortalsMaterial(Material mat) {
		for(int i=0;i<PORTALS_COUNT;++i) {
			portals[i].SetMaterial(mat);
		}
	}

	private void SetPortalsGoldenLayerActive(bool active) {
		for(int i=0;i<PORTALS_COUNT;++i) {
			portals[i].SetGoldenLayerActive(active);
		}
	}

	public float GetPortalsEffectsEndTimeSafeOffset() {
		return spellEffectsParams.speedDecreaseSafeOffset;
	}
	#endregion
	
	private void SetPortalsPositions() {
		// Calculate portal angle in radians:
		float angle = (Mathf.PI * 2) / PORTALS_COUNT;
		float currentAngle = 0f;
		// Every portal is placed using portal 0's current width, from the Utility.DistanceToChord
		// result for the radius plus the correction distance.
		float radiusCorrected = Utility.DistanceToChord(radius, portals[0].GetCurrentWidth()) + portalCorrectionDistance;
		// Portals go at 0, 120 and 240 degrees counterclockwise from the local x axis.
		for(int i=0;i<PORTALS_COUNT;++i) {
			// Now place the portals:
			portals[i].transform.localPosition = new Vector3(
				Mathf.Cos(currentAngle) * radiusCorrected,
				Mathf.Sin(currentAngle) * radiusCorrected
			);

			currentAngle += angle;
		}
	}

	/// <summary>
	/// Sets circle parts' positions according to current portals width.
	/// </summary>
	private void SetCirclePartsPositions() {
		float curAngle = GetPortalAngleLength();
		// Half of the change in portal angle since Awake, converted to degrees, is applied in
		// opposite directions to the two parts, and is zero at the Awake width.
		float rotAngle = (defaultPortalAngle - curAngle) * 0.5f * Mathf.Rad2Deg;

		circleParts[0].localRotation = Quaternion.Euler(0f, 0f, rotAngle);
		circleParts[1].localRotation = Quaternion.Euler(0f, 0f, -rotAngle);
	}

	private float GetPortalAngleLength() {
		return Utility.AngleFromChord(radius, portals[0].GetCurrentWidth());
	}

	/// <summary>
	/// Sets the inertia effect parameters.
	/// </summary>
	/// <param name="rotationInertia">Rotation inertia.</param>
	public void SetInertiaEffectParams(float rotationInertia) {
		// Each call also resets the inertial speed, so a new setting never inherits an old spin.
		RotationInertia = rotationInertia;
		InertialRotationSpeed = 0f;
	}

	/// <summary>
	/// Called by the input module, which caps the value at MaxInertialRotationSpeed first.
	/// </summary>
	public void SetInertialRotationSpeed(float value) {
		InertialRotationSpeed = value;
	}

	/// <summary>
	/// Gets the angle for on-screen appearance of portal with specific type.
	/// Starting from the topmost portal that is number 2.
	/// </summary>
	/// <returns>The portal angle.</returns>
	/// <param name="type">Type.</param>
	public float GetPortalAngle(EnemyType type) {
		// Example: type 1 with no ring rotation gives 1/3 of 2π, about 2.09 radians; the result is
		// wrapped into the range from 0 to 2π.
		return Mathf.Repeat((int)type / 3f * Mathf.PI * 2 + transform.localEulerAngles.z * Mathf.Deg2Rad, Mathf.PI * 2);
	}

	/// <summary>
	/// Returns portal particle effect color.
	/// </summary>
	/// <returns>The portal particle color.</returns>
	/// <param name="type">Type.</param>
	public Color GetPortalColor(EnemyType type) {
		// Relies on the EnemyType sort from Awake to match index and type.
		return portals[(int)type].Color;
	}

	/// <summary>
	/// Gets the portal position.
	/// </summary>
	/// <returns>The portal position.</returns>
	/// <param name="type">Type.</param>
	public Vector3 GetPortalPosition(EnemyType type) {
		return portals[(int)type].transform.position;
	}
	
	/// <summary>
	/// Sets the angle of the circle using angle of the desired portal group in radians.
	/// </summary>
	/// <param name="angle">Angle in radians.</param>
	public void SetAngleByPortalAngle(float angle, EnemyType type) {
		// Inverse of GetPortalAngle. Example: π/2 for type 1 gives π/2 - 2π/3 = -π/6, which wraps
		// to 11π/6, so the ring is set to 330 degrees.
		angle = Mathf.Repeat(angle - (int)type / (float)PortalManager.PORTALS_COUNT * Mathf.PI * 2, Mathf.PI * 2);
		transform.localEulerAngles = new Vector3(0f, 0f, angle * Mathf.Rad2Deg);
	}
	
	/// <summary>
	/// Sets the desired width scale for all portals.
	/// </summary>
	/// <param name="widthScale">Scale of width of portals. 1.0f is default value from the unity editor.</param>
	public void SetPortalsWidthScale(float widthScale) {
		// Any running width tween is stopped first, so the new tween starts from lastPortalsScale,
		// the value already reached, instead of jumping.
		Utility.CheckStopTween(ref tweenIdPortalsScale, stopCompleted: false);

		portalsScaleRange.Set(lastPortalsScale, widthScale);

		// GoKitLite calls OnPortalsScaleUpdate over scaleChangeDuration with an eased progress t.
		// The id is kept so a later call can stop this tween.
		tweenIdPortalsScale = Prime31.GoKitLite.GoKitLite.instance.customAction(transform, scaleChangeDuration, dOnPortalsScaleUpdate)
									 .setCompletionHandler(dOnPortalsScaleCompletion)
									 .setEaseFunction(Prime31.GoKitLite.GoKitHelpers.EaseFunctionForType(scaleChangeEasing))
									 .getId();
	}

	private void OnPortalsScaleUpdate(Transform transf, float t) {
		// Stored so that an interrupted tween hands its current value to the next one as the
		// starting point.
		lastPortalsScale = Utility.LerpUnclamped(portalsScaleRange, t);

		for(int i=0;i<PORTALS_COUNT;++i) {
			portals[i].SetWidthScale(lastPortalsScale);
		}

		// Positions and circle parts depend on the new width, so they must be recomputed after the
		// SetWidthScale calls above.
		SetPortalsPositions();
		SetCirclePartsPositions();
	}

	private void OnPortalsScaleCompletion(Transform transf) {
		// Marks that no tween is running, so CheckStopTween has nothing left to stop.
		tweenIdPortalsScale = -1;
	}
}
