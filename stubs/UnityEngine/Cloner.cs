// Stand-in for the game engine's Instantiate: clones a whole hierarchy with every component,
// copying serialized fields (public or [SerializeField]), deep-copying arrays, lists and
// [Serializable] classes, and pointing references into the cloned hierarchy at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		/// <summary>
		/// The parent argument is not read, so the clone always starts with no parent; Unity places
		/// it under parent.
		/// </summary>
		internal static Object Clone(Object original, Transform parent)
		{
			GameObject aSource = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
			// Anything but a GameObject or Component comes back as the same object rather than a
			// copy, while Unity's Instantiate copies any Object.
			if (aSource == null) return original;
			Dictionary<Object, Object> aMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> aAdded = new List<Component>();
			GameObject aRoot = CloneObject(aSource, aMap, aAdded);
			foreach (KeyValuePair<Object, Object> aPair in aMap)
				if (aPair.Key is Component) CopyFields(aPair.Key, aPair.Value, aMap);
			aRoot.name = aSource.name + "(Clone)";
			aRoot.transform.localPosition = aSource.transform.position;
			foreach (Component aComponent in aAdded) Engine.OnComponentAdded(aComponent);
			return aMap[original];
		}

		static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, List<Component> added)
		{
			GameObject aClone = new GameObject(source.name);
			aClone.tag = source.tag;
			aClone.layer = source.layer;
			aClone.mActive = source.mActive;
			map[source] = aClone;
			map[source.transform] = aClone.transform;
			foreach (Component aComponent in source.mComponents)
			{
				if (!aComponent.IsAlive) continue;
				Component aCopy = (Component)Activator.CreateInstance(aComponent.GetType(), true);
				aCopy.Attach(aClone);
				aClone.mComponents.Add(aCopy);
				map[aComponent] = aCopy;
				added.Add(aCopy);
			}
			foreach (Transform aChild in source.transform.Children())
				CloneObject(aChild.gameObject, map, added).transform.SetParent(aClone.transform);
			return aClone;
		}

		static bool Serialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsNotSerialized) return false;
			if (typeof(Delegate).IsAssignableFrom(field.FieldType)) return false;
			return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type aType = source.GetType(); aType != null && aType != typeof(object); aType = aType.BaseType)
				foreach (FieldInfo aField in aType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(aField)) continue;
					object aValue = CloneValue(aField.GetValue(source), map);
					if (aValue != Skip) aField.SetValue(target, aValue);
				}
		}

		static readonly object Skip = new object();

		static object CloneValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object)
			{
				Object aMapped;
				return map.TryGetValue((Object)value, out aMapped) ? aMapped : value;
			}
			Type aType = value.GetType();
			if (aType.IsPrimitive || aType.IsEnum || value is string) return value;
			if (aType.IsArray)
			{
				Array aSource = (Array)value;
				Array aCopy = Array.CreateInstance(aType.GetElementType(), aSource.Length);
				for (int i = 0; i < aSource.Length; i++)
				{
					object aItem = CloneValue(aSource.GetValue(i), map);
					aCopy.SetValue(aItem == Skip ? null : aItem, i);
				}
				return aCopy;
			}
			if (aType.IsGenericType && aType.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList aCopy = (IList)Activator.CreateInstance(aType);
				foreach (object aItem in (IList)value)
				{
					object aClone = CloneValue(aItem, map);
					aCopy.Add(aClone == Skip ? null : aClone);
				}
				return aCopy;
			}
			if (aType.IsValueType) return value;
			if (aType.IsDefined(typeof(SerializableAttribute), false))
			{
				object aCopy = Activator.CreateInstance(aType, true);
				CopyFields(value, aCopy, map);
				return aCopy;
			}
			return Skip;
		}
	}
}
