// Stand-in for HOTween (Holoville.HOTween.HOTween and Tweener): real tweens of fields and properties by name,
// advanced each frame by Time.deltaTime through the engine's frame hooks, with delay, loops, ids, kills and
// the OnStart / OnComplete callbacks.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();

        static HOTween()
        {
            Engine.FrameHooks += Update;
            Engine.ResetHooks += Clear;
        }

        /// <summary>Starts a tween of <paramref name="p_target"/>'s fields or properties named in the parms. The
        /// start values are read when the tween starts, after its delay.</summary>
        public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
        {
            if (p_target == null)
            {
                Debug.LogWarning("HOTween.To: the target is null, no tween is made.");
                return null;
            }
            if (p_parms == null) p_parms = new TweenParms();
            Tweener tweener = new Tweener(p_target, p_duration, p_parms);
            tweens.Add(tweener);
            return tweener;
        }

        /// <summary>Kills every tween of the target; returns how many.</summary>
        public static int Kill(object p_target)
        {
            int count = 0;
            foreach (Tweener t in tweens.ToArray())
                if (ReferenceEquals(t.target, p_target)) { t.Kill(); count++; }
            return count;
        }

        /// <summary>Kills every tween with this id; returns how many.</summary>
        public static int Kill(string p_id)
        {
            if (p_id == null) return 0;
            int count = 0;
            foreach (Tweener t in tweens.ToArray())
                if (t.id == p_id) { t.Kill(); count++; }
            return count;
        }

        internal static void Remove(Tweener t) { tweens.Remove(t); }

        internal static void Clear()
        {
            foreach (Tweener t in tweens) t.killed = true;
            tweens.Clear();
        }

        /// <summary>The frame hook: every tween alive at this point moves by the scaled frame time. Tweens made by
        /// callbacks during this pass start moving on the next frame.</summary>
        static void Update()
        {
            if (tweens.Count == 0) return;
            float dt = Time.deltaTime;
            foreach (Tweener t in tweens.ToArray())
            {
                if (t.killed) continue;
                if (t.TargetDestroyed) { t.Kill(); continue; }
                if (t.complete) continue;
                t.Advance(dt);
            }
        }

        /// <summary>A callback that throws is reported and the tween goes on, as in Unity's player.</summary>
        internal static void Report(Exception e, string where)
        {
            Engine.Log("(in HOTween " + where + ")");
            Engine.ReportException(e);
        }
    }

    /// <summary>One running tween, as HOTween.To returns it.</summary>
    public class Tweener
    {
        internal readonly object target;
        readonly float duration, delay;
        readonly int loops;               // -1: forever
        readonly LoopType loopType;
        readonly EaseType ease;
        readonly bool autoKill;
        readonly TweenCallbackData onStart, onComplete;
        readonly List<PropertyTween> plugs;
        double elapsed;                   // scaled time since creation, delay included
        const double Epsilon = 1e-6;      // float frame times summed: a hair short still counts as reached
        bool started;
        internal bool complete, killed;

        public string id { get; set; }

        internal Tweener(object target, float duration, TweenParms p)
        {
            this.target = target;
            this.duration = duration < 0f ? 0f : duration;
            delay = p.delay < 0f ? 0f : p.delay;
            loops = p.loops < 0 ? -1 : (p.loops == 0 ? 1 : p.loops);
            loopType = p.loopType;
            ease = p.ease;
            autoKill = p.autoKill;
            onStart = p.onStart;
            onComplete = p.onComplete;
            id = p.id;
            // HOTween checks the properties when the tween is made; the values are read at the start.
            plugs = new List<PropertyTween>();
            foreach (var prop in p.props)
            {
                PropertyTween plug = PropertyTween.Create(target, prop.Key, prop.Value);
                if (plug != null) plugs.Add(plug);
            }
        }

        /// <summary>Stops the tween where it is, without callbacks.</summary>
        public void Kill()
        {
            if (killed) return;
            killed = true;
            HOTween.Remove(this);
        }

        /// <summary>True while this tween is alive and not finished (waiting out its delay counts) and tweens
        /// <paramref name="p_target"/>.</summary>
        public bool IsTweening(object p_target)
        {
            return !killed && !complete && ReferenceEquals(target, p_target) && !TargetDestroyed;
        }

        internal bool TargetDestroyed { get { return target is UnityEngine.Object uo && uo.m_destroyed; } }

        internal void Advance(float dt)
        {
            elapsed += dt;
            if (!started)
            {
                if (elapsed + Epsilon < delay) return;
                started = true;
                foreach (PropertyTween plug in plugs.ToArray()) Guard(plug, () => plug.Begin(target), "reading");
                Fire(onStart, "OnStart");
                if (killed || complete) return;
            }

            double position = Math.Max(0.0, elapsed - delay);
            bool finished = false;
            long loop;
            double t;
            if (duration <= 0f)
            {
                // A tween of no length ends at its first update (an endless one just holds its end).
                loop = loops < 0 ? 0 : loops - 1;
                t = 1;
                finished = loops >= 0;
            }
            else if (loops >= 0 && position + Epsilon >= (double)duration * loops)
            {
                loop = loops - 1;
                t = 1;
                finished = true;
            }
            else
            {
                loop = (long)Math.Floor(position / duration);
                t = (position - loop * (double)duration) / duration;
                if (loops >= 0 && loop >= loops) { loop = loops - 1; t = 1; }
            }

            float f = Fraction(loop, (float)t);
            foreach (PropertyTween plug in plugs.ToArray())
                if (!plug.broken) Guard(plug, () => plug.Apply(target, f), "setting");

            if (killed) return;
            if (finished) complete = true;
            if (!finished || killed) return;
            Fire(onComplete, "OnComplete");
            if (autoKill) Kill();
        }

        /// <summary>The eased fraction for loop number <paramref name="loop"/> at time fraction t.</summary>
        float Fraction(long loop, float t)
        {
            bool backward = loopType == LoopType.Yoyo && loop % 2 == 1;
            return backward ? Easing.Apply(ease, 1f - t) : Easing.Apply(ease, t);
        }

        /// <summary>A member whose getter or setter throws is reported once and left alone.</summary>
        void Guard(PropertyTween plug, Action action, string what)
        {
            try { action(); }
            catch (Exception e)
            {
                plug.broken = true;
                HOTween.Report(e, what + " " + PropertyTween.Describe(target) + "." + plug.Name);
            }
        }

        void Fire(TweenCallbackData cb, string which)
        {
            if (cb == null) return;
            try
            {
                if (cb.plain != null) cb.plain();
                else if (cb.withParms != null) cb.withParms(new TweenEvent(this, cb.args));
            }
            catch (Exception e) { HOTween.Report(e, which + " of a tween of " + PropertyTween.Describe(target)); }
        }
    }
}
