/*** Stand-in for Unity (UnityEngine): animations, sounds and renderers, as far as the scripts see them; nothing is drawn or heard ***/
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
	}

	public class AnimationState
	{
		public string name;
		public float speed = 1f;
		internal AnimationClip clip;
		public float length { get { return clip.length; } }
	}

	/*** plays what was cross-faded last; enumerates its states in the order they were added ***/
	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		string playing;

		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

		public void AddClip(AnimationClip clip, string newName) { states.Add(new AnimationState { name = newName, clip = clip }); }
		public AnimationClip GetClip(string name) { return this[name] == null ? null : this[name].clip; }
		public void CrossFade(string animation) { if (this[animation] != null) playing = animation; }
		public bool IsPlaying(string name) { return playing == name; }
		public IEnumerator GetEnumerator() { return states.GetEnumerator(); }

		internal override void Cloned() { states = states.ConvertAll(s => new AnimationState { name = s.name, clip = s.clip, speed = s.speed }); }
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	/*** plays until its clip ends, or for good when it loops ***/
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public AudioRolloffMode rolloffMode;
		bool playing;
		float startTime;

		public bool isPlaying { get { return playing && (loop || clip == null || Time.time - startTime < clip.length); } }

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public void Stop() { playing = false; }
	}

	/*** with no camera, a renderer counts as seen while it is enabled and its object active ***/
	public class Renderer : Component
	{
		public bool enabled = true;
		internal bool seen;
		public bool isVisible { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
	}
}
