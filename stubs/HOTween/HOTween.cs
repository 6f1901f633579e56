// Stand-in for the HOTween tweening library (Holoville.HOTween), written from the game's calls:
// tweens named fields and properties by reflection (float, int, Vector3, Color, relative values,
// a curved three-point path), with easing, delay, loops, time-scale-independent updates and
// OnUpdate, OnStepComplete and OnComplete callbacks; Kill, Rewind, Pause, Play and Shake.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}
}

namespace Holoville.HOTween.Plugins.Core
{
	public abstract class ABSTweenPlugin
	{
		internal abstract Vector3 Evaluate(float t);
		internal EaseType? ease;
	}
}

namespace Holoville.HOTween.Plugins
{
	public class PlugVector3Path : ABSTweenPlugin
	{
		private readonly Vector3[] path;
		private readonly PathType pathType;

		public PlugVector3Path(Vector3[] p_path, EaseType p_easeType, PathType p_pathType)
		{
			path = p_path;
			ease = p_easeType;
			pathType = p_pathType;
		}

		// A Catmull-Rom curve through the points when curved, straight segments otherwise.
		internal override Vector3 Evaluate(float t)
		{
			int segments = path.Length - 1;
			float scaled = Math.Min(t, 1f) * segments;
			int i = Math.Min((int)scaled, segments - 1);
			float u = scaled - i;
			Vector3 p1 = path[i];
			Vector3 p2 = path[i + 1];
			if(pathType == PathType.Linear)
				return Vector3.Lerp(p1, p2, u);
			Vector3 p0 = i > 0 ? path[i - 1] : p1;
			Vector3 p3 = i + 2 < path.Length ? path[i + 2] : p2;
			return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
				+ (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
		}
	}
}

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear, EaseInQuad, EaseOutQuad, EaseInOutQuad, EaseInCubic, EaseOutCubic, EaseInOutCubic, EaseInQuint,
		EaseInSine, EaseOutSine, EaseInOutSine, EaseInExpo, EaseOutExpo, EaseInOutExpo, EaseInCirc, EaseInBack,
		EaseOutBack, EaseOutBounce
	}

	public enum LoopType { Restart, Yoyo, YoyoInverse }

	public enum PathType { Linear, Curved }

	public enum UpdateType { Update, TimeScaleIndependentUpdate }

	public class TweenEvent {}

	public class TweenParms
	{
		internal sealed class PropSpec
		{
			internal string name;
			internal object value;
			internal bool relative;
			internal ABSTweenPlugin plugin;
		}

		internal readonly List<PropSpec> props = new List<PropSpec>();
		internal EaseType ease = EaseType.EaseOutQuad;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal string id;
		internal Holoville.HOTween.UpdateType updateType = Holoville.HOTween.UpdateType.Update;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal TweenDelegate.TweenCallback onUpdate;
		internal TweenDelegate.TweenCallback onStepComplete;

		public TweenParms Prop(string p_propName, object p_endVal) { return Prop(p_propName, p_endVal, false); }

		public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative)
		{
			props.Add(new PropSpec { name = p_propName, value = p_endVal, relative = p_isRelative });
			return this;
		}

		public TweenParms Prop(string p_propName, ABSTweenPlugin p_plugin)
		{
			props.Add(new PropSpec { name = p_propName, plugin = p_plugin });
			return this;
		}

		public TweenParms Ease(EaseType p_easeType) { ease = p_easeType; return this; }
		public TweenParms Delay(float p_delay) { delay = p_delay; return this; }
		public TweenParms Loops(int p_loops) { loops = p_loops; return this; }
		public TweenParms Loops(int p_loops, LoopType p_loopType) { loops = p_loops; loopType = p_loopType; return this; }
		public TweenParms Id(string p_id) { id = p_id; return this; }
		public TweenParms UpdateType(Holoville.HOTween.UpdateType p_updateType) { updateType = p_updateType; return this; }

		[OverloadResolutionPriority(1)]
		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }

		/// <summary>
		/// The extra parameters are never stored here, and the callback later gets an empty
		/// TweenEvent; HOTween keeps them and hands them back through the event's parms.
		/// </summary>
		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
		{
			onCompleteWParms = p_function;
			return this;
		}

		public TweenParms OnUpdate(TweenDelegate.TweenCallback p_function) { onUpdate = p_function; return this; }
		public TweenParms OnStepComplete(TweenDelegate.TweenCallback p_function) { onStepComplete = p_function; return this; }
	}

	public abstract class ABSTweenComponent
	{
		internal bool killed;
		internal bool paused;

		// Stops at once, without callbacks.
		public void Kill() { killed = true; }
	}

	public class Tweener : ABSTweenComponent
	{
		private sealed class Channel
		{
			internal MemberInfo member;
			internal TweenParms.PropSpec spec;
			internal object start;
			internal object end;
		}

		internal readonly object target;
		private readonly float duration;
		internal readonly TweenParms parms;
		private readonly List<Channel> channels = new List<Channel>();
		private readonly float shakeAmplitude = -1f;
		private float elapsed;
		private int loopsDone;
		private bool started;

		internal Tweener(object target, float duration, TweenParms parms, float shakeAmplitude)
		{
			this.target = target;
			this.duration = duration;
			this.parms = parms;
			this.shakeAmplitude = shakeAmplitude;
		}

		internal bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

		private void Begin()
		{
			started = true;
			foreach(TweenParms.PropSpec spec in parms.props)
			{
				MemberInfo member = (MemberInfo)target.GetType().GetProperty(spec.name, BindingFlags.Instance | BindingFlags.Public)
					?? target.GetType().GetField(spec.name, BindingFlags.Instance | BindingFlags.Public);
				if(member == null)
					throw new MissingMemberException(target.GetType().Name, spec.name);
				object start = Get(member);
				object end = spec.plugin != null || shakeAmplitude >= 0f ? start : spec.relative ? Add(start, spec.value) : spec.value;
				channels.Add(new Channel { member = member, spec = spec, start = start, end = end });
			}
		}

		private object Get(MemberInfo m) { return m is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)m).GetValue(target); }

		private void Set(MemberInfo m, object value)
		{
			if(m is PropertyInfo p)
				p.SetValue(target, value);
			else
				((FieldInfo)m).SetValue(target, value);
		}

		// Advances by dt; returns false once done.
		internal bool Advance(float dt)
		{
			elapsed += dt;
			if(elapsed < parms.delay)
				return true;
			if(!started)
				Begin();
			float t = duration <= 0f ? 1f : Math.Min(1f, (elapsed - parms.delay) / duration);
			bool backwards = parms.loopType != LoopType.Restart && loopsDone % 2 == 1;
			Apply(backwards ? 1f - t : t);
			parms.onUpdate?.Invoke();
			if(killed || t < 1f)
				return !killed;
			loopsDone++;
			parms.onStepComplete?.Invoke();
			if(parms.loops >= 0 && loopsDone >= Math.Max(1, parms.loops))
			{
				killed = true;
				parms.onComplete?.Invoke();
				parms.onCompleteWParms?.Invoke(new TweenEvent());
				return false;
			}
			elapsed = parms.delay;
			return !killed;
		}

		private void Apply(float t)
		{
			foreach(Channel c in channels)
			{
				if(c.spec.plugin != null)
				{
					Set(c.member, c.spec.plugin.Evaluate(Ease(c.spec.plugin.ease ?? parms.ease, t)));
					continue;
				}
				if(shakeAmplitude >= 0f)
				{
					// Random offsets within the given strength, fading out and ending at the start.
					Vector3 s = (Vector3)c.spec.value * (1f - t);
					Set(c.member, t >= 1f ? c.start : (Vector3)c.start + new Vector3(UnityEngine.Random.Range(-s.x, s.x),
						UnityEngine.Random.Range(-s.y, s.y), UnityEngine.Random.Range(-s.z, s.z)));
					continue;
				}
				Set(c.member, Lerp(c.start, c.end, Ease(parms.ease, t)));
			}
		}

		internal void Rewind()
		{
			if(!started)
				return;
			foreach(Channel c in channels)
				Set(c.member, c.start);
			elapsed = 0f;
			loopsDone = 0;
			paused = true;
		}

		private static object Add(object a, object b)
		{
			if(a is float fa)
				return fa + System.Convert.ToSingle(b);
			if(a is int ia)
				return ia + System.Convert.ToInt32(b);
			if(a is Vector3 va)
				return va + (Vector3)b;
			if(a is Color ca)
				return ca + (Color)b;
			throw new NotSupportedException("Cannot tween " + a.GetType().Name);
		}

		private static object Lerp(object a, object b, float t)
		{
			if(a is float fa)
				return fa + (System.Convert.ToSingle(b) - fa) * t;
			if(a is int ia)
				return (int)Math.Round(ia + (System.Convert.ToInt32(b) - ia) * t);
			if(a is Vector3 va)
				return va + ((Vector3)b - va) * t;
			if(a is Color ca)
				return ca + ((Color)b - ca) * t;
			throw new NotSupportedException("Cannot tween " + a.GetType().Name);
		}

		private static float Ease(EaseType ease, float t)
		{
			switch(ease)
			{
				case EaseType.Linear: return t;
				case EaseType.EaseInQuad: return t * t;
				case EaseType.EaseOutQuad: return t * (2f - t);
				case EaseType.EaseInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
				case EaseType.EaseInCubic: return t * t * t;
				case EaseType.EaseOutCubic: return 1f - (float)Math.Pow(1f - t, 3);
				case EaseType.EaseInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(2f - 2f * t, 3) / 2f;
				case EaseType.EaseInQuint: return (float)Math.Pow(t, 5);
				case EaseType.EaseInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case EaseType.EaseOutSine: return (float)Math.Sin(t * Math.PI / 2);
				case EaseType.EaseInOutSine: return (1f - (float)Math.Cos(t * Math.PI)) / 2f;
				case EaseType.EaseInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
				case EaseType.EaseOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
				case EaseType.EaseInOutExpo:
					return t <= 0f ? 0f : t >= 1f ? 1f : t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
				case EaseType.EaseInCirc: return 1f - (float)Math.Sqrt(1f - t * t);
				case EaseType.EaseInBack: return 2.70158f * t * t * t - 1.70158f * t * t;
				case EaseType.EaseOutBack: return 1f + 2.70158f * (float)Math.Pow(t - 1f, 3) + 1.70158f * (float)Math.Pow(t - 1f, 2);
				default:
					// EaseOutBounce
					if(t < 1f / 2.75f)
						return 7.5625f * t * t;
					if(t < 2f / 2.75f)
						return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
					if(t < 2.5f / 2.75f)
						return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
					return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
			}
		}
	}

	public static class HOTween
	{
		// Tweens advance once a frame from a hidden object that survives scene loads.
		private sealed class Driver : MonoBehaviour
		{
			void Update() { HOTween.Update(); }
		}

		private static readonly List<Tweener> tweens = new List<Tweener>();
		private static Driver driver;

		private static Tweener Add(Tweener tweener)
		{
			if(driver == null)
			{
				// A missing driver means a fresh engine, so older tweens are gone with it.
				tweens.Clear();
				GameObject go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				driver = go.AddComponent<Driver>();
			}
			tweens.Add(tweener);
			return tweener;
		}

		private static void Update()
		{
			foreach(Tweener t in tweens.ToList())
			{
				if(t.killed || t.TargetGone)
				{
					tweens.Remove(t);
					continue;
				}
				if(t.paused)
					continue;
				float dt = t.parms.updateType == UpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
				try
				{
					if(!t.Advance(dt))
						tweens.Remove(t);
				}
				catch(Exception e)
				{
					tweens.Remove(t);
					Engine.Report(e);
				}
			}
		}

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			return Add(new Tweener(p_target, p_duration, p_parms, -1f));
		}

		public static Tweener Shake(object p_target, float p_duration, TweenParms p_parms, float p_shakeAmplitude = 0.1f, float p_shakePeriod = 0.12f)
		{
			return Add(new Tweener(p_target, p_duration, p_parms, p_shakeAmplitude));
		}

		private static int Each(Func<Tweener, bool> match, Action<Tweener> action)
		{
			List<Tweener> found = tweens.Where(t => !t.killed && match(t)).ToList();
			found.ForEach(action);
			return found.Count;
		}

		public static int Kill(object p_target) { return Each(t => Equals(t.target, p_target), t => t.Kill()); }
		public static int Kill(Tweener p_tweener) { return Each(t => t == p_tweener, t => t.Kill()); }
		public static int Kill(string p_id) { return Each(t => t.parms.id == p_id, t => t.Kill()); }
		public static int Pause() { return Each(t => true, t => t.paused = true); }
		public static int Pause(string p_id) { return Each(t => t.parms.id == p_id, t => t.paused = true); }
		public static int Play() { return Each(t => true, t => t.paused = false); }
		public static int Play(string p_id) { return Each(t => t.parms.id == p_id, t => t.paused = false); }
		public static int Rewind(Tweener p_tweener) { return Each(t => t == p_tweener, t => t.Rewind()); }
	}
}
