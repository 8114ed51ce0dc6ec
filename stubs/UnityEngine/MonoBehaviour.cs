// Stand-in for UnityEngine.MonoBehaviour: the script base class, with coroutines and the Invoke family.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;       // Awake ran
		internal bool m_EnabledSent;  // OnEnable sent and OnDisable not yet
		internal bool m_Started;
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
		internal readonly List<PendingInvoke> m_Invokes = new List<PendingInvoke>();

		internal sealed class PendingInvoke
		{
			public string method;
			public float due;
			public float rate; // < 0: once
		}

		/// <summary>Runs the routine at once up to its first yield; null when the object is inactive, as Unity.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (m_Destroyed || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			m_Coroutines.Add(c);
			Engine.s_Coroutines.Add(c);
			c.Resume();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (var c in m_Coroutines.ToArray()) c.Stop();
		}

		/// <summary>Calls the named method (private ones too) after time seconds of scaled time.</summary>
		public void Invoke(string methodName, float time)
		{
			m_Invokes.Add(new PendingInvoke { method = methodName, due = Time.time + time, rate = -1 });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			m_Invokes.Add(new PendingInvoke { method = methodName, due = Time.time + time, rate = Math.Max(repeatRate, 0f) });
		}

		public void CancelInvoke() { m_Invokes.Clear(); }
	}
}
