// Stand-in-only: pointer and key input from the host, animator controllers and persistent listeners, and the physics and animation steps.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		#region Pointer input (as Unity's EventSystem and input module send it)

		private static PointerEventData s_Pointer;

		private static bool CanSend(GameObject target)
		{
			return EventSystem.current != null && target != null && target.activeInHierarchy;
		}

		private static void SetHovered(PointerEventData ped, GameObject over)
		{
			ped.hovered.Clear();
			for (Transform t = over != null ? over.transform : null; t != null; t = t.parent)
				ped.hovered.Add(t.gameObject);
		}

		/// <summary>Press on target: OnPointerDown to the first handler from target up; the press then belongs to it
		/// (or to the first click handler from target up).</summary>
		public static void PointerDown(GameObject target, Vector2 screenPos)
		{
			if (!CanSend(target))
				return;
			var ped = s_Pointer = new PointerEventData(EventSystem.current) { position = screenPos, delta = Vector2.zero, eligibleForClick = true };
			SetHovered(ped, target);
			GameObject pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, ped, (h, d) => h.OnPointerDown(d));
			ped.pointerPress = pressed ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			ped.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
		}

		/// <summary>Release over target, as Unity's input module does: OnPointerUp to the pressed object, OnPointerClick
		/// to it when the click handler under target is that same object and it is still eligible, then OnEndDrag when dragging.</summary>
		public static void PointerUp(GameObject target, Vector2 screenPos) { Release(target, screenPos); }

		/// <summary>Pointer down, up and click on target at its position; true when a click handler got the click.</summary>
		public static bool Click(GameObject target)
		{
			if (!CanSend(target))
				return false;
			Vector2 pos = target.transform.position;
			PointerDown(target, pos);
			return Release(target, pos);
		}

		private static bool Release(GameObject under, Vector2 screenPos)
		{
			PointerEventData ped = s_Pointer;
			s_Pointer = null;
			if (ped == null || EventSystem.current == null)
				return false;
			ped.delta = screenPos - ped.position;
			ped.position = screenPos;
			SetHovered(ped, under);
			ExecuteEvents.Execute<IPointerUpHandler>(ped.pointerPress, ped, (h, d) => h.OnPointerUp(d));
			bool clicked = false;
			GameObject clickHandler = under != null && under.activeInHierarchy ? ExecuteEvents.GetEventHandler<IPointerClickHandler>(under) : null;
			if (ped.pointerPress != null && ped.pointerPress == clickHandler && ped.eligibleForClick)
				clicked = ExecuteEvents.Execute<IPointerClickHandler>(ped.pointerPress, ped, (h, d) => h.OnPointerClick(d));
			ped.eligibleForClick = false;
			ped.pointerPress = null;
			if (ped.dragging)
				ExecuteEvents.Execute<IEndDragHandler>(ped.pointerDrag, ped, (h, d) => h.OnEndDrag(d));
			ped.dragging = false;
			ped.pointerDrag = null;
			return clicked;
		}

		/// <summary>The drag begins on the first drag handler from target up (OnBeginDrag); a press on another object is released without a click.</summary>
		public static void BeginDrag(GameObject target, Vector2 screenPos)
		{
			if (!CanSend(target))
				return;
			PointerEventData ped = s_Pointer;
			if (ped == null)
			{
				ped = s_Pointer = new PointerEventData(EventSystem.current) { position = screenPos };
				SetHovered(ped, target);
			}
			if (ped.pointerDrag == null)
				ped.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
			ped.delta = screenPos - ped.position;
			ped.position = screenPos;
			ExecuteEvents.Execute<IBeginDragHandler>(ped.pointerDrag, ped, (h, d) => h.OnBeginDrag(d));
			ped.dragging = true;
			if (ped.pointerPress != null && ped.pointerPress != ped.pointerDrag)
			{
				ExecuteEvents.Execute<IPointerUpHandler>(ped.pointerPress, ped, (h, d) => h.OnPointerUp(d));
				ped.eligibleForClick = false;
				ped.pointerPress = null;
			}
		}

		/// <summary>OnDrag to the dragged object with the new position and the delta since the last event.</summary>
		public static void Drag(Vector2 screenPos, Vector2 delta)
		{
			PointerEventData ped = s_Pointer;
			if (ped == null || !ped.dragging || EventSystem.current == null)
				return;
			ped.position = screenPos;
			ped.delta = delta;
			ExecuteEvents.Execute<IDragHandler>(ped.pointerDrag, ped, (h, d) => h.OnDrag(d));
		}

		/// <summary>Ends the drag by releasing the pointer over over (the object under the pointer at the drop; target when
		/// null), as PointerUp does: hovered then holds that object and its parents. A later PointerUp does nothing.</summary>
		public static void EndDrag(GameObject target, Vector2 screenPos, GameObject over = null)
		{
			if (s_Pointer != null && s_Pointer.dragging)
				Release(over ?? target, screenPos);
		}

		/// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
		public static void PressKey(KeyCode key) { Input.Press(key); }

		#endregion

		#region Scene data the editor would hold

		/// <summary>One state of an animator controller; the first state given is the default one.</summary>
		public sealed class AnimState
		{
			public string name;
			/// <summary>The trigger that enters the state from any state (null: only Play/CrossFade).</summary>
			public string trigger;
			/// <summary>Seconds at speed 1; the default state never ends.</summary>
			public float length;
			/// <summary>A float parameter multiplying the state's speed (null: 1).</summary>
			public string speedParameter;
			/// <summary>StateMachineBehaviour types; each Animator gets its own instances.</summary>
			public Type[] behaviours;
			/// <summary>A method sent to the object's scripts when the state ends (an animation event).</summary>
			public string endMessage;
		}

		/// <summary>A controller to assign to Animator.runtimeAnimatorController.</summary>
		public static RuntimeAnimatorController AnimatorController(params AnimState[] states)
		{
			return new RuntimeAnimatorController { m_States = states };
		}

		/// <summary>A listener saved with the event, as scene wiring is: Instantiate copies it and points it at the clone.
		/// call must be a method of a UnityEngine.Object (not a lambda).</summary>
		public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { AddPersistent(unityEvent, call); }

		public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) { AddPersistent(unityEvent, call); }

		/// <summary>A method without parameters on an event with an argument (the argument is dropped).</summary>
		public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction call) { AddPersistent(unityEvent, call); }

		private static void AddPersistent(UnityEventBase unityEvent, Delegate call)
		{
			var target = call.Target as Object;
			if (target == null)
				throw new ArgumentException("A persistent listener must be a method of a UnityEngine.Object: " + call.Method.Name);
			unityEvent.AddPersistent(target, call.Method.Name);
		}

		#endregion

		#region Steps

		/// <summary>A message (private or inherited) to every script on the object, enabled or not; errors are logged.</summary>
		internal static void SendToScripts(GameObject go, string message, object arg)
		{
			if (go == null)
				return;
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			{
				if (mb == null)
					continue;
				if (arg == null || !Engine.Send(mb, message, arg))
					Engine.Send(mb, message);
			}
		}

		static partial void FixedStepHook()
		{
			Physics2D.Simulate(Time.fixedDeltaTime);
		}

		static partial void FrameHook()
		{
			foreach (Animator a in Object.FindObjectsOfType<Animator>())
				if (a.enabled)
					a.Advance(Time.deltaTime);
			foreach (Animation a in Object.FindObjectsOfType<Animation>())
				if (a.enabled)
					a.Advance(Time.deltaTime);
			Input.s_Frame++;
		}

		static partial void ResetHook()
		{
			Physics2D.ResetContacts();
			EventSystem.s_EventSystems.Clear();
			s_Pointer = null;
			Input.Reset();
		}

		#endregion
	}
}
