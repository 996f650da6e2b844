// Stand-in for the legacy UnityEngine.Animation, AnimationState, AnimationClip and WrapMode: a clip timer, nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2
	}

	// A clip is its length and wrap mode; scene builders make them with EngineDriver.Clip, as the
	// imported animation assets would give them.
	public sealed class AnimationClip : Object
	{
		public float length { get; internal set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	// A state plays until its clip's length has passed, unless it loops.
	public sealed class AnimationState
	{
		internal bool playing;
		internal float time;

		internal AnimationState(AnimationClip clip)
		{
			this.clip = clip;
			wrapMode = clip.wrapMode;
		}

		public AnimationClip clip { get; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float normalizedTime { get { return time / clip.length; } }

		public static implicit operator bool(AnimationState state) { return (object)state != null; }
	}

	public sealed class Animation : Behaviour
	{
		[NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		[NonSerialized] readonly Queue<string> queued = new Queue<string>();
		readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

		public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }

		/// <summary>
		/// An unknown name gets a new one-second state here; the engine gives null.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(name, out state))
				{
					AnimationClip clip;
					states[name] = state = new AnimationState(clips.TryGetValue(name, out clip) ? clip : new AnimationClip());
				}
				return state;
			}
		}

		public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.playing) return true; return false; } }
		public bool IsPlaying(string name) { return this[name].playing; }

		public bool Play(string name)
		{
			foreach (AnimationState s in states.Values)
				s.playing = false;
			queued.Clear();
			Blend(name);
			return true;
		}

		/// <summary>
		/// fadeLength is ignored: the clip starts at once and the others stop, where the engine
		/// fades over that time.
		/// </summary>
		public void CrossFade(string name, float fadeLength = 0.3f) { Play(name); }

		/// <summary>
		/// No weights: the state starts and others keep playing; the engine blends by weight.
		/// </summary>
		public void Blend(string name)
		{
			AnimationState state = this[name];
			if (!state.playing)
				state.time = 0f;
			state.playing = true;
		}

		public AnimationState PlayQueued(string name)
		{
			if (isPlaying)
				queued.Enqueue(name);
			else
				Play(name);
			return this[name];
		}

		public AnimationState CrossFadeQueued(string name, float fadeLength = 0.3f) { return PlayQueued(name); }
		public void Rewind(string name) { this[name].time = 0f; }
		public void Stop(string name) { this[name].playing = false; }

		internal void Tick(float deltaTime)
		{
			foreach (AnimationState s in states.Values)
			{
				if (!s.playing)
					continue;
				s.time += deltaTime * s.speed;
				if (s.wrapMode != WrapMode.Loop && s.time >= s.clip.length)
				{
					s.playing = false;
					s.time = 0f;
				}
			}
			if (!isPlaying && queued.Count > 0)
				Blend(queued.Dequeue());
		}
	}
}
