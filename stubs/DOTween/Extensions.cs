// Stand-in for DOTween's chained settings and controls (DG.Tweening.TweenSettingsExtensions, TweenExtensions).
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null && t.active)
                t.target = target;
            return t;
        }

        /// <summary>The tween is killed when the GameObject is destroyed.</summary>
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
        {
            if (t != null && t.active)
                t.link = gameObject;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween => SetLoops(t, loops, t == null ? LoopType.Restart : t.loopType);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.active || t.creationLocked)
                return t;
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active)
            {
                t.easeType = ease;
                t.customEase = null;
            }
            return t;
        }

        /// <summary>True: the tween runs on unscaled time (it goes on while Time.timeScale is 0).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active)
                t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active && !t.creationLocked)
            {
                t.delay = delay < 0f ? 0f : delay;
                t.elapsedDelay = 0f;
            }
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween => SetRelative(t, true);

        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (t != null && t.active && !t.creationLocked && !(t is Sequence))
                t.isRelative = isRelative;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
                t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
                t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
                t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
                t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) => s?.DoInsert(s.duration, t);
        public static Sequence Prepend(this Sequence s, Tween t) => s?.DoPrepend(t);
        public static Sequence Join(this Sequence s, Tween t) => s?.DoInsert(s.lastTweenInsertTime, t);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s?.DoInsert(atPosition, t);
        public static Sequence AppendInterval(this Sequence s, float interval) => s?.DoAppendInterval(interval);
        public static Sequence PrependInterval(this Sequence s, float interval) => s?.DoPrependInterval(interval);
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s?.DoInsertCallback(s.duration, callback);
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s?.DoInsertCallback(atPosition, callback);
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t) => Complete(t, false);

        /// <summary>Jumps to the end and fires OnComplete; withCallbacks also fires the callbacks placed inside a Sequence.</summary>
        public static void Complete(this Tween t, bool withCallbacks) => t?.DoComplete(withCallbacks);

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.isSequenced)
                return;
            if (complete)
            {
                t.DoComplete(false);
                if (!t.active)
                    return;
            }
            t.DoKill();
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            // DOTween's Pause does nothing to a tween nested in a Sequence. This stub has no
            // isSequenced check, so it pauses such a tween and fires its OnPause.
            if (t != null && t.active && t.isPlaying)
            {
                t.isPlaying = false;
                Tween.Fire(t.onPause);
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            // DOTween's Play ignores a tween nested in a Sequence. This stub has no isSequenced
            // check, so it sets such a tween playing and fires its OnPlay.
            if (t != null && t.active && !t.isPlaying && !t.isComplete)
            {
                t.isPlaying = true;
                Tween.Fire(t.onPlay);
            }
            return t;
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active || t.isSequenced)
                return;
            t.isPlaying = false;
            if (includeDelay)
                t.elapsedDelay = 0f;
            t.RewindSilently();
            Tween.Fire(t.onRewind);
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (t == null || !t.active || t.isSequenced)
                return;
            if (changeDelayTo >= 0f)
                t.delay = changeDelayTo;
            t.Rewind(includeDelay);
            // When a paused tween that has already played is restarted, DOTween fires OnPlay. This
            // stub only sets isPlaying and never fires OnPlay here.
            t.isPlaying = true;
        }

        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;
        public static bool IsComplete(this Tween t) => t != null && t.active && t.isComplete;
        public static int Loops(this Tween t) => t != null && t.active ? t.loops : 0;
        public static float Duration(this Tween t, bool includeLoops = true) => t == null || !t.active ? 0f : includeLoops ? t.FullDuration : t.duration;
        public static float Elapsed(this Tween t, bool includeLoops = true) => t == null || !t.active ? 0f : includeLoops ? t.fullPosition : t.position;

        /// <summary>The share of the current loop, counted backwards while a yoyo loop goes back.</summary>
        public static float ElapsedDirectionalPercentage(this Tween t)
        {
            if (t == null || !t.active)
                return 0f;
            float perc = t.duration <= 0f ? 1f : t.position / t.duration;
            bool inverse = t.loopType == LoopType.Yoyo && (t.position < t.duration ? t.completedLoops % 2 != 0 : t.completedLoops % 2 == 0);
            return inverse ? 1f - perc : perc;
        }

        /// <summary>A yield instruction that waits until the tween is complete or killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t) => t == null || !t.active ? null : DOTweenComponent.Wait(t);
    }
}
