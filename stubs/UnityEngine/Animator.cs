// Stand-in for Unity's animation: Animator with a small host-given controller (RuntimeAnimatorController), StateMachineBehaviour, AnimatorStateInfo, and the legacy Animation/AnimationState.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A controller made by EngineHost.AnimatorController: its states, the first being the default one.</summary>
	public class RuntimeAnimatorController : Object
	{
		internal EngineHost.AnimState[] m_States;
	}

	public struct AnimatorStateInfo
	{
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	/// <summary>
	/// Plays the controller's states: a trigger or Play/CrossFade enters a state, which runs its length (scaled by its speed
	/// parameter), then exits (OnStateExit, its end message) and the default state is entered again.
	/// Advanced once a frame by EngineHost while the object is active and the Animator enabled.
	/// </summary>
	public class Animator : Behaviour
	{
		[SerializeField] private RuntimeAnimatorController m_Controller;

		[NonSerialized] private Dictionary<int, float> m_Floats;
		[NonSerialized] private Dictionary<int, bool> m_Bools;
		[NonSerialized] private HashSet<int> m_Triggers;
		[NonSerialized] private StateMachineBehaviour[][] m_Behaviours;
		[NonSerialized] private RuntimeAnimatorController m_Built;
		[NonSerialized] private int m_State = -1;
		[NonSerialized] private float m_Time;
		[NonSerialized] private int? m_PlayHash;
		[NonSerialized] private float m_PlayTime;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set { m_Controller = value; }
		}

		private Dictionary<int, float> Floats { get { return m_Floats ?? (m_Floats = new Dictionary<int, float>()); } }
		private Dictionary<int, bool> Bools { get { return m_Bools ?? (m_Bools = new Dictionary<int, bool>()); } }
		private HashSet<int> Triggers { get { return m_Triggers ?? (m_Triggers = new HashSet<int>()); } }

		/// <summary>CRC-32 of the name, as Unity's hashes are.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetTrigger(int id) { Triggers.Add(id); }
		public void SetBool(int id, bool value) { Bools[id] = value; }
		public void SetFloat(int id, float value) { Floats[id] = value; }

		/// <summary>Enters the state (by short or "Base Layer." name hash) at the next update.</summary>
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			m_PlayHash = stateNameHash;
			m_PlayTime = normalizedTime;
		}

		/// <summary>No blending here: the state is entered from its start as with Play.</summary>
		public void CrossFade(int stateNameHash, float transitionDuration)
		{
			Play(stateNameHash, -1, 0f);
		}

		/// <summary>This Animator's own instance of the first state behaviour of type T.</summary>
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			if (!Build())
				return null;
			foreach (StateMachineBehaviour[] list in m_Behaviours)
				foreach (StateMachineBehaviour b in list)
					if (b is T)
						return (T)b;
			return null;
		}

		/// <summary>Makes this Animator's behaviour instances for its controller (again when the controller changed).</summary>
		private bool Build()
		{
			if (m_Controller == null || m_Controller.m_States == null || m_Controller.m_States.Length == 0)
				return false;
			if (m_Built == m_Controller && m_Behaviours != null)
				return true;
			EngineHost.AnimState[] states = m_Controller.m_States;
			m_Behaviours = new StateMachineBehaviour[states.Length][];
			for (int i = 0; i < states.Length; i++)
			{
				Type[] types = states[i].behaviours ?? new Type[0];
				m_Behaviours[i] = new StateMachineBehaviour[types.Length];
				for (int j = 0; j < types.Length; j++)
					m_Behaviours[i][j] = (StateMachineBehaviour)ScriptableObject.CreateInstance(types[j]);
			}
			m_Built = m_Controller;
			m_State = -1;
			return true;
		}

		private void Enter(int state, float normalizedTime)
		{
			m_State = state;
			m_Time = normalizedTime * m_Controller.m_States[state].length;
			foreach (StateMachineBehaviour b in m_Behaviours[state])
				b.OnStateEnter(this, new AnimatorStateInfo(), 0);
		}

		private void Exit()
		{
			if (m_State < 0)
				return;
			foreach (StateMachineBehaviour b in m_Behaviours[m_State])
				b.OnStateExit(this, new AnimatorStateInfo(), 0);
			m_State = -1;
		}

		private int FindState(int hash)
		{
			EngineHost.AnimState[] states = m_Controller.m_States;
			for (int i = 0; i < states.Length; i++)
				if (StringToHash(states[i].name) == hash || StringToHash("Base Layer." + states[i].name) == hash)
					return i;
			return -1;
		}

		internal void Advance(float deltaTime)
		{
			if (!Build())
				return;
			EngineHost.AnimState[] states = m_Controller.m_States;
			if (m_State < 0)
				Enter(0, 0f);

			int next = -1;
			float nextTime = 0f;
			if (m_PlayHash.HasValue)
			{
				next = FindState(m_PlayHash.Value);
				nextTime = m_PlayTime;
				m_PlayHash = null;
			}
			else
			{
				for (int i = 0; i < states.Length && next < 0; i++)
					if (states[i].trigger != null && Triggers.Remove(StringToHash(states[i].trigger)))
						next = i;
			}
			if (next >= 0)
			{
				Exit();
				Enter(next, nextTime);
			}

			if (m_State <= 0)
				return;
			EngineHost.AnimState cur = states[m_State];
			float paramSpeed = 1f, p;
			if (cur.speedParameter != null && Floats.TryGetValue(StringToHash(cur.speedParameter), out p))
				paramSpeed = p;
			m_Time += deltaTime * paramSpeed;
			if (m_Time < cur.length)
				return;
			Exit();
			if (cur.endMessage != null)
				EngineHost.SendToScripts(gameObject, cur.endMessage, null);
			if (this != null && m_State < 0 && m_Controller != null)
				Enter(0, 0f);
		}
	}

	/// <summary>A legacy animation clip's playback state (speed and normalized time).</summary>
	public sealed class AnimationState
	{
		public float speed { get; set; } = 1f;
		public float normalizedTime { get; set; }
	}

	/// <summary>Legacy animation: named states created on first use; Play runs them until their normalized time leaves 0..1 (clip length 1 s: no clip data here).</summary>
	public sealed class Animation : Behaviour
	{
		[NonSerialized] private Dictionary<string, AnimationState> m_States;
		[NonSerialized] private bool m_Playing;

		private Dictionary<string, AnimationState> States { get { return m_States ?? (m_States = new Dictionary<string, AnimationState>()); } }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!States.TryGetValue(name, out s))
					States[name] = s = new AnimationState();
				return s;
			}
		}

		public bool isPlaying { get { return m_Playing; } }

		public bool Play() { m_Playing = true; return true; }

		internal void Advance(float deltaTime)
		{
			if (!m_Playing)
				return;
			bool any = false;
			foreach (AnimationState s in States.Values)
			{
				s.normalizedTime += s.speed * deltaTime;
				if (s.normalizedTime >= 0f && s.normalizedTime <= 1f)
					any = true;
				else
					s.normalizedTime = Mathf.Clamp01(s.normalizedTime);
			}
			m_Playing = any;
		}
	}
}
