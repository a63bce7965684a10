// Stand-in for the game engine's player loop: the host (the example or a test) builds a scene and
// runs frames through this class. Awake/OnEnable/Start/Update/OnGUI, coroutines, Invoke timers,
// animations and deferred destroys happen here in the engine's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal float mWakeTime;
		internal Coroutine mWaitFor;
		internal bool mDone;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public static class Engine
	{
		class Timer { public MonoBehaviour Owner; public string Method; public float Time; }

		static List<GameObject> sObjects = new List<GameObject>();
		static List<Component> sComponents = new List<Component>();
		static List<Coroutine> sCoroutines = new List<Coroutine>();
		static List<Timer> sTimers = new List<Timer>();
		static List<Object> sDestroys = new List<Object>();
		static List<Component> sDeferred;

		/// <summary>Each line the engine reports as it happens: exceptions, opened URLs, device calls, errors.</summary>
		public static event Action<string> Output;

		/// <summary>The live objects of the scene (not prefabs, not destroyed), in creation order.</summary>
		public static IEnumerable<GameObject> Objects
		{
			get
			{
				foreach (GameObject aObject in sObjects.ToArray())
					if (aObject.IsLive) yield return aObject;
			}
		}

		public static void Report(string line)
		{
			if (Output != null) Output(line);
		}

		internal static void ReportException(Exception e)
		{
			Report("[exception] " + e.GetType().Name + ": " + e.Message + " " + FirstFrame(e));
		}

		static string FirstFrame(Exception e)
		{
			string aTrace = e.StackTrace ?? "";
			int aEnd = aTrace.IndexOf('\n');
			return (aEnd < 0 ? aTrace : aTrace.Substring(0, aEnd)).Trim();
		}

		public static void Reset()
		{
			foreach (GameObject aObject in sObjects) aObject.mDestroyed = true;
			sObjects.Clear();
			sComponents.Clear();
			sCoroutines.Clear();
			sTimers.Clear();
			sDestroys.Clear();
			sDeferred = null;
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			Application.OpenedURLs.Clear();
			Handheld.VibrateCount = 0;
			Android.Device.Calls.Clear();
			Android.Device.Paused = false;
			AudioListener.pause = false;
			AudioListener.volume = 1f;
			Screen.SetResolution(480, 800, true);
		}

		/// <summary>Builds a scene: Awake and OnEnable wait until the build is done, as in a scene load.</summary>
		public static void LoadScene(Action build)
		{
			sDeferred = new List<Component>();
			try
			{
				build();
			}
			finally
			{
				List<Component> aDeferred = sDeferred;
				sDeferred = null;
				foreach (Component aComponent in aDeferred) Wake(aComponent);
			}
		}

		/// <summary>Marks the object and its children as a prefab: it never runs, and Instantiate clones it.</summary>
		public static void MakePrefab(GameObject go)
		{
			go.mPrefab = true;
			foreach (Transform aChild in go.transform.Children()) MakePrefab(aChild.gameObject);
		}

		internal static void Register(GameObject go) { sObjects.Add(go); }

		internal static void OnComponentAdded(Component component)
		{
			sComponents.Add(component);
			if (sDeferred != null) sDeferred.Add(component);
			else Wake(component);
		}

		static bool Runs(Component component)
		{
			return component.IsAlive && !component.gameObject.mPrefab && component.gameObject.mActive;
		}

		/// <summary>Awake (once) and OnEnable for a component whose object is live and active.</summary>
		internal static void Wake(Component component)
		{
			MonoBehaviour aScript = component as MonoBehaviour;
			if (aScript == null || !Runs(aScript)) return;
			if (!aScript.mAwoken)
			{
				aScript.mAwoken = true;
				Messages.Send(aScript, "Awake", null);
			}
			if (aScript.enabled && aScript.IsAlive) Messages.Send(aScript, "OnEnable", null);
		}

		internal static void OnActiveChanged(GameObject go)
		{
			if (go.mPrefab || sDeferred != null) return;
			foreach (Component aComponent in go.mComponents.ToArray())
			{
				if (go.mActive && aComponent is Animation) ((Animation)aComponent).OnActivated();
				if (go.mActive) Wake(aComponent);
				else if (aComponent is MonoBehaviour && ((MonoBehaviour)aComponent).mAwoken)
				{
					StopCoroutines((MonoBehaviour)aComponent);
					if (((MonoBehaviour)aComponent).enabled) Messages.Send(aComponent, "OnDisable", null);
				}
			}
		}

		internal static void OnEnabledChanged(Behaviour behaviour)
		{
			MonoBehaviour aScript = behaviour as MonoBehaviour;
			if (aScript == null || !aScript.mAwoken || !Runs(aScript) || sDeferred != null) return;
			Messages.Send(aScript, aScript.enabled ? "OnEnable" : "OnDisable", null);
		}

		/// <summary>Sends OnApplicationPause(paused) to every running script, as the phone does on pause and resume.</summary>
		public static void ApplicationPause(bool paused)
		{
			Android.Device.Paused = paused;
			foreach (MonoBehaviour aScript in Scripts())
				if (aScript.mAwoken) Messages.Send(aScript, "OnApplicationPause", paused);
		}

		static List<MonoBehaviour> Scripts()
		{
			List<MonoBehaviour> aList = new List<MonoBehaviour>();
			foreach (Component aComponent in sComponents)
				if (aComponent is MonoBehaviour && Runs(aComponent) && ((MonoBehaviour)aComponent).enabled) aList.Add((MonoBehaviour)aComponent);
			return aList;
		}

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			Input.BeginFrame();
			foreach (MonoBehaviour aScript in Scripts())
			{
				if (aScript.mStarted || !aScript.mAwoken || !Runs(aScript) || !aScript.enabled) continue;
				aScript.mStarted = true;
				Messages.Send(aScript, "Start", null);
			}
			// No FixedUpdate is ever sent in this loop, unlike Unity.
			foreach (MonoBehaviour aScript in Scripts())
				if (aScript.mStarted && Runs(aScript) && aScript.enabled) Messages.Call(aScript, "Update", null);
			RunTimers();
			RunCoroutines();
			foreach (Component aComponent in sComponents.ToArray())
				if (aComponent is IAnimated && Runs(aComponent)) ((IAnimated)aComponent).Advance(Time.deltaTime);
			foreach (MonoBehaviour aScript in Scripts())
				if (aScript.mStarted && Runs(aScript) && aScript.enabled) Messages.Call(aScript, "LateUpdate", null);
			foreach (MonoBehaviour aScript in Scripts())
				if (aScript.mStarted && Runs(aScript) && aScript.enabled) Messages.Call(aScript, "OnGUI", null);
			RunDestroys();
			Time.Advance();
		}

		/// <summary>Runs frames for the given number of seconds of game time.</summary>
		public static void Run(float seconds)
		{
			float aEnd = Time.time + seconds - 0.0001f;
			while (Time.time < aEnd) Frame();
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			// The routine starts even when the owner's object is inactive, where Unity refuses to
			// start it and logs an error.
			Coroutine aCoroutine = new Coroutine();
			aCoroutine.mOwner = owner;
			aCoroutine.mStack.Push(routine);
			Step(aCoroutine);
			if (!aCoroutine.mDone) sCoroutines.Add(aCoroutine);
			return aCoroutine;
		}

		static void Step(Coroutine coroutine)
		{
			while (coroutine.mStack.Count > 0)
			{
				IEnumerator aTop = coroutine.mStack.Peek();
				bool aMoved;
				try
				{
					aMoved = aTop.MoveNext();
				}
				catch (Exception e)
				{
					ReportException(e);
					coroutine.mDone = true;
					return;
				}
				if (!aMoved)
				{
					coroutine.mStack.Pop();
					continue;
				}
				object aYield = aTop.Current;
				if (aYield is WaitForSeconds)
				{
					coroutine.mWakeTime = Time.time + ((WaitForSeconds)aYield).mSeconds;
					return;
				}
				if (aYield is Coroutine)
				{
					coroutine.mWaitFor = (Coroutine)aYield;
					return;
				}
				if (aYield is IEnumerator)
				{
					coroutine.mStack.Push((IEnumerator)aYield);
					continue;
				}
				coroutine.mWakeTime = Time.time + Time.deltaTime * 0.5f;
				return;
			}
			coroutine.mDone = true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine aCoroutine in sCoroutines.ToArray())
			{
				if (aCoroutine.mDone) continue;
				if (!aCoroutine.mOwner.IsAlive) { aCoroutine.mDone = true; continue; }
				if (aCoroutine.mWaitFor != null && !aCoroutine.mWaitFor.mDone) continue;
				if (aCoroutine.mWaitFor == null && Time.time < aCoroutine.mWakeTime) continue;
				aCoroutine.mWaitFor = null;
				Step(aCoroutine);
			}
			sCoroutines.RemoveAll(c => c.mDone);
		}

		/// <summary>Deactivating an object stops its scripts' coroutines.</summary>
		static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine aCoroutine in sCoroutines)
				if (aCoroutine.mOwner == owner) aCoroutine.mDone = true;
		}

		// Invoke timers

		internal static void Invoke(MonoBehaviour owner, string method, float time)
		{
			sTimers.Add(new Timer { Owner = owner, Method = method, Time = Time.time + time });
		}

		static void RunTimers()
		{
			foreach (Timer aTimer in sTimers.ToArray())
			{
				if (Time.time + 0.0001f < aTimer.Time) continue;
				sTimers.Remove(aTimer);
				if (aTimer.Owner.IsAlive) Messages.Send(aTimer.Owner, aTimer.Method, null);
			}
			sTimers.RemoveAll(t => !t.Owner.IsAlive);
		}

		// Destroy

		/// <summary>Destroy takes effect at the end of the frame.</summary>
		internal static void ScheduleDestroy(Object target)
		{
			sDestroys.Add(target);
		}

		static void RunDestroys()
		{
			Object[] aTargets = sDestroys.ToArray();
			sDestroys.Clear();
			foreach (Object aTarget in aTargets)
				if (aTarget) DestroyNow(aTarget);
		}

		internal static void DestroyNow(Object target)
		{
			GameObject aObject = target as GameObject;
			if (aObject == null)
			{
				Component aComponent = (Component)target;
				// Here and for whole objects below only OnDestroy is sent, while Unity first sends
				// OnDisable to enabled scripts on an active object.
				if (aComponent is MonoBehaviour && ((MonoBehaviour)aComponent).mAwoken) Messages.Send(aComponent, "OnDestroy", null);
				aComponent.mDestroyed = true;
				aComponent.gameObject.mComponents.Remove(aComponent);
				sComponents.Remove(aComponent);
				return;
			}
			foreach (Transform aChild in aObject.transform.Children()) DestroyNow(aChild.gameObject);
			foreach (Component aComponent in aObject.mComponents.ToArray())
				if (aComponent is MonoBehaviour && ((MonoBehaviour)aComponent).mAwoken) Messages.Send(aComponent, "OnDestroy", null);
			aObject.mDestroyed = true;
			foreach (Component aComponent in aObject.mComponents) sComponents.Remove(aComponent);
			if (aObject.transform.parent != null) aObject.transform.SetParent(null);
			sObjects.Remove(aObject);
		}
	}

	/// <summary>A component that the frame loop advances (animations).</summary>
	internal interface IAnimated
	{
		void Advance(float deltaTime);
	}
}
