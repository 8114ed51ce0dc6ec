/*
 * Moves the hand in a straight line from start to end on each loop and uses the base class alpha
 * curve. Reset places the hand at the start at zero alpha and starts the loop with the segment
 * length. Points given to SetNewData are held and swapped in only at a loop boundary, so the hand
 * never jumps mid-stroke. A loop that ends while fading out stops the animation.
 */
using UnityEngine;
using Prime31.GoKitLite;

namespace TutorialSystem
{
    public class LinearHandHelper : HandHelper
    {
        Vector2 startPosition;
        Vector2 endPosition;

        Vector2 newStartPosition;
        Vector2 newEndPosition;
        bool isDataDirty;

        public LinearHandHelper Reset(Vector2 startPosition, Vector2 endPosition, GoKitLite.LoopType loopType)
        {
            this.startPosition = startPosition;
            this.endPosition = endPosition;
            this.isDataDirty = false;
            // The existing z is kept, so only x and y come from the 2D start point.
            transform.localPosition = new Vector3(startPosition.x, startPosition.y, transform.localPosition.z);
            SetStandardAlpha(0);
            StartAnimation(loopType, Vector2.Distance(startPosition, endPosition));

            return this;
        }

        public void SetNewData(Vector2 startPosition, Vector2 endPosition)
        {
            this.newStartPosition = startPosition;
            this.newEndPosition = endPosition;
            // The dirty flag makes OnAnimationLoopComplete apply these points at the next loop
            // end.
            this.isDataDirty = true;
        }

        protected override void OnAnimationUpdate(Transform transf, float t)
        {
            // The unclamped lerp lets easing curves that overshoot 0..1 move the hand past the
            // endpoints.
            Vector3 position = Vector2.LerpUnclamped(startPosition, endPosition, t);
            position.z = transf.localPosition.z;
            transf.localPosition = position;
            SetStandardAlpha(t);
        }

        protected override void OnAnimationLoopComplete(Transform transf)
        {
            if (fadingOut)
            {
                // Once a fade-out has begun, the loop stops here instead of starting another pass.
                Stop();
                return;
            }

            if (isDataDirty)
            {
                startPosition = newStartPosition;
                endPosition = newEndPosition;
                isDataDirty = false;
            }

        }
    }
}
