/*
 * Moves a hand hint along a circular arc around a center and fades it in as it goes. Reset places
 * it at the start angle and starts the animation. SetNewData stages a new arc, and
 * OnAnimationLoopComplete swaps that arc in only at a loop boundary, so a sweep that is under way
 * never jumps.
 */
using System;
using Steer2D;
using UnityEngine;
using UnityEngine.UI;
using Prime31.GoKitLite;
using Random = UnityEngine.Random;

namespace TutorialSystem
{
	public class RadialHandHelper : HandHelper
	{
		private Vector2 center;
		private float radius;
		private float startAngle, deltaAngle;

		/// <summary>
		/// Staged copies of the arc, applied at the next loop end while isDataDirty is set.
		/// </summary>
		private Vector2 newCenter;
		private float newRadius;
		private float newStartAngle, newDeltaAngle;
		private bool isDataDirty;

	
		public RadialHandHelper Reset(Vector2 center, float radius, Vector2 angleRange, GoKitLite.LoopType loopType)
		{
			this.center = center;
			this.radius = radius;
			startAngle = angleRange.x;
			deltaAngle = Utility.DeltaAngle(angleRange.x, angleRange.y);
			isDataDirty = false;

			// The animation distance is the arc length: angles 0 and 1.5 rad on radius 2 give 3.
			float deltaAngleAbs = Mathf.Abs(angleRange.x - angleRange.y);
			float distance = deltaAngleAbs * radius;

			transform.localPosition = new Vector3(
				center.x + Mathf.Cos(angleRange.x) * radius,
				center.y + Mathf.Sin(angleRange.x) * radius, transform.localPosition.z);
			
			SetStandardAlpha(0);
			StartAnimation(loopType, distance);

			return this;
		}

		public void SetNewData(Vector2 center, float radius, Vector2 angleRange)
		{
			newCenter = center;
			newRadius = radius;
			newStartAngle = angleRange.x;
			newDeltaAngle = Utility.DeltaAngle(angleRange.x, angleRange.y);
			isDataDirty = true;
		}

		protected override void OnAnimationUpdate(Transform transf, float t)
		{
			// Example: start 0, delta π/2 and t 0.5 give angle π/4 on the circle.
			float angle = startAngle + deltaAngle * t;
			transf.localPosition = new Vector3(
				radius * Mathf.Cos(angle) + center.x, radius*Mathf.Sin(angle) + center.y, zPosition);
			SetStandardAlpha(t);
		}

		protected override void OnAnimationLoopComplete(Transform transf)
		{
			if (fadingOut)
			{
				Stop();
				return;
			}

			if (isDataDirty)
			{
				center = newCenter;
				radius = newRadius;
				startAngle = newStartAngle;
				deltaAngle = newDeltaAngle;
				isDataDirty = false;
			}
		}
	}
}
