// Stand-in for UnityEngine.WaitForSeconds and Coroutine: the coroutine scheduler's pieces.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Waits in scaled time; holds only its length, so one instance can be yielded again and again.</summary>
	public sealed class WaitForSeconds
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal bool m_Done;
		internal int m_ResumeFrame;
		internal float m_WaitUntil;
		internal Coroutine m_WaitingFor;
		readonly List<Coroutine> m_Waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}

		internal bool Ready
		{
			get { return !m_Done && m_WaitingFor == null && Time.frameCount >= m_ResumeFrame && Time.time >= m_WaitUntil; }
		}

		internal void Resume()
		{
			if (m_Done) return;
			bool more;
			try { more = m_Routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e, m_Owner); more = false; }
			if (m_Done) return; // stopped from inside
			if (!more) { Finish(); return; }
			var y = m_Routine.Current;
			m_ResumeFrame = Time.frameCount + 1;
			m_WaitUntil = 0f;
			var wait = y as WaitForSeconds;
			if (wait != null) m_WaitUntil = Time.time + wait.m_Seconds;
			var sub = y as Coroutine;
			if (sub != null && !sub.m_Done)
			{
				m_WaitingFor = sub;
				sub.m_Waiters.Add(this);
			}
		}

		void Finish()
		{
			Stop();
			foreach (var w in m_Waiters)
			{
				w.m_WaitingFor = null;
				if (!w.m_Done) w.Resume();
			}
			m_Waiters.Clear();
		}

		/// <summary>Ends the routine; a routine waiting on it stays suspended, as in Unity.</summary>
		internal void Stop()
		{
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
		}
	}
}
