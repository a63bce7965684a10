// Stand-in for the game engine's built-in components: Renderer and Material, colliders with the
// orthographic Camera and Physics.Raycast, audio, particle emitter, and the legacy Animation with
// clips whose position curves move the object and whose events are sent to it as messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class Material
	{
		[SerializeField] List<string> mNames = new List<string>();
		[SerializeField] List<Color> mColors = new List<Color>();
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string propertyName, Color color)
		{
			int aIndex = mNames.IndexOf(propertyName);
			if (aIndex < 0) { mNames.Add(propertyName); mColors.Add(color); }
			else mColors[aIndex] = color;
		}
		public Color GetColor(string propertyName)
		{
			int aIndex = mNames.IndexOf(propertyName);
			return aIndex < 0 ? Color.white : mColors[aIndex];
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		[SerializeField] Material mMaterial;
		public Material material
		{
			// With no material set, this makes an empty one whose colors all read white; Unity's
			// getter instead gives the renderer its own copy of its shared material.
			get { if (mMaterial == null) mMaterial = new Material(); return mMaterial; }
			set { mMaterial = value; }
		}
	}

	public class TrailRenderer : Renderer
	{
		public float startWidth, endWidth;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.MaxValue, -1); }
		/// <summary>Hits the nearest (smallest z) enabled box of an active object that holds the ray's x,y; layers are ignored.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool aFound = false;
			foreach (GameObject aObject in Engine.Objects)
			{
				if (!aObject.active) continue;
				foreach (BoxCollider aBox in aObject.GetComponents<BoxCollider>())
				{
					if (!aBox.enabled) continue;
					Vector3 aScale = aBox.transform.lossyScale;
					Vector3 aCenter = aBox.transform.TransformPoint(aBox.center);
					Vector3 aHalf = Vector3.Scale(aScale, aBox.size) * 0.5f;
					aHalf = new Vector3(Math.Abs(aHalf.x), Math.Abs(aHalf.y), Math.Abs(aHalf.z));
					if (Math.Abs(ray.origin.x - aCenter.x) > aHalf.x || Math.Abs(ray.origin.y - aCenter.y) > aHalf.y) continue;
					float aFront = aCenter.z - aHalf.z;
					// ray.direction is never read: every ray runs along +z, and a box whose front
					// lies behind the origin still hits with a negative distance, while Unity
					// casts only forward along direction.
					float aDistance = aFront - ray.origin.z;
					if (aDistance > distance || (aFound && aFront >= hitInfo.point.z)) continue;
					aFound = true;
					hitInfo.collider = aBox;
					hitInfo.point = new Vector3(ray.origin.x, ray.origin.y, aFront);
					hitInfo.distance = aDistance;
				}
			}
			return aFound;
		}
	}

	/// <summary>An orthographic camera looking along +z from its position; one world unit is 2*orthographicSize/Screen.height pixels.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 400f;

		public static Camera main
		{
			get
			{
				Camera aFirst = null;
				foreach (Camera aCamera in Object.FindObjectsOfType<Camera>())
				{
					if (aCamera.tag == "MainCamera") return aCamera;
					if (aFirst == null) aFirst = aCamera;
				}
				// With no camera tagged MainCamera this falls back to the first camera found,
				// where Unity returns null.
				return aFirst;
			}
		}
		public static Camera mainCamera { get { return main; } }

		float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 aCamera = transform.position;
			return new Vector3(aCamera.x + (position.x - Screen.width / 2f) * UnitsPerPixel, aCamera.y + (position.y - Screen.height / 2f) * UnitsPerPixel, aCamera.z + position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 aCamera = transform.position;
			return new Vector3((position.x - aCamera.x) / UnitsPerPixel + Screen.width / 2f, (position.y - aCamera.y) / UnitsPerPixel + Screen.height / 2f, position.z - aCamera.z);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 aOrigin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0));
			return new Ray(aOrigin, Vector3.forward);
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		public AudioVelocityUpdateMode velocityUpdateMode;
		/// <summary>Whether the clip is playing (set by Play, cleared by Stop).</summary>
		public bool isPlaying { get; private set; }
		/// <summary>The one-shot effects played on this source, in order.</summary>
		public List<AudioClip> PlayedOneShots = new List<AudioClip>();
		/// <summary>
		/// isPlaying stays true until Stop, while in Unity it turns false by itself when a
		/// non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { PlayedOneShots.Add(clip); }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
		public static float volume = 1f;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minEnergy, maxEnergy;
		public Vector3 rndVelocity, worldVelocity;
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	/// <summary>A curve through two keys: linear between them, flat outside.</summary>
	public class AnimationCurve
	{
		float mTimeStart, mValueStart, mTimeEnd, mValueEnd;

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			AnimationCurve aCurve = new AnimationCurve();
			aCurve.mTimeStart = timeStart;
			aCurve.mValueStart = valueStart;
			aCurve.mTimeEnd = timeEnd;
			aCurve.mValueEnd = valueEnd;
			return aCurve;
		}

		public float Evaluate(float time)
		{
			float aT = mTimeEnd > mTimeStart ? Mathf.Clamp01((time - mTimeStart) / (mTimeEnd - mTimeStart)) : 1f;
			return mValueStart + (mValueEnd - mValueStart) * aT;
		}
	}

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
		[SerializeField] List<AnimationEvent> mEvents = new List<AnimationEvent>();
		class Binding { public string Path; public char Axis; public AnimationCurve Curve; }
		List<Binding> mBindings = new List<Binding>();
		public void AddEvent(AnimationEvent evt) { mEvents.Add(evt); }
		internal List<AnimationEvent> Events { get { return mEvents; } }

		/// <summary>Animates a Transform's "localPosition.x", ".y" or ".z" of the object at relativePath ("" for the animated object itself).</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			// The type and all of propertyName but its last letter are ignored, so any property
			// drives a localPosition axis (any last letter but x or y means z); Unity animates the
			// named property.
			mBindings.Add(new Binding { Path = relativePath, Axis = propertyName[propertyName.Length - 1], Curve = curve });
		}

		/// <summary>Puts the curves' values at time onto the objects they animate.</summary>
		internal void Sample(GameObject target, float time)
		{
			foreach (Binding aBinding in mBindings)
			{
				Transform aTransform = aBinding.Path == "" ? target.transform : target.transform.Find(aBinding.Path);
				if (aTransform == null) continue;
				Vector3 aPosition = aTransform.localPosition;
				float aValue = aBinding.Curve.Evaluate(time);
				if (aBinding.Axis == 'x') aPosition.x = aValue;
				else if (aBinding.Axis == 'y') aPosition.y = aValue;
				else aPosition.z = aValue;
				aTransform.localPosition = aPosition;
			}
		}
	}

	/// <summary>Plays one clip at a time: advances it each frame and sends its events, stopping at its end unless it loops.</summary>
	[Serializable]
	internal class ClipPlayer
	{
		internal AnimationClip mClip;
		internal float mTime;

		internal bool IsPlaying { get { return mClip != null; } }

		internal void Play(AnimationClip clip) { mClip = clip; mTime = 0f; }
		internal void Stop() { mClip = null; }

		internal void Advance(float deltaTime, GameObject target)
		{
			AnimationClip aClip = mClip;
			if (aClip == null) return;
			float aFrom = mTime, aTo = mTime + deltaTime;
			mTime = aTo;
			bool aEnded = aTo >= aClip.length;
			aClip.Sample(target, Mathf.Min(aTo, aClip.length));
			foreach (AnimationEvent aEvent in aClip.Events.ToArray())
			{
				if (mClip != aClip) return;
				bool aDue = aEvent.time >= aFrom && (aEvent.time < aTo || (aEnded && aEvent.time <= aClip.length));
				if (!aDue) continue;
				// The AnimationEvent itself is always the argument; Unity passes the event's
				// string, float, int or object parameter to match the receiver's parameter type.
				target.SendMessage(aEvent.functionName, aEvent);
			}
			if (mClip != aClip || !aEnded) return;
			if (aClip.wrapMode == WrapMode.Loop && aClip.length > 0) mTime = aTo - aClip.length;
			else mClip = null;
		}
	}

	public class Animation : Behaviour, IAnimated
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		[SerializeField] List<AnimationClip> mClips = new List<AnimationClip>();
		[SerializeField] List<string> mNames = new List<string>();
		ClipPlayer mPlayer = new ClipPlayer();
		bool mAutoPlayed;

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			mClips.Add(clip);
			mNames.Add(newName);
			if (this.clip == null) this.clip = clip;
		}

		AnimationClip Find(string name)
		{
			int aIndex = mNames.LastIndexOf(name);
			return aIndex < 0 ? null : mClips[aIndex];
		}

		public bool isPlaying { get { return mPlayer.IsPlaying; } }
		public bool IsPlaying(string name) { return mPlayer.IsPlaying && mPlayer.mClip == Find(name); }

		public bool Play() { return Play(clip); }
		public bool Play(string animation) { return Play(Find(animation)); }
		bool Play(AnimationClip iClip)
		{
			mAutoPlayed = true;
			if (iClip == null) return false;
			mPlayer.Play(iClip);
			return true;
		}
		/// <summary>
		/// Unlike Unity, no weights blend: the clip restarts from time 0 and replaces the one
		/// playing.
		/// </summary>
		public void Blend(string animation) { Play(animation); }
		public void Stop() { mPlayer.Stop(); }

		/// <summary>The default clip plays again each time the object becomes active.</summary>
		internal void OnActivated() { mAutoPlayed = false; }

		void IAnimated.Advance(float deltaTime)
		{
			if (!enabled) return;
			if (!mAutoPlayed && playAutomatically && clip != null) Play();
			mAutoPlayed = true;
			mPlayer.Advance(deltaTime, gameObject);
		}
	}
}
