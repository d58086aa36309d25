// Stand-in for DOTween (DG.Tweening): tweens, sequences and the manager that advances them once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal TweenCallback onStepComplete;
        internal TweenCallback onUpdate;

        internal bool active = true;
        internal bool isPlaying = true;
        internal Sequence owner;
        internal float delayElapsed;
        internal float elapsed;
        internal int completedLoops;

        // Advances by dt; returns the time left over once the tween has completed, else -1.
        internal abstract float Advance(float dt);

        // Jumps to the end: final value, then OnStepComplete and OnComplete.
        internal abstract void CompleteNow();

        // Back to the start of the first loop (used when a sequence loops).
        internal abstract void Rewind();

        // Consumes the delay; false while it is still running.
        internal bool AdvanceDelay(ref float dt)
        {
            if (delayElapsed >= delay) return true;
            delayElapsed += dt;
            if (delayElapsed < delay) return false;
            dt = delayElapsed - delay;
            delayElapsed = delay;
            return true;
        }

        internal bool IsLastLoop
        {
            get { return loops >= 0 && completedLoops >= Math.Max(loops, 1); }
        }

        // Runs a callback of the game's; an exception is logged and the tween goes on.
        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // The last loop has ended: OnUpdate, OnStepComplete, OnComplete, stopping if one kills the tween.
        // Returns the time left over, or -1 once killed.
        internal float Finish(float over)
        {
            Call(onUpdate);
            if (!active) return -1f;
            Call(onStepComplete);
            if (!active) return -1f;
            Call(onComplete);
            return over;
        }

        internal void DoKill(bool complete)
        {
            if (!active) return;
            active = false;
            TweenManager.Remove(this);
            if (complete && !IsLastLoop) CompleteNow();
        }
    }

    // A tween of one value: Startup reads the start value when it first plays, Apply sets the value
    // for an eased position (0 = start, 1 = end).
    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;
        bool started;

        void Evaluate(float position, int loopIndex)
        {
            if (apply == null) return;
            float t = duration > 0 ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) t = 1f - t;
            Call(() => apply(EaseCurve.Evaluate(ease, t)));
        }

        void Start()
        {
            if (started) return;
            started = true;
            if (startup != null) Call(() => startup());
        }

        internal override float Advance(float dt)
        {
            if (!AdvanceDelay(ref dt)) return -1f;
            Start();
            elapsed += dt;
            while (true)
            {
                if (elapsed < duration)
                {
                    Evaluate(elapsed, completedLoops);
                    Call(onUpdate);
                    return -1f;
                }
                float over = elapsed - duration;
                Evaluate(duration, completedLoops);
                completedLoops++;
                if (IsLastLoop)
                {
                    elapsed = duration;
                    return Finish(over);
                }
                elapsed = over;
                Call(onStepComplete);
                if (!active || duration <= 0) return -1f;
            }
        }

        internal override void CompleteNow()
        {
            Start();
            int lastLoop = loops >= 0 ? Math.Max(loops, 1) - 1 : completedLoops;
            Evaluate(duration, lastLoop);
            completedLoops = lastLoop + 1;
            elapsed = duration;
            delayElapsed = delay;
            Call(onStepComplete);
            Call(onComplete);
        }

        internal override void Rewind()
        {
            delayElapsed = 0;
            elapsed = 0;
            completedLoops = 0;
            if (started) Evaluate(0, 0);
        }
    }

    // Plays its appended tweens one after another; they belong to it and are not updated on their own.
    public class Sequence : Tween
    {
        internal readonly List<Tween> children = new List<Tween>();
        int index;

        public Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            TweenManager.Remove(t);
            t.owner = this;
            children.Add(t);
            return this;
        }

        internal override float Advance(float dt)
        {
            if (!AdvanceDelay(ref dt)) return -1f;
            while (true)
            {
                if (index < children.Count)
                {
                    Tween child = children[index];
                    float left = child.active ? child.Advance(dt) : dt;
                    if (!active) return -1f;
                    if (left < 0)
                    {
                        Call(onUpdate);
                        return -1f;
                    }
                    index++;
                    dt = left;
                    continue;
                }
                completedLoops++;
                if (IsLastLoop) return Finish(dt);
                Call(onStepComplete);
                if (!active) return -1f;
                Rewind();
                delayElapsed = delay;
                if (dt <= 0) return -1f;
            }
        }

        internal override void CompleteNow()
        {
            for (; index < children.Count; index++)
            {
                if (children[index].active) children[index].CompleteNow();
            }
            delayElapsed = delay;
            Call(onStepComplete);
            Call(onComplete);
        }

        internal override void Rewind()
        {
            for (int i = children.Count - 1; i >= 0; i--) children[i].Rewind();
            index = 0;
            delayElapsed = 0;
        }
    }

    // Holds the playing tweens and advances them from EngineLoop.Updated (subscribed once).
    static class TweenManager
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();

        static TweenManager()
        {
            EngineLoop.Updated += Update;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            s_Tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            s_Tweens.Remove(t);
        }

        internal static void SetCapacity(int capacity)
        {
            if (capacity > s_Tweens.Capacity) s_Tweens.Capacity = capacity;
        }

        internal static List<Tween> FindByTarget(object target)
        {
            return s_Tweens.FindAll(t => t.active && ReferenceEquals(t.target, target));
        }

        internal static int KillAll(bool complete)
        {
            Tween[] all = s_Tweens.ToArray();
            foreach (Tween t in all) t.DoKill(complete);
            s_Tweens.Clear();
            return all.Length;
        }

        static void Update()
        {
            // No DOTween.timeScale or per-tween timeScale is applied in this stub: tweens advance
            // by Unity's scaled or unscaled frame time alone.
            float scaled = Time.deltaTime;
            float unscaled = Time.unscaledDeltaTime;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (!t.active || !t.isPlaying || t.owner != null) continue;
                UnityEngine.Object o = t.target as UnityEngine.Object;
                if (!ReferenceEquals(o, null) && o == null)
                {
                    t.DoKill(false);
                    continue;
                }
                if (t.Advance(t.isIndependentUpdate ? unscaled : scaled) >= 0) t.DoKill(false);
            }
        }
    }
}
