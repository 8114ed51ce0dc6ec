// Stand-in for the engine's native core: the object registry, message dispatch, activation, destruction and scene loading.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();        // creation order
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>(); // creation order
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Object> s_PendingDestroy = new List<Object>();
		internal static readonly Dictionary<int, Action> s_Scenes = new Dictionary<int, Action>();
		internal static int s_PendingScene = -1;
		internal static int s_AssetDepth;  // > 0 while EngineHost.Prefab builds: objects made are assets
		internal static bool s_Deferred;   // true while a scene builder runs: Awake/OnEnable wait for its end

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_MessageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		static bool Live(GameObject go) { return !go.m_IsAsset && !s_Deferred; }

		#region Messages

		/// <summary>The method a message of that name reaches: declared on the type or a base class, private too,
		/// the most derived first; null when none.</summary>
		internal static MethodInfo FindMessage(Type type, string message, int argCount)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_MessageCache.TryGetValue(type, out byName)) s_MessageCache[type] = byName = new Dictionary<string, MethodInfo>();
			string key = message + "/" + argCount;
			MethodInfo found;
			if (byName.TryGetValue(key, out found)) return found;
			for (var t = type; t != null && found == null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == message && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
			byName[key] = found;
			return found;
		}

		/// <summary>Sends a message by name; an exception it throws is logged and the frame goes on, as in Unity.
		/// Returns whether the receiver has such a method.</summary>
		internal static bool Send(Object target, string message, params object[] args)
		{
			var m = FindMessage(target.GetType(), message, args.Length);
			if (m == null) return false;
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
			catch (ArgumentException e) { Debug.LogException(e, target); }
			return true;
		}

		#endregion

		#region Objects and components

		internal static void Register(GameObject go, bool rectTransform)
		{
			go.m_IsAsset = s_AssetDepth > 0;
			s_Objects.Add(go);
			var t = (Transform)Activator.CreateInstance(rectTransform ? typeof(RectTransform) : typeof(Transform), true);
			t.m_GameObject = go;
			go.m_Transform = t;
			go.m_Components.Add(t);
		}

		/// <summary>Puts a new component on the object with no message (AddComponent and Instantiate send them).</summary>
		internal static void Attach(GameObject go, Component c)
		{
			c.m_GameObject = go;
			go.m_Components.Add(c);
			var mb = c as MonoBehaviour;
			if (mb != null) s_Behaviours.Add(mb);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (type == typeof(RectTransform)) return ToRectTransform(go);
			if (type.IsDefined(typeof(DisallowMultipleComponent), false) && go.GetComponent(type) != null)
			{
				Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
				return null;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(go, c);
			var mb = c as MonoBehaviour;
			if (mb != null && go.activeInHierarchy && Live(go)) WakeUp(mb);
			return c;
		}

		/// <summary>Replaces the object's Transform with a RectTransform that keeps its place, pose and children.</summary>
		static RectTransform ToRectTransform(GameObject go)
		{
			var old = go.m_Transform;
			var rt = old as RectTransform;
			if (rt != null) return rt;
			rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
			rt.m_GameObject = go;
			rt.m_Parent = old.m_Parent;
			if ((object)old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			rt.m_Children.AddRange(old.m_Children);
			foreach (var child in rt.m_Children) child.m_Parent = rt;
			rt.m_LocalPosition = old.m_LocalPosition;
			rt.m_LocalRotation = old.m_LocalRotation;
			rt.m_LocalScale = old.m_LocalScale;
			go.m_Components[go.m_Components.IndexOf(old)] = rt;
			go.m_Transform = rt;
			old.m_Destroyed = true;
			return rt;
		}

		static IEnumerable<GameObject> Tree(GameObject root)
		{
			yield return root;
			foreach (var child in root.m_Transform.m_Children.ToArray())
				foreach (var go in Tree(child.m_GameObject)) yield return go;
		}

		internal static IEnumerable<Component> ComponentsInTree(GameObject root, Type type, bool includeInactive)
		{
			if (!includeInactive && !root.activeInHierarchy) yield break;
			foreach (var c in root.m_Components.ToArray())
				if (type.IsInstanceOfType(c)) yield return c;
			foreach (var child in root.m_Transform.m_Children.ToArray())
				if (includeInactive || child.m_GameObject.m_ActiveSelf)
					foreach (var c in ComponentsInTree(child.m_GameObject, type, includeInactive)) yield return c;
		}

		/// <summary>Active scene objects (no assets), in creation order; GameObjects or components of that type.</summary>
		internal static IEnumerable<Object> FindObjects(Type type, bool firstOnly)
		{
			foreach (var go in s_Objects.ToArray())
			{
				if (go.m_IsAsset || go.m_Destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { yield return go; if (firstOnly) yield break; }
				foreach (var c in go.m_Components.ToArray())
					if (type.IsInstanceOfType(c)) { yield return c; if (firstOnly) yield break; }
			}
		}

		internal static List<Transform> Roots(bool assets)
		{
			var list = new List<Transform>();
			foreach (var go in s_Objects)
				if (!go.m_Destroyed && go.m_IsAsset == assets && (object)go.m_Transform.m_Parent == null) list.Add(go.m_Transform);
			return list;
		}

		#endregion

		#region Activation

		/// <summary>Awake once, then OnEnable when enabled, for one script of an object active in the hierarchy.</summary>
		static void WakeUp(MonoBehaviour mb)
		{
			if (mb.m_Destroyed) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Send(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.m_EnabledSent && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
			{
				mb.m_EnabledSent = true;
				Send(mb, "OnEnable");
			}
		}

		static void WakeUpObject(GameObject go)
		{
			foreach (var c in go.m_Components.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) return;
				var mb = c as MonoBehaviour;
				if (mb != null) WakeUp(mb);
			}
		}

		/// <summary>root has just become active in the hierarchy: Awake/OnEnable through its active tree.</summary>
		internal static void Activate(GameObject root)
		{
			if (!Live(root)) return;
			foreach (var go in Tree(root))
				if (go.activeInHierarchy) WakeUpObject(go);
		}

		/// <summary>root has just become inactive in the hierarchy: OnDisable through the tree that was active; its coroutines stop.</summary>
		internal static void Deactivate(GameObject root)
		{
			if (root.m_IsAsset) return;
			DisableTree(root);
		}

		static void DisableTree(GameObject go)
		{
			foreach (var c in go.m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null) continue;
				if (mb.m_EnabledSent)
				{
					mb.m_EnabledSent = false;
					Send(mb, "OnDisable");
				}
				mb.StopAllCoroutines();
			}
			foreach (var child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf) DisableTree(child.m_GameObject);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			var go = mb.m_GameObject;
			if ((object)go == null || mb.m_Destroyed || !Live(go) || !go.activeInHierarchy) return;
			if (mb.m_Enabled) WakeUp(mb);
			else if (mb.m_EnabledSent)
			{
				mb.m_EnabledSent = false;
				Send(mb, "OnDisable");
			}
		}

		#endregion

		#region Destruction

		internal static void ScheduleDestroy(Object obj)
		{
			if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
			if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			var go = obj as GameObject;
			if (go != null) { DestroyTree(go); return; }
			var c = obj as Component;
			if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
			if (c != null) { DestroyComponent(c); return; }
			obj.m_Destroyed = true;
		}

		/// <summary>OnDisable where enabled, then OnDestroy where Awake ran, for the object and its children; then they are gone.</summary>
		static void DestroyTree(GameObject root)
		{
			var all = new List<GameObject>(Tree(root));
			if (!root.m_IsAsset)
			{
				if (root.activeInHierarchy) DisableTree(root);
				foreach (var go in all)
					foreach (var c in go.m_Components.ToArray())
					{
						var mb = c as MonoBehaviour;
						if (mb != null && mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy");
					}
			}
			if (root.m_Destroyed) return;
			var parent = root.m_Transform.m_Parent;
			if ((object)parent != null) parent.m_Children.Remove(root.m_Transform);
			foreach (var go in all) Forget(go);
		}

		static void Forget(GameObject go)
		{
			go.m_Destroyed = true;
			foreach (var c in go.m_Components)
			{
				c.m_Destroyed = true;
				var mb = c as MonoBehaviour;
				if (mb != null) { mb.StopAllCoroutines(); mb.m_Invokes.Clear(); mb.m_EnabledSent = false; }
			}
		}

		static void DestroyComponent(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb != null && !c.m_GameObject.m_IsAsset)
			{
				if (mb.m_EnabledSent)
				{
					mb.m_EnabledSent = false;
					Send(mb, "OnDisable");
				}
				if (mb.m_Awoken) Send(mb, "OnDestroy");
				mb.StopAllCoroutines();
				mb.m_Invokes.Clear();
			}
			c.m_GameObject.m_Components.Remove(c);
			c.m_Destroyed = true;
		}

		/// <summary>Runs the destroys asked for during the frame (and those they cause), then drops the dead from the lists.</summary>
		internal static void FlushDestroys()
		{
			while (s_PendingDestroy.Count > 0)
			{
				var obj = s_PendingDestroy[0];
				s_PendingDestroy.RemoveAt(0);
				DestroyNow(obj);
			}
			s_Objects.RemoveAll(go => go.m_Destroyed);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		#endregion

		#region Scenes

		/// <summary>Destroys the scene's objects (not DontDestroyOnLoad ones, not assets), runs the builder with
		/// messages deferred, then Awake/OnEnable for every active object in creation order.</summary>
		internal static void LoadScene(int buildIndex)
		{
			s_PendingScene = -1;
			FlushDestroys();
			foreach (var root in Roots(false))
				if (!root.m_GameObject.m_DontDestroyOnLoad) DestroyNow(root.m_GameObject);
			FlushDestroys();
			Time.s_TimeSinceLevelLoad = 0.0;
			s_Deferred = true;
			try { s_Scenes[buildIndex](); }
			finally { s_Deferred = false; }
			foreach (var go in s_Objects.ToArray())
				if (!go.m_IsAsset && !go.m_Destroyed && go.activeInHierarchy) WakeUpObject(go);
		}

		#endregion

		#region Player loop

		static bool Running(MonoBehaviour mb) { return mb.m_EnabledSent && !mb.m_Destroyed; }

		static void EnsureStarted(MonoBehaviour mb)
		{
			if (mb.m_Started) return;
			mb.m_Started = true;
			Send(mb, "Start");
		}

		static void Broadcast(string message)
		{
			foreach (var mb in s_Behaviours.ToArray())
			{
				if (!Running(mb)) continue;
				EnsureStarted(mb);
				if (Running(mb)) Send(mb, message);
			}
		}

		internal static void Frame(Action fixedStepHook, Action frameHook)
		{
			Time.s_FrameCount++;
			Time.s_UnscaledDeltaTime = (float)Time.FrameStep;
			// deltaTime is always Time.FrameStep times timeScale, with no real clock behind it,
			// unlike Unity, where it measures how long the last frame took.
			Time.s_DeltaTime = (float)(Time.FrameStep * Time.timeScale);
			Time.s_Time += Time.s_DeltaTime;
			Time.s_UnscaledTime += Time.FrameStep;
			Time.s_TimeSinceLevelLoad += Time.s_DeltaTime;

			foreach (var mb in s_Behaviours.ToArray())
				if (Running(mb)) EnsureStarted(mb);

			// This loop runs as many fixed steps as the scaled time allows, with no cap, unlike
			// Unity, which limits the catch-up in one frame through Time.maximumDeltaTime.
			while (Time.fixedDeltaTime > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
			{
				Time.s_FixedTime += Time.fixedDeltaTime;
				Time.s_InFixedStep = true;
				try
				{
					Broadcast("FixedUpdate");
					fixedStepHook();
				}
				finally { Time.s_InFixedStep = false; }
			}

			Broadcast("Update");

			foreach (var c in s_Coroutines.ToArray())
				if (c.Ready) c.Resume();

			foreach (var mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || mb.m_Invokes.Count == 0) continue;
				foreach (var inv in mb.m_Invokes.ToArray())
				{
					if (inv.due > Time.time || !mb.m_Invokes.Contains(inv) || mb.m_Destroyed) continue;
					if (inv.rate < 0f) mb.m_Invokes.Remove(inv);
					else inv.due += inv.rate;
					if (!Send(mb, inv.method))
						Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + inv.method + " couldn't be called.");
				}
			}

			frameHook();
			Broadcast("LateUpdate");

			FlushDestroys();
			if (s_PendingScene >= 0) LoadScene(s_PendingScene);
		}

		/// <summary>Sends a message to every awake script of the active scene objects.</summary>
		internal static void SendToAll(string message, params object[] args)
		{
			foreach (var mb in s_Behaviours.ToArray())
				if (mb.m_Awoken && !mb.m_Destroyed && !mb.m_GameObject.m_IsAsset && mb.m_GameObject.activeInHierarchy) Send(mb, message, args);
		}

		/// <summary>Forgets every object, with no message.</summary>
		internal static void Clear()
		{
			foreach (var go in s_Objects) Forget(go);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_PendingDestroy.Clear();
			s_Scenes.Clear();
			s_PendingScene = -1;
			s_AssetDepth = 0;
			s_Deferred = false;
		}

		#endregion
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) {}
	}
}
