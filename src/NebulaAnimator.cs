/*
 * Plays random brightness pulses on a sprite's material. While idle, each time the dice-roll delay
 * finishes there is an animationProbability percent chance of starting a pulse. A pulse picks a
 * random curve from the scene's BackgroundResize list, plus random intensity and duration scales.
 * While a pulse plays, Update samples the curve every frame into the shader intensity until the
 * scaled duration has passed.
 */
using UnityEngine;


public class NebulaAnimator : MonoBehaviour
{
	[SerializeField, Tooltip("In percents")] float animationProbability = 1;                             // In percents
    [SerializeField] float animationDiceRollInterval = 0.2f;                              // How often the dice is rolled to animate the background (Probability is in percents)
	[SerializeField] Vector2 intensityScaleRange = new Vector2( 0.8f, 1.2f );
	[SerializeField] Vector2 durationScaleRange = new Vector2( 0.8f, 1.2f );

	SimpleDelay		diceRollDelay;
	Material		mat;
	AnimationCurvesList curves;

	static int intensityPropId = -1;
	static int mainTexUVPropId = -1;

	int		currentCurveIdx = -1;
	float	startTime;
	float	duration;
	float	durationScale;
	float	intensityScale;
	Vector4 mainTexUV;


	public bool IsPlaying { get { return currentCurveIdx != -1; } }

	AnimationCurve curve { get { return curves.curves[currentCurveIdx]; } }

	void Awake()
	{
		// Shader property IDs are statics shared by all instances, so they are looked up once.
		if(intensityPropId == -1)
		{
			intensityPropId = Shader.PropertyToID("_Intencity");
			mainTexUVPropId = Shader.PropertyToID("_MainTexUV");
		}

		diceRollDelay = new SimpleDelay(animationDiceRollInterval, true, false);

		var sr = GetComponent<SpriteRenderer>();
		// Reading material gives this renderer its own material instance, so intensity changes do
		// not reach other sprites.
		mat = sr.material;
		curves = FindObjectOfType<BackgroundResize>().NebulaBlinkAnimationCurves;
		mat.SetFloat(intensityPropId, 0);
		mainTexUV = Utility.GetSpriteOffsetAndSize(sr.sprite);
	}

	void Update()
	{
		if(IsPlaying)
		{
			mat.SetVector(mainTexUVPropId, mainTexUV);

			// The curve is stretched in time. For example, a 2 s curve with durationScale 1.2 runs
			// for 2.4 s, and at t = 2.4 it is sampled at 2.0.
			float t = Time.time - startTime;

			if(t > duration)     // End of the animation
			{
				// When a pulse ends, the last intensity written stays on the material; it is not
				// reset to zero.
				currentCurveIdx = -1;
			}
		    else
			{
				mat.SetFloat(intensityPropId, curve.Evaluate(t / durationScale) * intensityScale);
			}
		}
		else if(diceRollDelay.Finished)
		{
			// animationProbability is in percent, so the default of 1 gives a 0.01 chance on each
			// roll.
			if(Random.value < animationProbability * 0.01f)
			{ 
				StartAnimation();
			}

			// The delay restarts after every roll, whether or not a pulse started.
			diceRollDelay.Start();
		}
	}

	void StartAnimation()
	{
		startTime = Time.time;
		currentCurveIdx = Random.Range(0, curves.curves.Length);
		intensityScale = Utility.RandomFromRange(intensityScaleRange);
		durationScale = Utility.RandomFromRange(durationScaleRange);
		duration = curves.durations[currentCurveIdx] * durationScale;
	}

	public void SetIntensity(float value)
	{
		mat.SetVector(mainTexUVPropId, mainTexUV);
		mat.SetFloat(intensityPropId, value);
	}
    			
}
