/*
 * Drives a portal sprite and its timed collapse effect. Collapse starts a GoKitLite tween that
 * jitters the portal around its start position. Once the eased progress passes
 * ExplosionActivationTime, it emits particles, turns on map shaking and hooks a post-process
 * callback that draws a growing circle and ring with per-portal copies of the collapse materials.
 * When the tween completes, the portal reports itself to GameManager as an incorrect portal; a
 * switch to the Saveme state cancels the collapse and resets it. Init must run before the other
 * methods, and the first portal to call it fills the shared shader IDs and meshes.
 */
using UnityEngine;
using System;
using Prime31.GoKitLite;
using Random = UnityEngine.Random;


[RequireComponent(typeof(SpriteRenderer), typeof(BoxCollider2D))]
[DisallowMultipleComponent]
public class PortalBehaviour : MonoBehaviour
{
	/// <summary>
	/// Settings shared by every portal, passed in through Init. Duration is the tween length in
	/// seconds, and the explosion threshold is compared with the eased tween value.
	/// </summary>
	[Serializable]
	public class PortalDestructionEffectParams
	{
		[Header("Particle settings")]
		[NonNull] public ParticleSystem ParticleSystemPrefab;

		[Header("Collapse effect")]
		[NonNull] public Material CollapseEffectMaterial;
		[NonNull] public Material CollapseEffectCircleMaterial;

		[Header("Sounds")]
		public SoundClip CollapseStartSFX;
		public SoundClip CollapseExplosionSFX;

		public GoEaseType Easing = GoEaseType.QuartIn;
		[Tooltip("Total duration of collapse (start shaking + shader effect and particles)")]
		public float Duration = 3f;
		/// <summary>
		/// The x value is the jitter radius at the start of the collapse and the y value is the
		/// radius at its end.
		/// </summary>
		public Vector2 MaxOffsetRange = new Vector2(0.04f, 0.2f);
		
		[Tooltip("Fraction of Duration from which explosion effect starts (particles + shader effect)")]
		[Range(0f, 1f)] public float ExplosionActivationTime = 0.7f;	

		[Tooltip("This color is used when post process is rendered in non HD mode")]
		public Vector4 CircleBackgroundColor = new Vector4(1f, 0f);
	}

	[Serializable]
	public class PortalSpellEffectsParams
	{
		public const int SP_COLORS_COUNT = 3;

		[Header("Smart Portals settings")]
		[NonNull] public Material spMat;

		[Header("Golden Portals settings")]
		[NonNull] public Material gpMat;

		public float spColorSpeed = 0.2f;
		public float speedIncreaseDuration = 0.7f;
		public float speedDecreaseDuration = 1.2f;
		[Tooltip("Effect will visually stop before really ending, so that player has some time to take it into account")]
		public float speedDecreaseSafeOffset = 0.5f;
		public Color[] spColors = { new Color(1f, 0.25f, 0.25f), new Color(0.5f, 1f, 0f), new Color(0f, 0.5f, 1f) };

		/// <summary>
		/// Static IDs shared by all portals, filled by the first call to Init.
		/// </summary>
		public static int spFirstColorProp = -1;
		public static int spSecondColorProp = -1;
		public static int spThirdColorProp = -1;
		public static int spSliderPosProp = -1;
		public static int effectSpeedProp = -1;
		public static int uvBoundsProp = -1;
		
		public void Init()
		{
			// A wrong colour count is only logged; Init does not stop.
			if(spColors.Length != SP_COLORS_COUNT)
				Logger.LogErrorFormat(null, "PortalSpellEffectsParams: incorrect color count for Smart Portals effect. Expected {0}, got {1}", SP_COLORS_COUNT, spColors.Length);

			if(spFirstColorProp == -1)
			{
				spFirstColorProp = Shader.PropertyToID("_FirstColor");
				spSecondColorProp = Shader.PropertyToID("_SecondColor");
				spThirdColorProp = Shader.PropertyToID("_ThirdColor");
				spSliderPosProp = Shader.PropertyToID("_SliderPos");
				effectSpeedProp = Shader.PropertyToID("_EffectSpeed");
				uvBoundsProp = Shader.PropertyToID("_UVBounds");
			}
		}
	}

	[SerializeField] EnemyType enemyType = global::EnemyType.Human;

	[NonNull] [SerializeField] SpriteRenderer goldenLayer;

	int collapseTweenId = -1;
	ParticleSystem destructionParticleSystem;

	SpriteRenderer	sr;
	Material		defaultMat, collapseMat, collapseCenterMat;

	PortalDestructionEffectParams destructionEffectParams;
	PortalSpellEffectsParams	  spellEffectsParams;

	static Mesh donutMesh, circleMesh;

	Vector3 initialScale;
	float	spriteWidth;
	
	bool	inited;

	Vector3 originalPosition;
	bool	particlesEmitted;
	bool	collapsing;


	static int	propRadius = -1;
	static int	propCenterOffset = -1;
	static int	propBackgroundColor = -1;
	static int	propWorldToNDCinvScale = -1;
	public EnemyType	EnemyType	{ get { return enemyType; } }
	public Color		Color		{ get { return sr.color; } }


	public void Init(PortalDestructionEffectParams destructionEffectParams, PortalSpellEffectsParams spellEffectsParams)
	{
		if(inited) return;
		inited = true;

		this.destructionEffectParams = destructionEffectParams;
		this.spellEffectsParams = spellEffectsParams;
		
		destructionParticleSystem = Instantiate(destructionEffectParams.ParticleSystemPrefab);
		
		sr = GetComponent<SpriteRenderer>();
		// The sprite's starting material is kept so that SetMaterial(null) can restore it.
		defaultMat = sr.sharedMaterial;
		if(spellEffectsParams.gpMat != null)
			goldenLayer.sharedMaterial = spellEffectsParams.gpMat;
		goldenLayer.gameObject.SetActive(false);

		// Per-portal copies, so that setting the radius on one portal leaves the shared assets
		// alone. OnDestroy destroys them.
		collapseMat = new Material(destructionEffectParams.CollapseEffectMaterial);
		collapseCenterMat = new Material(destructionEffectParams.CollapseEffectCircleMaterial);
		collapseMat.EnableKeyword("GREYSCALE_ON");

		if(propRadius == -1)
		{
			propRadius = Shader.PropertyToID("_Radius");
			propCenterOffset = Shader.PropertyToID("_CenterOffset");
			propBackgroundColor = Shader.PropertyToID("_BackgroundColor");
			propWorldToNDCinvScale = Shader.PropertyToID("_WorldToNDCinvScale");

			// Both meshes are static, built by the first portal that initializes and then shared.
			donutMesh = Utility.GenerateDonutMesh(64, 0.9f, 1.1f, false);
			circleMesh = Utility.GenerateCircleMinPolygonsFromFirst(32, 1, false);
		}

		initialScale = transform.localScale;
		var size = sr.sprite.bounds.size;
		// The larger side of the sprite bounds is used. For example, a 1×2 sprite at x scale 1.5
		// gives a current width of 3.
		spriteWidth = Mathf.Max(size.x, size.y);

		EventRelay.OnGamestateChanged += OnGameStateChanged;
	}
	
	void Start()
	{
		// Saved in Start because the jitter and the Saveme reset both put the portal back relative
		// to this position.
		originalPosition = transform.localPosition;
	}
	
	void OnDestroy()
	{
		DestroyImmediate(collapseMat);
		DestroyImmediate(collapseCenterMat);
	}

	public void SetWidthScale(float scale)
	{
		// Scales from initialScale, not from the current scale, so calling it twice with 2 still
		// gives double width.
		Vector3 newScale = initialScale;
		newScale.x *= scale;
		transform.localScale = newScale;
	}

	public void SetMaterial(Material mat)
	{
		sr.sharedMaterial = mat == null ? defaultMat : mat;
	}

	public void SetGoldenLayerActive(bool active)
	{
		goldenLayer.gameObject.SetActive(active);
	}

	public Vector4 GetPortalUVs()
	{
		return Utility.GetSpriteOffsetAndSize(sr.sprite);
	}

	public Vector4 GetGoldenPortalsUVs()
	{
		return Utility.GetSpriteOffsetAndSize(goldenLayer.sprite);
	}

	public float GetCurrentWidth()
	{
		if(!inited) Logger.LogErrorFormat(this, "Portal: {0} not inited while trying to GetCurrentWidth()", name);

		return spriteWidth * transform.localScale.x;
	}

	#region Collapse functionallity
	public void Collapse()
	{
		// Ignored while a collapse is already running or while the tutorial runs.
		if(collapsing || GameManager.TutorialManager.IsRunning) return;
		collapsing = true;

		// The portal is reported with false when the collapse starts and with true when it
		// completes.
		GameManager.OnEnemyEnterIncorrectPortal(this, false);

		collapseTweenId = GoKitLite.instance.customAction(transform, destructionEffectParams.Duration, OnCollapseUpdate)
							.setCompletionHandler(OnCollapseComplete)
							.setEaseFunction(GoKitHelpers.EaseFunctionForType(destructionEffectParams.Easing)).getId();

		destructionEffectParams.CollapseStartSFX.Play();
	}

	void OnCollapseUpdate(Transform transf, float t)
	{
		var p = destructionEffectParams;

		Vector3 pos = originalPosition;
		// The jitter radius is taken from MaxOffsetRange at the current eased t, so the shaking
		// grows as the collapse goes on.
		var randVal = Random.insideUnitCircle * p.MaxOffsetRange.LerpUnclamped(t);
		pos.x += randVal.x;
		pos.y += randVal.y;
		transf.localPosition = pos;

		if(t > p.ExplosionActivationTime)
		{
			// This latch makes the one-time explosion setup run once per collapse.
			if(!particlesEmitted)
			{
				particlesEmitted = true;

				var pS = destructionParticleSystem;
				// The particle system was instantiated without a parent, so its local position is
				// its world position.
				pS.transform.localPosition = transf.position;
				pS.gameObject.SetActive(true);

				// HD rendering uses a white background; otherwise the configured colour is used.
				collapseMat.SetVector(propBackgroundColor, PostProcessCustomCallback.HD ? Vector4.one : p.CircleBackgroundColor);

				PostProcessCustomCallback.AddListener(OnPostProcessCallback);

				GameManager.MapManager.SetShakingEnabled(true);

				p.CollapseExplosionSFX.Play();
			}

			// Remaps the rest of the tween to 0..1. For example, with a threshold of 0.7 and t =
			// 0.85 this gives 0.5, so the radius is 0.4 times the map diagonal.
			t = Mathf.InverseLerp(p.ExplosionActivationTime, 1, t);

			float circleRadius = GameManager.MapManager.Diagonal * 0.8f * t;
			collapseMat.SetFloat(propRadius, circleRadius);
			collapseCenterMat.SetFloat(propRadius, circleRadius);

		}
	}

	void OnCollapseComplete(Transform transf)
	{
		collapseTweenId = -1;
		GameManager.MapManager.SetShakingEnabled(false);

		ReportIncorrectPortal();
	}

	/// <summary>
	/// Runs during post-processing and draws both meshes into destination, each sampling the source
	/// image: first the centre circle, then the greyscale ring over it.
	/// </summary>
	void OnPostProcessCallback(RenderTexture source, RenderTexture destination)
	{
		var mm = GameManager.MapManager;

		var scale = mm.GetNDCInverseScale();
		collapseMat.SetVector(propWorldToNDCinvScale, scale);
		collapseCenterMat.SetVector(propWorldToNDCinvScale, scale);

		Graphics.SetRenderTarget(destination);

		// Rotating by minus the map rotation places the portal centre in the map's unrotated
		// frame.
		Vector4 pos = ((Vector2)transform.position).Rotate(-mm.Rotation * Mathf.Deg2Rad);

		collapseCenterMat.mainTexture = source;
		collapseCenterMat.SetVector(propCenterOffset, pos);
		collapseCenterMat.SetPass(0);
		Graphics.DrawMeshNow(circleMesh, Matrix4x4.identity);

		collapseMat.mainTexture = source;
		collapseMat.SetVector(propCenterOffset, pos);
		collapseMat.SetPass(0);
		Graphics.DrawMeshNow(donutMesh, Matrix4x4.identity);
	}

	void ReportIncorrectPortal()
	{
		// The listener is removed before the completion report, so the circle stops drawing once
		// the collapse is over.
		PostProcessCustomCallback.RemoveListener(OnPostProcessCallback);
		GameManager.OnEnemyEnterIncorrectPortal(this, true);
	}

	void OnGameStateChanged(GameState newGameState)
	{
		// Saveme undoes every part of a collapse that may have started and clears both flags, so
		// Collapse can run again afterwards.
		if(newGameState == GameState.Saveme)
		{
			Utility.CheckStopTween(ref collapseTweenId);

			CancelInvoke();
			GameManager.MapManager.SetShakingEnabled(false);
			destructionParticleSystem.gameObject.SetActive(false);
			PostProcessCustomCallback.RemoveListener(OnPostProcessCallback);

			collapseMat.SetFloat(propRadius, 0);
			collapseCenterMat.SetFloat(propRadius, 0);

			collapsing = false;
			particlesEmitted = false;

			transform.localPosition = originalPosition;
		}
	}
	#endregion
}
