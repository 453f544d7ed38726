// Stand-in: a small working replacement of DG.Tweening for running the game without Unity; only what the game calls.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>
	/// Holds only six of DOTween's eases. Any value without its own case, OutQuad included, uses
	/// t*(2-t).
	/// </summary>
	public enum Ease { Linear, InQuad, OutQuad, InOutQuad, OutExpo, OutBack }

	public enum LoopType { Restart, Yoyo, Incremental }

	public abstract class Tween
	{
		internal object id, target;
		internal float elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal AnimationCurve curve;
		internal bool unscaled, nested, killed, done;
		internal TweenCallback onComplete;

		internal abstract float Duration { get; }
		internal abstract void Render(int loop, float f);
		internal virtual bool Dead() => target is UnityEngine.Object o && o == null;

		internal float Full => Duration <= 0 ? 0 : loops < 0 ? float.PositiveInfinity : Duration * loops;

		internal float Eased(float t)
		{
			if (curve != null) return curve.Evaluate(t);
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
				case Ease.OutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
				case Ease.OutBack: t -= 1; return 1 + 2.70158f * t * t * t + 1.70158f * t * t;
				default: return t * (2 - t);
			}
		}

		// Positions the tween at a time from its start, loops included.
		internal void Goto(float time)
		{
			float d = Duration;
			if (d <= 0 || time >= Full) Render(loops < 0 ? 0 : Math.Max(loops - 1, 0), 1);
			else
			{
				int loop = (int)(time / d);
				Render(loop, time / d - loop);
			}
		}

		internal void Complete()
		{
			done = true;
			Goto(Full);
			onComplete?.Invoke();
		}

		internal void Kill()
		{
			killed = true;
			DOTween.tweens.Remove(this);
		}
	}

	public class Tweener : Tween
	{
		readonly float duration;
		readonly Func<Action<float>> begin;
		Action<float> apply;

		internal Tweener(object target, float duration, Func<Action<float>> begin)
		{
			this.target = target;
			this.duration = duration;
			this.begin = begin;
		}

		internal override float Duration => duration;

		internal override void Render(int loop, float f)
		{
			if (apply == null) apply = begin();
			// Incremental renders like Restart here, whereas in DOTween each Incremental loop
			// starts from where the previous one ended.
			apply(Eased(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - f : f));
		}
	}

	public class Sequence : Tween
	{
		class Item { public float start, end; public Tween tween; public TweenCallback callback; public bool done; }

		readonly List<Item> items = new List<Item>();
		float end;
		int lastLoop;

		internal Sequence() { ease = Ease.Linear; }

		internal override float Duration => end;

		internal override bool Dead()
		{
			if (base.Dead()) return true;
			foreach (var i in items)
				if (!i.done && i.tween != null && i.tween.Dead()) return true;
			return false;
		}

		void Add(Item item)
		{
			int at = items.Count;
			while (at > 0 && items[at - 1].end > item.end) at--;
			items.Insert(at, item);
			end = Math.Max(end, item.end);
		}

		public Sequence Append(Tween t) => Insert(end, t);

		public Sequence AppendInterval(float interval)
		{
			end += interval;
			return this;
		}

		public Sequence Insert(float atPosition, Tween t)
		{
			t.nested = true;
			DOTween.tweens.Remove(t);
			Add(new Item { start = atPosition, end = atPosition + (t.loops < 0 ? t.Duration : t.Full), tween = t });
			return this;
		}

		public Sequence InsertCallback(float atPosition, TweenCallback callback)
		{
			Add(new Item { start = atPosition, end = atPosition, callback = callback });
			return this;
		}

		internal override void Render(int loop, float f)
		{
			if (loop != lastLoop)
			{
				lastLoop = loop;
				foreach (var i in items) i.done = false;
			}
			float s = f * end;
			for (int n = 0; n < items.Count && !killed; n++)
			{
				var i = items[n];
				if (i.done || i.start > s) continue;
				i.tween?.Goto(s - i.start);
				if (s < i.end) continue;
				i.done = true;
				if (i.tween != null) i.tween.onComplete?.Invoke();
				else i.callback?.Invoke();
			}
		}

		internal void KillChildren()
		{
			foreach (var i in items)
			{
				if (i.tween == null) continue;
				i.tween.killed = true;
				(i.tween as Sequence)?.KillChildren();
			}
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		static Driver driver;

		internal static T Add<T>(T t) where T : Tween
		{
			if (driver == null)
			{
				tweens.Clear();
				var go = new GameObject("[DOTween]");
				driver = go.AddComponent<Driver>();
				UnityEngine.Object.DontDestroyOnLoad(go);
			}
			tweens.Add(t);
			return t;
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => Float(null, () => getter(), v => setter(v), endValue, duration);

		// A float from its value when the tween starts to endValue.
		internal static Tweener Float(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			return Add(new Tweener(target, duration, () =>
			{
				float a = getter();
				return e => setter(a + (endValue - a) * e);
			}));
		}

		public static Sequence Sequence() => Add(new Sequence());

		public static int Kill(object targetOrId, bool complete = false)
		{
			return KillWhere(t => Equals(t.id, targetOrId) || Equals(t.target, targetOrId), targetOrId, complete);
		}

		internal static int KillWhere(Func<Tween, bool> match, object key, bool complete)
		{
			if (key == null) return 0;
			int count = 0;
			foreach (var t in tweens.ToArray())
			{
				if (t.killed || !match(t)) continue;
				if (complete && !t.done && t.loops >= 0) t.Complete();
				t.Kill();
				(t as Sequence)?.KillChildren();
				count++;
			}
			return count;
		}

		public static bool IsTweening(object targetOrId)
		{
			if (targetOrId == null) return false;
			foreach (var t in tweens)
				if (!t.killed && !t.done && (Equals(t.id, targetOrId) || Equals(t.target, targetOrId))) return true;
			return false;
		}

		internal static void Tick(Driver from)
		{
			if (from != driver) return;
			Exception error = null;
			foreach (var t in tweens.ToArray())
			{
				if (t.killed || t.nested) continue;
				try
				{
					if (t.Dead())
					{
						t.Kill();
						(t as Sequence)?.KillChildren();
						continue;
					}
					t.elapsed += t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
					if (t.elapsed < t.Full) t.Goto(t.elapsed);
					else if (!t.done) t.Complete();
					if (t.done) t.Kill();
				}
				catch (Exception e)
				{
					error ??= e;
					t.Kill();
					(t as Sequence)?.KillChildren();
				}
			}
			// The pass ends first, then the engine reports the error.
			if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
		}
	}

	sealed class Driver : MonoBehaviour
	{
		void Update() => DOTween.Tick(this);
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			t.curve = null;
			return t;
		}

		public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
		{
			t.curve = curve;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
			t.loopType = loopType;
			return t;
		}

		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			t.unscaled = isIndependentUpdate;
			return t;
		}

		public static T SetId<T>(this T t, object id) where T : Tween
		{
			t.id = id;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) => DOTween.Float(target, () => target.alpha, v => target.alpha = v, endValue, duration);

		public static Tweener DOFade(this Graphic target, float endValue, float duration) => DOTween.Float(target, () => target.color.a, v => target.color.a = v, endValue, duration);

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOTween.Add(new Tweener(target, duration, () =>
			{
				Vector3 a = target.localScale, b = endValue * Vector3.one;
				return e => target.localScale = a + (b - a) * e;
			}));
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) => DOTween.Float(target, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration);

		public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration)
		{
			return DOTween.Add(new Tweener(target, duration, () =>
			{
				float prev = 0;
				return e =>
				{
					target.localRotation = target.localRotation * Quaternion.Euler(byValue * (e - prev));
					prev = e;
				};
			}));
		}

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.KillWhere(t => Equals(t.target, target), target, complete);
		}
	}
}
