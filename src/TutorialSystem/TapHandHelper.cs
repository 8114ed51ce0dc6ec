/*
 * Animates a tapping hand in place: each step blends its rotation and scale between two serialized
 * extremes and sets its alpha, fading in during the first pass and fading out once a fade-out
 * begins.
 */
using Steer2D;
using UnityEngine;
using Prime31.GoKitLite;

namespace TutorialSystem
{
	public class TapHandHelper : HandHelper
	{
		[SerializeField, Header("Rotation angles")]
		private Vector3 minAngles = new Vector3(-20, 0), maxAngles = new Vector3(20, 0);
		[SerializeField, Header("Scales range")]
		private Vector3 minScale = Vector3.one, maxScale = Vector3.one;

		private bool firstIteration;


		public TapHandHelper Reset(Vector2 position, GoKitLite.LoopType loopType)
		{
			transform.localPosition = new Vector3(position.x, position.y, zPosition);
			// The animation distance is the gap between the two angle vectors, 40 with the default
			// −20 and 20 degrees.
			StartAnimation(loopType, Vector3.Distance(minAngles, maxAngles));
			firstIteration = true;
			
			return this;
		}

		protected override void OnAnimationUpdate(Transform transf, float t)
		{
			transf.localEulerAngles = Vector3.LerpUnclamped(minAngles, maxAngles, t);
			transf.localScale = Vector3.LerpUnclamped(minScale, maxScale, t);

			float alpha = 1;
			if (fadingOut)
			{
				if (fadeOutDelay.Finished)
				{
					SetSpriteAlpha(0);
					Stop();
					return;
				}

				// Alpha is 1 minus the fade-out delay's progress, and the helper stops itself once
				// that delay finishes.
				alpha = Mathf.Clamp01(1 - fadeOutDelay.T);
			}
			else if (firstIteration && t < lowerAlphaLerpFraction)
			{
				alpha = Mathf.Clamp01(t / lowerAlphaLerpFraction);
			}

			// Past 90% of the first pass the fade-in is switched off, so later passes show full
			// alpha.
			if (t > 0.9f)
				firstIteration = false;

			SetSpriteAlpha(alpha);
		}

		protected override void OnAnimationLoopComplete(Transform transf)
		{
		}
	}
}
