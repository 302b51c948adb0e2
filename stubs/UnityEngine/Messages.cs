// Stand-in for the Unity engine's message calls (SendMessage and the magic life cycle methods,
// private or inherited) and for its serialized-field copy that Instantiate uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				var all = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					all.AddRange(t.GetMethods(Flags).Where(m => !m.IsGenericMethodDefinition && !all.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition() && o.Name == m.Name && SameParams(o, m))));
				foreach (var g in all.GroupBy(m => m.Name)) byName[g.Key] = g.ToArray();
				cache[type] = byName;
			}
			MethodInfo[] found;
			return byName.TryGetValue(name, out found) ? found : new MethodInfo[0];
		}
		static bool SameParams(MethodInfo a, MethodInfo b)
		{
			return a.GetParameters().Select(p => p.ParameterType).SequenceEqual(b.GetParameters().Select(p => p.ParameterType));
		}

		/// <summary>The overload the argument's type picks; a method without parameters takes any call.</summary>
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			MethodInfo[] ms = Methods(type, name);
			if (ms.Length == 0) return null;
			MethodInfo one = value == null
				? ms.FirstOrDefault(m => m.GetParameters().Length == 1 && !m.GetParameters()[0].ParameterType.IsValueType)
				: ms.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
			MethodInfo none = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
			if (value == null) return none ?? one;
			return one ?? none;
		}

		internal static object Call(object target, MethodInfo m, object value)
		{
			if (m == null) return null;
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		internal static void CallLifeCycle(Component c, string method)
		{
			MethodInfo m = Methods(c.GetType(), method).FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) return;
			object result = Call(c, m, null);
			// Any life cycle method that returns an IEnumerator runs here as a coroutine, while
			// Unity allows that for Start but not for Awake or Update.
			if (result is IEnumerator routine && c is MonoBehaviour mb && !c.destroyed) Engine.StartCoroutine(mb, routine);
		}

		internal static void Send(GameObject[] targets, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
			{
				if (go == null || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToList())
				{
					if (c.destroyed || !(c is MonoBehaviour)) continue;
					MethodInfo[] ms = Methods(c.GetType(), methodName);
					if (ms.Length == 0) continue;
					received = true;
					MethodInfo m = FindMethod(c.GetType(), methodName, value);
					if (m == null)
					{
						Debug.LogError("Failed to call function " + methodName + " of class " + c.GetType().Name + "\nCalling function " + methodName + " with the wrong argument type");
						continue;
					}
					object result = Call(c, m, value);
					if (result is IEnumerator routine) Engine.StartCoroutine((MonoBehaviour)c, routine);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver && targets.Length > 0 && targets[0] != null && targets[0].activeInHierarchy)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	/// <summary>The copy of serialized fields that Instantiate makes, with references inside the copied hierarchy pointed at the copies.</summary>
	internal static class Fields
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static void CopySerialized(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				bool engineSide = t.Assembly != typeof(Engine).Assembly ? IsPlugin(t) : true;
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsInitOnly || f.IsLiteral) continue;
					if (!engineSide && !Serialized(f)) continue;
					if (f.IsNotSerialized && !engineSide) continue;
					object value = f.GetValue(from);
					object copied;
					if (TryCopy(value, f.FieldType, map, engineSide, out copied)) f.SetValue(to, copied);
				}
			}
		}

		static bool IsPlugin(Type t) { return t.Assembly.GetName().Name == "Plugins"; }

		static bool Serialized(FieldInfo f)
		{
			if (f.IsNotSerialized) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, bool engineSide, out object copy)
		{
			copy = value;
			if (value == null) return true;
			if (value is Object o)
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped)) copy = mapped;
				return true;
			}
			Type vt = value.GetType();
			if (vt.IsPrimitive || vt.IsEnum || value is string || value is Delegate) return true;
			if (vt.IsValueType) return true;
			if (value is Array arr)
			{
				Type et = vt.GetElementType();
				Array a = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++) { object e; TryCopy(arr.GetValue(i), et, map, engineSide, out e); a.SetValue(e, i); }
				copy = a;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(vt);
				Type et = vt.GetGenericArguments()[0];
				foreach (object item in (IList)value) { object e; TryCopy(item, et, map, engineSide, out e); list.Add(e); }
				copy = list;
				return true;
			}
			if (vt.IsSerializable && vt.GetConstructor(Type.EmptyTypes) != null && !(value is IEnumerable))
			{
				object n = Activator.CreateInstance(vt, true);
				foreach (FieldInfo f in AllFields(vt))
				{
					object e;
					if (TryCopy(f.GetValue(value), f.FieldType, map, engineSide, out e)) f.SetValue(n, e);
				}
				copy = n;
				return true;
			}
			// other classes are not serialized: the copy keeps the value its own initializer gave
			return engineSide && !(value is IEnumerable) ? true : false;
		}

		static IEnumerable<FieldInfo> AllFields(Type t)
		{
			for (; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags)) if (!f.IsInitOnly && !f.IsLiteral) yield return f;
		}
	}
}
