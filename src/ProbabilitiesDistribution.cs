/*
 * Holds serialized per-outcome weights in percent and, on first use, turns a normalized copy of
 * them into a cumulative distribution for weighted random picks through Utility.DiceRoll.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;


[Serializable]
public class ProbabilitiesDistribution
{
	[SerializeField, HideInInspector] float[] probs;

	float[] distribution;


	public ProbabilitiesDistribution(int count)
	{
		probs = new float[count];

		// The constructor splits 100 evenly; for example, a count of 4 gives 25 each.
		float v = 100f / count;

		for(int i = 0; i < count; ++i)
		{
			probs[i] = v;
		}
	}


	public void Init()
	{
		// The distribution is built only once, so later changes to probs are not picked up. The
		// weights are cloned so normalizing them leaves the serialized values untouched.
		if(distribution == null)
		{
			float sum;
			if(!Utility.ValidateProbabilities(probs, true, 0.01f, out sum))
				Logger.LogErrorFormat(null, "Probability validation failed. Validating count: {0}. Got probability: {1}", probs.Length, sum);
			distribution = Utility.ConvertProbabilitiesToDistribution(Utility.NormalizeProbabilities((float[])probs.Clone()));
		}
	}

	public int DiceRoll()
	{
		Init();
		return Utility.DiceRoll(distribution, probs);
	}

}
