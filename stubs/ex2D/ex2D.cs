// Stand-in for the ex2D sprite plug-in: sprites, sprite fonts, borders, the soft clip and sprite
// animations (clips by name with a length and end events, played like the engine's animations).
using System.Collections.Generic;
using UnityEngine;

// The plug-in's namespaces, which the scripts name in their usings.
namespace ex { static class Namespace { } }
namespace ex2D { static class Namespace { } }
namespace ex2D.Detail { static class Namespace { } }

[RequireComponent(typeof(Renderer))]
public class exSpriteBase : MonoBehaviour
{
	public Color color = Color.white;
	public Vector2 scale = Vector2.one;
	public Camera renderCamera;
}

public class exSprite : exSpriteBase
{
	public bool customSize;
	public float width;
	public float height;
}

public class exSpriteFont : exSpriteBase
{
	public string text = "";
}

public class exSpriteBorder : exSpriteBase
{
	public float width;
	public float height;
}

public class exSoftClip : MonoBehaviour
{
	/// <summary>Rebuilds the clipped list after the scroll view's children changed; nothing is drawn here, so nothing to do.</summary>
	public void UpdateClipList() { }
}

public class exSpriteAnimation : MonoBehaviour, IAnimated
{
	[SerializeField] List<AnimationClip> mClips = new List<AnimationClip>();
	ClipPlayer mPlayer = new ClipPlayer();
	string mLast;

	/// <summary>Adds a clip (the first one is the default) whose events are sent to this object.</summary>
	public void AddClip(string name, float length, params AnimationEvent[] events)
	{
		AnimationClip aClip = new AnimationClip();
		aClip.name = name;
		aClip.length = length;
		foreach (AnimationEvent aEvent in events) aClip.AddEvent(aEvent);
		mClips.Add(aClip);
	}

	AnimationClip Find(string name)
	{
		foreach (AnimationClip aClip in mClips)
			if (aClip.name == name) return aClip;
		return null;
	}

	public void Play(string name)
	{
		AnimationClip aClip = Find(name);
		if (aClip != null) { mPlayer.Play(aClip); mLast = name; }
	}
	public void PlayDefault() { if (mClips.Count > 0) Play(mClips[0].name); }
	public void Stop() { mPlayer.Stop(); }
	public bool IsPlaying(string name) { return mPlayer.IsPlaying && mPlayer.mClip.name == name; }
	/// <summary>The clip playing now, or the last one started (null before any).</summary>
	public string CurrentClip { get { return mLast; } }

	void IAnimated.Advance(float deltaTime)
	{
		if (enabled) mPlayer.Advance(deltaTime, gameObject);
	}
}
