// Stand-in for DOTween (DG.Tweening): tweens, tweeners and sequences, advanced once a frame on the host's clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom, CubicBezier }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum ShakeRandomnessMode { Full, Harmonic }

    [Flags]
    public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8, W = 16 }

    public static class DOTween
    {
        public static readonly string Version = "1.2.765";
        public static bool useSafeMode = true;
        public static float timeScale = 1f;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;
        public static float defaultEasePeriod;
        public static LoopType defaultLoopType = LoopType.Restart;
        public static bool defaultAutoKill = true;

        public static Sequence Sequence() => new Sequence();
        public static Sequence Sequence(object target) => new Sequence().SetTarget(target);

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, FloatPlugin.Instance);

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, Vector2Plugin.Instance);

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Vector3Plugin.Instance);

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, ColorPlugin.Instance);

        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var t = To(getter, setter, new Color(0, 0, 0, endValue), duration);
            t.plugOptions.alphaOnly = true;
            return t;
        }

        /// <summary>Kills the tweens with this target or id (or this very tween; a GameObject also stands for its components).</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.Filter(targetOrId))
            {
                t.Kill(complete);
                n++;
            }
            return n;
        }

        public static int KillAll(bool complete = false) => KillAll(complete, Array.Empty<object>());

        public static int KillAll(bool complete, params object[] idsOrTargetsToExclude)
        {
            int n = 0;
            foreach (var t in TweenManager.Live().ToArray())
                if (!idsOrTargetsToExclude.Any(o => TweenManager.Matches(t, o)))
                {
                    t.Kill(complete);
                    n++;
                }
            return n;
        }

        public static int TotalActiveTweens() => TweenManager.Live().Count();
        public static int TotalPlayingTweens() => TweenManager.Live().Count(t => t.isPlaying);

        public static List<Tween> PlayingTweens(List<Tween> fillableList = null)
        {
            var list = fillableList ?? new List<Tween>();
            list.Clear();
            list.AddRange(TweenManager.Live().Where(t => t.isPlaying));
            return list.Count == 0 && fillableList == null ? null : list;
        }
    }

    public abstract class Tween
    {
        internal const float Epsilon = 0.00001f;

        public float timeScale = 1f;
        public object id;
        public object target;
        public bool isIndependentUpdate;
        public TweenCallback onPlay, onPause, onRewind, onUpdate, onStepComplete, onComplete, onKill;
        public float easeOvershootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude;
        public float easePeriod = DOTween.defaultEasePeriod;

        internal TweenCallback onStart;
        internal bool active = true, isPlaying = true, autoKill = DOTween.defaultAutoKill;
        internal bool startupDone, playedOnce, isComplete, isSequenced, creationLocked, isRelative;
        internal float duration, delay, elapsedDelay, fullPosition, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType = DOTween.defaultLoopType;
        internal Ease easeType = DOTween.defaultEaseType;
        internal EaseFunction customEase;
        internal Sequence sequenceParent;
        internal GameObject link;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>True when the linked GameObject or the target object has been destroyed.</summary>
        internal bool TargetDead => (!ReferenceEquals(link, null) && link == null) || (target is UnityEngine.Object o && o == null);

        /// <summary>Reads start values and prepares the tween; false when it cannot run.</summary>
        internal abstract bool Startup();

        /// <summary>Applies the tween at its current position, coming from prevFull; false when its target is gone.</summary>
        internal abstract bool Render(float prevFull, bool withCallbacks, bool isUpdate);

        /// <summary>One frame of play: the delay first, then the timeline. True when the tween is to be killed.</summary>
        internal bool Step(float dt)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - Epsilon)
                    return false;
                dt = Math.Max(0f, elapsedDelay - delay);
                elapsedDelay = delay;
            }
            return Goto(fullPosition + dt, true, true);
        }

        /// <summary>Moves to a position of the whole timeline (loops included). True when the tween is to be killed.</summary>
        internal bool Goto(float to, bool withCallbacks, bool isUpdate, bool silent = false)
        {
            if (!active)
                return true;
            if (!startupDone)
            {
                startupDone = creationLocked = true;
                if (TargetDead || !Startup())
                {
                    if (isSequenced)
                        active = isPlaying = false;
                    return true;
                }
            }
            if (!playedOnce && isUpdate)
            {
                playedOnce = true;
                Fire(onStart);
                if (!active)
                    return true;
            }
            float prev = fullPosition, total = FullDuration;
            bool wasComplete = isComplete;
            to = to < 0f ? 0f : to > total - Epsilon ? total : to;
            fullPosition = to;
            if (duration <= 0f)
            {
                completedLoops = loops < 0 ? 1 : loops;
                position = 0f;
                isComplete = true;
            }
            else
            {
                completedLoops = (int)(to / duration);
                position = to - completedLoops * duration;
                if (loops >= 0 && completedLoops >= loops)
                {
                    completedLoops = loops;
                    position = duration;
                }
                isComplete = loops >= 0 && to >= total;
            }
            if (!Render(prev, withCallbacks, isUpdate))
                return true;
            if (!active)
                return true;
            if (silent)
                return false;
            Fire(onUpdate);
            if (isComplete && !wasComplete && active)
            {
                isPlaying = false;
                Fire(onComplete);
            }
            return !active || (isComplete && autoKill && !isSequenced);
        }

        /// <summary>Puts the tween back at its start (start values applied), without callbacks.</summary>
        internal void RewindSilently()
        {
            if (startupDone && active)
                Goto(0f, false, false, true);
            isComplete = false;
            completedLoops = 0;
        }

        internal virtual void DoKill()
        {
            if (!active)
                return;
            active = isPlaying = false;
            Fire(onKill);
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (!active || isSequenced || loops < 0 || isComplete)
                return;
            elapsedDelay = delay;
            if (Goto(FullDuration, withCallbacks, false) || autoKill)
                DoKill();
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
                return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                if (!DOTween.useSafeMode)
                    throw;
                Debug.LogWarning($"DOTWEEN ► An error inside a tween callback was taken care of ({e.TargetSite}) ► {e.GetType().Name}: {e.Message}\n\n{e.StackTrace}\n\n");
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
            TweenManager.Add(this);
        }

        internal override bool Render(float prevFull, bool withCallbacks, bool isUpdate)
        {
            if (TargetDead)
                return false;
            bool inverse = loopType == LoopType.Yoyo && (position < duration ? completedLoops % 2 != 0 : completedLoops % 2 == 0);
            float p = inverse ? duration - position : position;
            int increments = loopType == LoopType.Incremental ? (position >= duration && completedLoops > 0 ? completedLoops - 1 : completedLoops) : 0;
            float e = duration <= 0f ? (inverse ? 0f : 1f)
                : p >= duration ? 1f
                : p <= 0f ? 0f
                : EaseManager.Evaluate(easeType, customEase, p, duration, easeOvershootOrAmplitude, easePeriod);
            try
            {
                ApplyValue(e, increments);
            }
            catch (Exception ex) when (DOTween.useSafeMode)
            {
                Debug.LogWarning($"DOTWEEN ► Target or field is missing/null ({ex.GetType().Name}: {ex.Message}) ► the tween was killed");
                return false;
            }
            return true;
        }

        internal abstract void ApplyValue(float easedPercent, int increments);
    }

    public sealed class Sequence : Tween
    {
        internal sealed class Item
        {
            internal float start, end;
            internal Tween tween;
            internal TweenCallback callback;
        }

        internal readonly List<Item> items = new List<Item>();
        internal float lastTweenInsertTime;
        private bool _rendered;

        internal Sequence()
        {
            easeType = Ease.Linear;
            TweenManager.Add(this);
        }

        private bool Locked(string what)
        {
            if (!creationLocked && active)
                return false;
            Debug.LogWarning($"DOTWEEN ► The Sequence has started (or was killed) and is now locked: you can't {what} anymore");
            return true;
        }

        internal Sequence DoInsert(float at, Tween t)
        {
            if (Locked("add elements to it"))
                return this;
            if (t == null || !t.active || t.isSequenced || t == this)
            {
                Debug.LogWarning("DOTWEEN ► You can't add this Tween to a Sequence (null, inactive or already nested)");
                return this;
            }
            TweenManager.Remove(t);
            at += t.delay;
            lastTweenInsertTime = at;
            t.isSequenced = t.creationLocked = true;
            t.sequenceParent = this;
            if (t.loops < 0)
            {
                t.loops = 1;
                Debug.LogWarning("DOTWEEN ► Infinite loops aren't allowed inside a Sequence (only on the Sequence itself) and will be changed to 1");
            }
            t.autoKill = false;
            t.delay = t.elapsedDelay = 0f;
            var item = new Item { start = at, end = at + t.FullDuration, tween = t };
            items.Add(item);
            duration = Math.Max(duration, item.end);
            return this;
        }

        internal Sequence DoPrepend(Tween t)
        {
            if (Locked("add elements to it") || t == null || !t.active || t.isSequenced)
                return this;
            float shift = t.FullDuration + t.delay;
            Shift(shift);
            DoInsert(0f, t);
            lastTweenInsertTime = 0f;
            return this;
        }

        internal Sequence DoAppendInterval(float interval)
        {
            if (Locked("add intervals"))
                return this;
            lastTweenInsertTime = duration;
            duration += interval;
            return this;
        }

        internal Sequence DoPrependInterval(float interval)
        {
            if (Locked("add intervals"))
                return this;
            lastTweenInsertTime = 0f;
            Shift(interval);
            return this;
        }

        internal Sequence DoInsertCallback(float at, TweenCallback callback)
        {
            if (Locked("add callbacks") || callback == null)
                return this;
            lastTweenInsertTime = at;
            items.Add(new Item { start = at, end = at, callback = callback });
            duration = Math.Max(duration, at);
            return this;
        }

        private void Shift(float by)
        {
            duration += by;
            foreach (var it in items)
            {
                it.start += by;
                it.end += by;
            }
        }

        internal override bool Startup()
        {
            if (items.Count == 0 && onComplete == null && onKill == null && onPause == null && onPlay == null && onRewind == null
                && onStart == null && onStepComplete == null && onUpdate == null)
                return false;
            var sorted = items.OrderBy(i => i.start).ToList();
            items.Clear();
            items.AddRange(sorted);
            return true;
        }

        internal override bool Render(float prevFull, bool withCallbacks, bool isUpdate)
        {
            if (TargetDead)
                return false;
            bool fresh = !_rendered;
            _rendered = true;
            if (fullPosition < prevFull)
            {
                RewindItems();
                if (fullPosition <= 0f)
                    return true;
                prevFull = 0f;
                fresh = true;
            }
            Locate(prevFull, out int l0, out float p0);
            Locate(fullPosition, out int l1, out float p1);
            for (int l = l0; l <= l1 && active; l++)
            {
                if (l > l0)
                {
                    if (loopType != LoopType.Yoyo)
                        RewindItems();
                    fresh = loopType != LoopType.Yoyo;
                }
                float from = l == l0 ? p0 : 0f, to = l == l1 ? p1 : duration;
                bool inverse = loopType == LoopType.Yoyo && l % 2 == 1;
                Cycle(inverse ? duration - from : from, inverse ? duration - to : to, fresh, withCallbacks, isUpdate);
                fresh = false;
            }
            return true;
        }

        private void Locate(float full, out int loop, out float pos)
        {
            if (duration <= 0f)
            {
                loop = 0;
                pos = 0f;
                return;
            }
            loop = (int)(full / duration);
            pos = full - loop * duration;
            if (loops >= 0 && loop >= loops)
            {
                loop = loops - 1;
                pos = duration;
            }
        }

        private float Eased(float pos) =>
            easeType == Ease.Linear || duration <= 0f || pos <= 0f || pos >= duration ? pos
                : EaseManager.Evaluate(easeType, customEase, pos, duration, easeOvershootOrAmplitude, easePeriod) * duration;

        private void Cycle(float from, float to, bool fresh, bool withCallbacks, bool isUpdate)
        {
            from = Eased(from);
            to = Eased(to);
            if (to >= from)
            {
                foreach (var it in items.ToArray())
                {
                    if (!active || it.start > to)
                        break;
                    if (it.end < from || (it.end == from && !fresh))
                        continue;
                    if (it.callback != null)
                    {
                        if (withCallbacks && (it.start > from || fresh))
                            Fire(it.callback);
                    }
                    else
                        it.tween.Goto(to - it.start, withCallbacks, isUpdate);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    var it = items[i];
                    if (it.start > from || it.end < to)
                        continue;
                    if (it.callback != null)
                    {
                        if (withCallbacks && it.start < from)
                            Fire(it.callback);
                    }
                    else if (it.tween.startupDone)
                        it.tween.Goto(to - it.start, withCallbacks, isUpdate);
                }
            }
        }

        private void RewindItems()
        {
            for (int i = items.Count - 1; i >= 0; i--)
                items[i].tween?.RewindSilently();
        }

        internal override void DoKill()
        {
            if (!active)
                return;
            base.DoKill();
            foreach (var it in items)
                it.tween?.DoKill();
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>The object that runs coroutines for WaitForCompletion, kept on a "[DOTween]" GameObject as DOTween does.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private static DOTweenComponent _instance;

        internal static Coroutine Wait(Tween t)
        {
            if (_instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<DOTweenComponent>();
            }
            return Host.StartCoroutine(_instance, WaitRoutine(t));
        }

        private static IEnumerator WaitRoutine(Tween t)
        {
            while (t.active && !t.isComplete)
                yield return null;
        }
    }

    /// <summary>Keeps the playing root tweens (not the ones nested in sequences) and advances them each frame.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> Active = new List<Tween>();
        private static bool _hooked;
        private static float _lastClock;

        internal static void Add(Tween t)
        {
            // The "[DOTween]" GameObject is made only when a tween is waited on in this stub,
            // whereas DOTween creates it when it initializes on first use; tweens here run from
            // the host's early-frame event instead.
            if (!_hooked)
            {
                _hooked = true;
                Host.EarlyFrame += Update;
            }
            CheckReset();
            Active.Add(t);
        }

        internal static void Remove(Tween t) => Active.Remove(t);

        internal static IEnumerable<Tween> Live() => Active.Where(t => t.active && !t.isSequenced);

        internal static Tween[] Filter(object targetOrId) =>
            targetOrId == null ? Array.Empty<Tween>() : Live().Where(t => Matches(t, targetOrId)).ToArray();

        internal static bool Matches(Tween t, object o) =>
            ReferenceEquals(t, o) || ReferenceEquals(t.target, o) || (t.id != null && t.id.Equals(o))
            || (o is GameObject go && t.target is Component c && ReferenceEquals(c.gameObject, go));

        /// <summary>A clock that went back means the host was reset: the old tweens belong to a player that is gone.</summary>
        private static void CheckReset()
        {
            // If the unscaled clock runs backwards, every tween is dropped here without onKill or
            // other callbacks, which DOTween itself never does. For example, a previous clock of
            // 12.5 followed by a reading of 0.3 clears the whole list.
            if (Time.unscaledTime < _lastClock)
            {
                foreach (var t in Active)
                    t.active = t.isPlaying = false;
                Active.Clear();
            }
            _lastClock = Time.unscaledTime;
        }

        /// <summary>
        /// All tweens advance in this one pass per frame, in this stub. There are no late, fixed or
        /// manual update types, unlike DOTween; only isIndependentUpdate changes the clock, and it
        /// only picks unscaled time.
        /// </summary>
        private static void Update()
        {
            CheckReset();
            foreach (var t in Active.ToArray())
            {
                if (!t.active || t.isSequenced)
                    continue;
                if (t.TargetDead)
                {
                    t.DoKill();
                    continue;
                }
                if (!t.isPlaying)
                    continue;
                float dt = (t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale * DOTween.timeScale;
                if (t.Step(dt))
                    t.DoKill();
            }
            Active.RemoveAll(t => !t.active || t.isSequenced);
        }
    }
}
