// Stand-in for 2D Toolkit (tk2d), written from the game's calls: sprites hold their data (sprite
// name and id in a collection, colour, scale, flips and the game's own gradient members) over a
// renderer with bounds; the animator plays clips, fires AnimationEventTriggered on event frames and
// AnimationCompleted when a clip that does not loop ends. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public List<string> spriteNames = new List<string>();

	// Ids follow the order of the list; a name not listed yet is added, since the art is blank.
	internal int IdOf(string spriteName)
	{
		if(!spriteNames.Contains(spriteName))
			spriteNames.Add(spriteName);
		return spriteNames.IndexOf(spriteName);
	}
}

public class tk2dSpriteDefinition
{
	public string name;
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	// Sprites with no collection share one list of names.
	private static readonly List<string> looseNames = new List<string>();

	[SerializeField]
	private tk2dSpriteCollectionData collection;
	public string spriteName = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public bool FlipX;
	public bool FlipY;
	// The game's own two-value brightness gradient.
	public bool GradientMode;
	public bool AlphaMode;
	public bool Vertical;
	public float SourceValue;
	public float DestValue;

	public tk2dSpriteCollectionData Collection { get { return collection; } }

	public int spriteId
	{
		get
		{
			if(collection != null)
				return collection.IdOf(spriteName);
			if(!looseNames.Contains(spriteName))
				looseNames.Add(spriteName);
			return looseNames.IndexOf(spriteName);
		}
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef() { return new tk2dSpriteDefinition { name = spriteName }; }

	public bool SetSprite(string name)
	{
		spriteName = name;
		return true;
	}

	public void SetSprite(int newSpriteId)
	{
		List<string> names = collection != null ? collection.spriteNames : looseNames;
		if(newSpriteId >= 0 && newSpriteId < names.Count)
			spriteName = names[newSpriteId];
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		SetSprite(newSpriteId);
	}
}

public class tk2dSprite : tk2dBaseSprite {}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
}

public class tk2dUIProgressBar : MonoBehaviour
{
	public float Value;
}

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public string eventInfo = "";
	public bool triggerEvent;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once }

	public string name = "";
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];

	public tk2dSpriteAnimationFrame GetFrame(int frame) { return frames[frame]; }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
	public string defaultClip = "";
	public bool playAutomatically;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	private tk2dSpriteAnimationClip current;
	private float clipTime;
	private float clipFps;
	private int lastFrame = -1;
	private bool playing;
	private bool paused;

	public tk2dSpriteAnimationClip CurrentClip { get { return current; } }

	void Start()
	{
		if(playAutomatically)
			Play();
	}

	public tk2dSpriteAnimationClip GetClipByName(string name) { return clips.FirstOrDefault(c => c.name == name); }

	public bool IsPlaying(string name) { return playing && current != null && current.name == name; }

	public void Play() { Play(GetClipByName(defaultClip) ?? clips.FirstOrDefault()); }

	public void Play(string name) { Play(GetClipByName(name)); }

	// Playing the clip that already plays goes on with it.
	public void Play(tk2dSpriteAnimationClip clip)
	{
		if(clip != null && playing && current == clip)
			return;
		Play(clip, 0f, clip == null ? 0f : clip.fps);
	}

	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
	{
		if(clip == null)
			return;
		current = clip;
		clipFps = overrideFps > 0f ? overrideFps : clip.fps;
		clipTime = clipStartTime;
		lastFrame = -1;
		playing = true;
		paused = false;
	}

	public void PlayFrom(tk2dSpriteAnimationClip clip, float clipStartTime) { Play(clip, clipStartTime, clip == null ? 0f : clip.fps); }

	public void Stop() { playing = false; }
	public void Pause() { paused = true; }
	public void Resume() { paused = false; }

	void Update()
	{
		if(!playing || paused || current == null)
			return;
		tk2dSpriteAnimationClip clip = current;
		int count = Math.Max(1, clip.frames.Length);
		clipTime += Time.deltaTime;
		int frame = (int)(clipTime * clipFps);
		bool ended = clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && frame >= count;
		for(int f = lastFrame + 1; f <= Math.Min(frame, ended ? count - 1 : frame); f++)
		{
			int index = f % count;
			if(index < clip.frames.Length && clip.frames[index].triggerEvent && AnimationEventTriggered != null)
				AnimationEventTriggered(this, clip, index);
			if(current != clip)
				return;
		}
		lastFrame = frame;
		if(ended)
		{
			playing = false;
			// Read fresh: a handler may set a new one and play again from inside.
			if(AnimationCompleted != null)
				AnimationCompleted(this, clip);
		}
	}
}
