// Stand-in for UnityEngine.Events (UnityAction, UnityEventBase, UnityEvent, UnityEvent<T0>).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>A listener stored with the event's serialized data (scene or prefab wiring); Instantiate copies it and re-points its target.</summary>
	[Serializable]
	internal class PersistentCall
	{
		[SerializeField] internal Object target;
		[SerializeField] internal string methodName;

		internal void Invoke(object[] args)
		{
			if (target == null)
				return;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != methodName)
						continue;
					int n = m.GetParameters().Length;
					// The method is matched only by name and parameter count, taking the first
					// match from the most derived type up. Unity binds a persistent call to a
					// method by its parameter types, so an overload with the same count may
					// resolve differently here.
					if (n != 0 && n != args.Length)
						continue;
					try { m.Invoke(target, n == 0 ? null : args); }
					catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
					return;
				}
			}
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] internal PersistentCall[] m_PersistentCalls = new PersistentCall[0];
		[NonSerialized] private List<Delegate> m_Calls;

		private List<Delegate> Calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

		internal void AddCall(Delegate call) { Calls.Add(call); }

		internal void AddPersistent(Object target, string methodName)
		{
			var list = new List<PersistentCall>(m_PersistentCalls ?? new PersistentCall[0]);
			list.Add(new PersistentCall { target = target, methodName = methodName });
			m_PersistentCalls = list.ToArray();
		}

		/// <summary>Persistent calls first, then runtime listeners, each from a copy of the list, as Unity does.</summary>
		internal Delegate[] InvokePersistent(object[] args)
		{
			if (m_PersistentCalls != null)
				foreach (PersistentCall pc in (PersistentCall[])m_PersistentCalls.Clone())
					if (pc != null) pc.Invoke(args);
			return Calls.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction call) { AddCall(call); }
		public void Invoke() { foreach (Delegate d in InvokePersistent(new object[0])) ((UnityAction)d)(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in InvokePersistent(new object[] { arg0 })) ((UnityAction<T0>)d)(arg0); }
	}
}
