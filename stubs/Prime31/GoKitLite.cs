// Stand-in for Prime31's GoKitLite tween engine: a MonoBehaviour singleton that runs its tweens in its own Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31.GoKitLite
{
	public class GoKitLite : MonoBehaviour
	{
		public enum LoopType
		{
			RestartFromBeginning,
			PingPong
		}

		/// <summary>
		/// One running tween. onUpdate gets the eased progress (0 at the start, 1 at the end, beyond
		/// either for overshooting eases). The setters return the same tween.
		/// </summary>
		public class Tween
		{
			internal int id;
			internal Transform transform;
			internal float duration;
			internal Action<Transform, float> onUpdate;
			internal Func<float, float, float> ease = GoKitHelpers.EaseFunctionForType(GoEaseType.Linear);
			internal Action<Transform> onComplete;
			internal Action<Transform> onDelayComplete;
			internal Action<Transform> onLoopComplete;
			internal bool timeScaleIndependent;
			internal LoopType loopType;
			internal int loops;
			internal float delayBetweenLoop;
			internal bool dead;

			// time still to wait before the next pass (the start delay, then the pause between loops)
			float wait;
			bool delayDone;
			float elapsed;
			bool reversed;

			public Tween setDelay(float delay)
			{
				wait = delay;
				return this;
			}

			public Tween setDelayCompletionHandler(Action<Transform> onDelayComplete)
			{
				this.onDelayComplete = onDelayComplete;
				return this;
			}

			public Tween setCompletionHandler(Action<Transform> onComplete)
			{
				this.onComplete = onComplete;
				return this;
			}

			public Tween setLoopCompletionHandler(Action<Transform> onLoopComplete)
			{
				this.onLoopComplete = onLoopComplete;
				return this;
			}

			public Tween setEaseFunction(Func<float, float, float> easeFunction)
			{
				ease = easeFunction;
				return this;
			}

			public Tween setTimeScaleIndependent(bool timeScaleIndependent)
			{
				this.timeScaleIndependent = timeScaleIndependent;
				return this;
			}

			/// <summary>loops is the number of passes after the first one; int.MaxValue runs until stopped.</summary>
			public Tween setLoopType(LoopType loopType, int loops, float delayBetweenLoop)
			{
				this.loopType = loopType;
				this.loops = loops;
				this.delayBetweenLoop = delayBetweenLoop;
				return this;
			}

			public int getId()
			{
				return id;
			}

			/// <summary>Advances by dt seconds; true when the last pass has ended (the caller then completes it).</summary>
			internal bool tick(float dt)
			{
				if (wait > 0f || !delayDone)
				{
					if (dt < wait)
					{
						wait -= dt;
						return false;
					}
					dt -= wait;
					wait = 0f;
					if (!delayDone)
					{
						delayDone = true;
						if (onDelayComplete != null)
							onDelayComplete(transform);
						if (dead)
							return false;
					}
				}

				elapsed += dt;
				if (elapsed < duration)
				{
					applyProgress();
					return false;
				}

				elapsed = duration;
				applyProgress();
				if (dead)
					return false;
				if (loops <= 0)
					return true;

				// next pass: the loop-completion handler runs between passes
				loops--;
				if (onLoopComplete != null)
					onLoopComplete(transform);
				if (loopType == LoopType.PingPong)
					reversed = !reversed;
				elapsed = 0f;
				wait = delayBetweenLoop;
				return false;
			}

			/// <summary>Runs the update for the end of the current pass (used when a stop brings the tween to completion).</summary>
			internal void complete()
			{
				elapsed = duration;
				applyProgress();
			}

			void applyProgress()
			{
				// PingPong's backward pass plays the same eased curve backwards in time
				float t = reversed ? duration - elapsed : elapsed;
				if (onUpdate != null)
					onUpdate(transform, ease(t, duration));
			}
		}

		static GoKitLite _instance;

		public static GoKitLite instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GameObject("GoKitLite").AddComponent<GoKitLite>();
					DontDestroyOnLoad(_instance.gameObject);
				}
				return _instance;
			}
		}

		readonly List<Tween> _tweens = new List<Tween>();
		static int _lastId;

		void Update()
		{
			float dt = Time.deltaTime;
			float unscaledDt = Time.unscaledDeltaTime;
			// tweens started by callbacks during this pass wait for the next frame
			int count = _tweens.Count;
			for (int i = 0; i < count; i++)
			{
				Tween tween = _tweens[i];
				if (tween.dead)
					continue;
				if (tween.tick(tween.timeScaleIndependent ? unscaledDt : dt))
				{
					tween.dead = true;
					if (tween.onComplete != null)
						tween.onComplete(tween.transform);
				}
			}

			_tweens.RemoveAll(t => t.dead);
		}

		Tween addTween(Transform trans, float duration, Action<Transform, float> onUpdate)
		{
			Tween tween = new Tween();
			tween.id = ++_lastId;
			tween.transform = trans;
			tween.duration = duration;
			tween.onUpdate = onUpdate;
			_tweens.Add(tween);
			return tween;
		}

		public Tween customAction(Transform trans, float duration, Action<Transform, float> action)
		{
			return addTween(trans, duration, action);
		}

		/// <summary>Scales from the transform's localScale at this call to targetScale.</summary>
		public Tween scaleTo(Transform trans, float duration, Vector3 targetScale)
		{
			Vector3 from = trans.localScale;
			return addTween(trans, duration, (t, p) =>
			{
				t.localScale = new Vector3(from.x + (targetScale.x - from.x) * p, from.y + (targetScale.y - from.y) * p, from.z + (targetScale.z - from.z) * p);
			});
		}

		/// <summary>
		/// False for an unknown or finished id. With bringToCompletion the final update and the
		/// completion handler run before it returns.
		/// </summary>
		public bool stopTween(int id, bool bringToCompletion = false)
		{
			for (int i = 0; i < _tweens.Count; i++)
			{
				Tween tween = _tweens[i];
				if (tween.id != id || tween.dead)
					continue;

				tween.dead = true;
				if (bringToCompletion)
				{
					tween.complete();
					if (tween.onComplete != null)
						tween.onComplete(tween.transform);
				}
				return true;
			}
			return false;
		}

		/// <summary>The game only stops all tweens without completing them (bringToCompletion false).</summary>
		public void stopAllTweens(bool bringToCompletion)
		{
			foreach (Tween tween in _tweens)
				tween.dead = true;
		}
	}
}
