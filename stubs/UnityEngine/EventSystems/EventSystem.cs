// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem, event data, handler interfaces and ExecuteEvents dispatch.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
	}

	/// <summary>
	/// This stub has no Update, so it never runs an input module and sends no events itself, unlike
	/// Unity's EventSystem; events come only through ExecuteEvents calls.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		internal static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

		/// <summary>The first enabled EventSystem, as Unity keeps them.</summary>
		public static EventSystem current
		{
			get
			{
				s_EventSystems.RemoveAll(e => e == null);
				return s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
			}
		}

		protected override void OnEnable() { base.OnEnable(); s_EventSystems.Add(this); }
		protected override void OnDisable() { s_EventSystems.Remove(this); base.OnDisable(); }
	}

	public class PointerEventData
	{
		/// <summary>
		/// The eventSystem argument is ignored here. Unity's BaseEventData keeps it for
		/// currentInputModule and selectedObject.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) { }

		public List<GameObject> hovered = new List<GameObject>();
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public bool eligibleForClick { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public bool dragging { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	/// <summary>Unity's ExecuteEvents rules, used by EngineHost's pointer calls.</summary>
	internal static class ExecuteEvents
	{
		private static bool ShouldSendToComponent(Component c)
		{
			var b = c as Behaviour;
			return b == null || b.isActiveAndEnabled;
		}

		/// <summary>Sends to every active, enabled handler T on the object; true when at least one got it.</summary>
		public static bool Execute<T>(GameObject target, PointerEventData eventData, Action<T, PointerEventData> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy)
				return false;
			bool any = false;
			foreach (T h in target.GetComponents<T>())
			{
				var c = h as Component;
				if (c == null || !ShouldSendToComponent(c))
					continue;
				try { functor(h, eventData); }
				catch (Exception e) { Debug.LogException(e); }
				any = true;
			}
			return any;
		}

		/// <summary>Walks from the object to its root and executes on the first one that handles T.</summary>
		public static GameObject ExecuteHierarchy<T>(GameObject root, PointerEventData eventData, Action<T, PointerEventData> callbackFunction) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
				if (Execute(t.gameObject, eventData, callbackFunction))
					return t.gameObject;
			return null;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			if (go == null || !go.activeInHierarchy)
				return false;
			foreach (T h in go.GetComponents<T>())
			{
				var c = h as Component;
				if (c != null && ShouldSendToComponent(c))
					return true;
			}
			return false;
		}

		/// <summary>The first object from root upwards that has a handler T.</summary>
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
				if (CanHandleEvent<T>(t.gameObject))
					return t.gameObject;
			return null;
		}
	}
}
