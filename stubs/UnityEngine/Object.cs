// Stand-in for the game engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour): lifetime, destroyed-equals-null, components, messages, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[SerializeField] string mName = "";
		internal bool mDestroyed;

		public virtual string name { get { return mName; } set { mName = value; } }

		internal virtual bool IsAlive { get { return !mDestroyed; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || !o.IsAlive; }

		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o)
		{
			if (ReferenceEquals(o, null)) return IsNull(this);
			return o is Object && this == (Object)o;
		}
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Uses the type's short name, so a game object prints as "Player (GameObject)", whereas
		/// Unity's ToString gives the namespace-qualified name, "Player (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object aClone = Cloner.Clone(original, null);
			Transform aTransform = aClone is GameObject ? ((GameObject)aClone).transform : ((Component)aClone).transform;
			aTransform.position = position;
			aTransform.localRotation = rotation;
			return aClone;
		}

		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj);
		}

		internal static T[] FindObjectsOfType<T>() where T : Component
		{
			List<T> aList = new List<T>();
			foreach (GameObject aObject in Engine.Objects)
				if (aObject.active) aList.AddRange(aObject.GetComponents<T>());
			return aList.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> mComponents = new List<Component>();
		internal bool mActive = true;
		internal bool mPrefab;
		Transform mTransform;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.Attach(this);
			Engine.Register(this);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }

		/// <summary>The object's own flag (engine 3 style: a child's flag is its own).</summary>
		public bool active
		{
			get { return mActive; }
			set
			{
				if (mActive == value) return;
				mActive = value;
				Engine.OnActiveChanged(this);
			}
		}
		public bool activeInHierarchy { get { return mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		internal bool IsLive { get { return IsAlive && !mPrefab; } }

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform aChild in transform.Children()) aChild.gameObject.SetActiveRecursively(state);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent aRequire in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(aRequire.m_Type0) == null) AddComponent(aRequire.m_Type0);
			Component aComponent = (Component)Activator.CreateInstance(type, true);
			aComponent.Attach(this);
			mComponents.Add(aComponent);
			Engine.OnComponentAdded(aComponent);
			return aComponent;
		}

		public Component GetComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			foreach (Component aComponent in mComponents)
				if (aComponent.IsAlive && type.IsInstanceOfType(aComponent)) return aComponent;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() where T : Component
		{
			List<T> aList = new List<T>();
			if (transform is T) aList.Add((T)(Component)transform);
			foreach (Component aComponent in mComponents)
				if (aComponent.IsAlive && aComponent is T) aList.Add((T)aComponent);
			return aList.ToArray();
		}
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] aAll = GetComponentsInChildren<T>();
			return aAll.Length > 0 ? aAll[0] : null;
		}
		/// <summary>
		/// Collects from every child, inactive ones included, so this and GetComponentInChildren
		/// can return components on inactive objects, whereas Unity's versions without an
		/// includeInactive argument skip those.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> aList = new List<T>();
			CollectInChildren(aList);
			return aList.ToArray();
		}
		void CollectInChildren<T>(List<T> list) where T : Component
		{
			list.AddRange(GetComponents<T>());
			foreach (Transform aChild in transform.Children()) aChild.gameObject.CollectInChildren(list);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		/// <summary>
		/// A name that matches no script method is ignored silently here, whereas Unity's
		/// SendMessage without options requires a receiver and logs an error when none is found.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (Component aComponent in mComponents.ToArray())
				if (aComponent.IsAlive && aComponent is MonoBehaviour) Messages.Send(aComponent, methodName, value);
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null); }
		public void SendMessageUpwards(string methodName, object value)
		{
			for (Transform aTransform = transform; aTransform != null; aTransform = aTransform.parent)
				aTransform.gameObject.SendMessage(methodName, value);
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		/// <summary>
		/// Compares the whole name, so a name containing '/' matches only an object literally named
		/// that way, whereas Unity's GameObject.Find follows such a name as a path down the
		/// hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject aObject in Engine.Objects)
				if (aObject.mActive && aObject.name == name) return aObject;
			return null;
		}
	}

	public class Component : Object
	{
		GameObject mGameObject;

		internal virtual void Attach(GameObject go) { mGameObject = go; }
		internal override bool IsAlive { get { return !mDestroyed && mGameObject != null && !mGameObject.mDestroyed; } }

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
		public bool active { get { return mGameObject.active; } set { mGameObject.active = value; } }

		public T GetComponent<T>() where T : Component { return mGameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return mGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return mGameObject.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
		public void SendMessageUpwards(string methodName) { mGameObject.SendMessageUpwards(methodName); }

		public Animation animation { get { return mGameObject.animation; } }
		public Renderer renderer { get { return mGameObject.renderer; } }
		public Collider collider { get { return mGameObject.collider; } }
		public Camera camera { get { return mGameObject.camera; } }
		public AudioSource audio { get { return mGameObject.audio; } }
		public ParticleEmitter particleEmitter { get { return mGameObject.particleEmitter; } }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				Engine.OnEnabledChanged(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken, mStarted;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
	}

	/// <summary>Calls a script's message method by name: most-derived type first, any visibility; fields are not methods.</summary>
	static class Messages
	{
		static Dictionary<string, MethodInfo> sCache = new Dictionary<string, MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			string aKey = type.FullName + ":" + name;
			MethodInfo aMethod;
			if (sCache.TryGetValue(aKey, out aMethod)) return aMethod;
			for (Type aType = type; aType != null && aType != typeof(Object); aType = aType.BaseType)
			{
				foreach (MethodInfo aCandidate in aType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (aCandidate.Name == name && aCandidate.GetParameters().Length <= 1 && !aCandidate.IsGenericMethodDefinition)
					{
						aMethod = aCandidate;
						break;
					}
				}
				if (aMethod != null) break;
			}
			sCache[aKey] = aMethod;
			return aMethod;
		}

		/// <summary>Sends a message: a method that returns an enumerator runs as a coroutine.</summary>
		internal static void Send(Component target, string name, object arg)
		{
			IEnumerator aRoutine = Call(target, name, arg) as IEnumerator;
			if (aRoutine != null) Engine.StartCoroutine((MonoBehaviour)target, aRoutine);
		}

		/// <summary>Calls the method; an exception inside is reported and swallowed, as the engine does.</summary>
		internal static object Call(Component target, string name, object arg)
		{
			MethodInfo aMethod = Find(target.GetType(), name);
			if (aMethod == null) return null;
			try
			{
				ParameterInfo[] aParameters = aMethod.GetParameters();
				if (aParameters.Length == 0) return aMethod.Invoke(target, null);
				Type aType = aParameters[0].ParameterType;
				AnimationEvent aEvent = arg as AnimationEvent;
				if (aEvent != null && aType != typeof(AnimationEvent))
					arg = aType == typeof(int) ? aEvent.intParameter : aType == typeof(float) ? aEvent.floatParameter : aType == typeof(string) ? aEvent.stringParameter : (object)aEvent.objectReferenceParameter;
				if (arg == null && aType.IsValueType) arg = Activator.CreateInstance(aType);
				return aMethod.Invoke(target, new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Engine.ReportException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Engine.ReportException(e);
			}
			return null;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
