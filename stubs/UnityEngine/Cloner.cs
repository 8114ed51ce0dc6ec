// Stand-in for the engine's Instantiate: clones a GameObject tree the way Unity's serializer copies it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		sealed class RefComparer : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 10;

		// Bookkeeping types: their fields are never copied (Behaviour.enabled and the Transform pose are copied by hand).
		static readonly HashSet<Type> s_Core = new HashSet<Type>
		{
			typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject)
		};

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static bool IsSystemType(Type t)
		{
			var n = t.Assembly.GetName().Name;
			return t.Assembly == typeof(object).Assembly || n.StartsWith("System") || n == "netstandard" || n == "mscorlib";
		}

		static readonly Dictionary<Type, bool> s_PlainStructs = new Dictionary<Type, bool>();

		/// <summary>A struct whose fields are all numbers, enums or such structs: copying the value is the whole clone.</summary>
		static bool IsPlainStruct(Type t)
		{
			bool plain;
			if (s_PlainStructs.TryGetValue(t, out plain)) return plain;
			plain = t.IsPrimitive || t.IsEnum;
			if (!plain && t.IsValueType)
			{
				plain = true;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.FieldType == t || !IsPlainStruct(f.FieldType)) { plain = false; break; }
			}
			return s_PlainStructs[t] = plain;
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>(new RefComparer());
			var srcGo = original as GameObject ?? ((Component)original).m_GameObject;
			var root = CreateTree(srcGo, map);
			foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
				if (pair.Key is Component) CopyComponent((Component)pair.Key, (Component)pair.Value, map);
			root.m_Name = srcGo.m_Name + "(Clone)";

			var src = srcGo.m_Transform;
			var t = root.m_Transform;
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else if (!(src is RectTransform))
			{
				// A plain object keeps its world pose; a UI object keeps its local layout (anchored position,
				// size), so SetParent(parent, false) puts the copy where the original is, as the code expects.
				t.position = src.position;
				t.rotation = src.rotation;
			}
			if (root.activeInHierarchy) Engine.Activate(root);
			return map[original];
		}

		static GameObject CreateTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.m_Name, src.m_Transform is RectTransform);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_Layer = src.m_Layer;
			go.m_Tag = src.m_Tag;
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			foreach (var c in src.m_Components)
			{
				if (c is Transform) continue;
				var copy = (Component)Create(c.GetType());
				Engine.Attach(go, copy);
				map[c] = copy;
			}
			foreach (var child in src.m_Transform.m_Children)
			{
				var childCopy = CreateTree(child.m_GameObject, map);
				childCopy.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(childCopy.m_Transform);
			}
			return go;
		}

		static object Create(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
		}

		static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
		{
			var st = src as Transform;
			if (st != null)
			{
				var dt = (Transform)dst;
				dt.m_LocalPosition = st.m_LocalPosition;
				dt.m_LocalRotation = st.m_LocalRotation;
				dt.m_LocalScale = st.m_LocalScale;
			}
			var sb = src as Behaviour;
			if (sb != null) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
			CopyFields(src, dst, src.GetType(), map, 0);
		}

		/// <summary>Engine-declared fields: all but [NonSerialized]; the game's: the serialized ones
		/// (public or [SerializeField], not readonly, of a type Unity serializes).</summary>
		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !s_Core.Contains(t); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsNotSerialized || f.IsLiteral) continue;
					if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType))) continue;
					f.SetValue(dst, CloneValue(f.GetValue(src), f.GetValue(dst), map, engine, depth));
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
			if (IsPlainStruct(t)) return IsEngineType(t) || (t.IsSerializable && !IsSystemType(t));
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (IsEngineType(t)) return true;
			return t.IsSerializable && !t.IsGenericType && !IsSystemType(t);
		}

		/// <summary>The copy of a field's value; a class or struct value is filled into the one the new component
		/// already holds (from its field initializers) when it has the same type, as Unity's deserializer does.</summary>
		static object CloneValue(object value, object existing, Dictionary<Object, Object> map, bool engine, int depth)
		{
			// A null value stays null in the copy. Unity's serializer instead gives a null field
			// of a serializable class a default instance, and a null array or List an empty one.
			if (value == null) return null;
			var obj = value as Object;
			if (obj != null)
			{
				Object copy;
				return map.TryGetValue(obj, out copy) ? copy : obj;
			}
			var type = value.GetType();
			// Past a nesting depth of 10, the copy shares the original's instance. Unity's
			// serializer stops at its depth limit of 10 instead, so fields nested deeper are not
			// serialized.
			if (IsPlainStruct(type) || value is string || depth > MaxDepth) return value;
			var array = value as Array;
			if (array != null)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), null, map, engine, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) list.Add(CloneValue(item, null, map, engine, depth + 1));
				return list;
			}
			if (IsSystemType(type) || (!IsEngineType(type) && !type.IsSerializable)) return engine ? value : null;
			var clone = existing != null && existing.GetType() == type ? existing : Create(type);
			CopyFields(value, clone, type, map, depth + 1);
			return clone;
		}
	}
}
