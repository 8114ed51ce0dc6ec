// Stand-in for UnityEngine.Object: identity, the destroyed-equals-null test, Instantiate, Destroy and the Find calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID = 1;

		internal string m_Name = "";
		internal bool m_Destroyed;
		/// <summary>
		/// IDs come from one counter starting at 1, so every object in this stub, scene-made or
		/// prefab, gets a positive ID that grows with creation order; Unity instead gives objects
		/// created at run time negative IDs and keeps positive ones for objects loaded from files,
		/// so code that tests the sign of an ID behaves differently here.
		/// </summary>
		readonly int m_InstanceID = s_NextInstanceID++;

		public string name
		{
			get { var c = this as Component; return c != null && (object)c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
			set { var c = this as Component; if (c != null && (object)c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_InstanceID; }

		public override int GetHashCode() { return m_InstanceID; }

		public override bool Equals(object other)
		{
			var o = other as Object;
			if (other != null && o == null) return false;
			return Compare(this, o);
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		static bool Compare(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator ==(Object x, Object y) { return Compare(x, y); }
		public static bool operator !=(Object x, Object y) { return !Compare(x, y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		// Instantiate: clones the tree (see Cloner) and runs Awake/OnEnable on the clone when it is active.
		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		/// <summary>Takes effect at the end of the frame; a GameObject takes its children with it.</summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj) || IsAsset(obj)) return;
			Engine.ScheduleDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj) || IsAsset(obj)) return;
			Engine.DestroyNow(obj);
		}

		/// <summary>Prefab objects are not destroyed (outside the prefab builder), as in Unity.</summary>
		static bool IsAsset(Object obj)
		{
			var go = obj as GameObject ?? (obj as Component)?.m_GameObject;
			if (go == null || !go.m_IsAsset || Engine.s_AssetDepth > 0) return false;
			Debug.LogError("Destroying assets is not permitted to avoid data loss.");
			return true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			var go = target as GameObject ?? (target as Component)?.m_GameObject;
			if (go == null || go.m_IsAsset) return;
			if ((object)go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_DontDestroyOnLoad = true;
		}

		/// <summary>Active scene objects only (no assets, no inactive objects); subclasses match.</summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var o in Engine.FindObjects(typeof(T), true)) return (T)o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var o in Engine.FindObjects(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}
	}
}
