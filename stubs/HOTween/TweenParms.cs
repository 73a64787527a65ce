// Stand-in for HOTween's tween settings (Holoville.HOTween.TweenParms), its enums (EaseType, LoopType,
// PathType), the path plug-in PlugVector3Path, TweenEvent and the callback delegates (Holoville.HOTween.Core).
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    /// <summary>The callback delegates that TweenParms takes. Only TweenEvent lives in Holoville.HOTween itself,
    /// so files importing both namespaces see one TweenEvent.</summary>
    public static class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
    }
}

namespace Holoville.HOTween
{
    /// <summary>Robert Penner's easing equations, by HOTween's names.</summary>
    public enum EaseType
    {
        Linear,
        EaseOutSine,
        EaseOutQuad, EaseInOutQuad,
        EaseInCubic, EaseOutCubic, EaseInOutCubic,
        EaseInExpo, EaseOutExpo,
        EaseInBack, EaseOutBack,
        EaseOutBounce,
    }

    /// <summary>Restart plays each loop from the start; Yoyo plays every other loop backwards (the eased curve
    /// run in reverse), each way counting as one loop.</summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>Only straight segments between the points.</summary>
    public enum PathType { Linear }

    /// <summary>A Vector3 path: the tweened value starts from its current value and moves along the points at
    /// constant speed (by length), the ease applied to the distance travelled.</summary>
    public class PlugVector3Path
    {
        internal readonly Vector3[] points;
        internal readonly PathType pathType;

        public PlugVector3Path(Vector3[] p_path, PathType p_type)
        {
            points = p_path == null ? new Vector3[0] : (Vector3[])p_path.Clone();
            pathType = p_type;
        }
    }

    /// <summary>What a TweenCallbackWParms receives: parms holds the extra arguments given with the callback.</summary>
    public class TweenEvent
    {
        readonly object[] m_parms;
        internal readonly Tweener tween;

        internal TweenEvent(Tweener tween, object[] parms)
        {
            this.tween = tween;
            m_parms = parms;
        }

        public object[] parms { get { return m_parms; } }
    }

    /// <summary>One callback as set on TweenParms: parameterless, or with a TweenEvent and extra arguments.</summary>
    internal sealed class TweenCallbackData
    {
        internal TweenDelegate.TweenCallback plain;
        internal TweenDelegate.TweenCallbackWParms withParms;
        internal object[] args;
    }

    /// <summary>Settings for HOTween.To, chained. HOTween.To copies them, so one TweenParms may be changed and
    /// passed again for another tween without touching the first.</summary>
    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal EaseType ease = EaseType.EaseOutExpo;   // HOTween's default ease
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal string id;
        internal bool autoKill = true;                     // HOTween kills a finished tween unless told otherwise
        internal TweenCallbackData onStart, onComplete;

        /// <summary>Tweens the field or property <paramref name="p_propName"/> of the target to
        /// <paramref name="p_endVal"/> (a value of the member's type, or a PlugVector3Path for a Vector3).</summary>
        public TweenParms Prop(string p_propName, object p_endVal)
        {
            props.Add(new KeyValuePair<string, object>(p_propName, p_endVal));
            return this;
        }

        public TweenParms Ease(EaseType p_easeType) { ease = p_easeType; return this; }
        public TweenParms Delay(float p_delay) { delay = p_delay; return this; }

        /// <summary>Plays <paramref name="p_loops"/> times in all (-1: forever); each loop lasts the duration.</summary>
        public TweenParms Loops(int p_loops, LoopType p_loopType)
        {
            loops = p_loops;
            loopType = p_loopType;
            return this;
        }

        public TweenParms Id(string p_id) { id = p_id; return this; }
        public TweenParms AutoKill() { autoKill = true; return this; }
        public TweenParms AutoKill(bool p_active) { autoKill = p_active; return this; }

        /// <summary>Called once, when the tween starts after its delay.</summary>
        public TweenParms OnStart(TweenDelegate.TweenCallback p_function)
        {
            onStart = new TweenCallbackData { plain = p_function };
            return this;
        }
        public TweenParms OnStart(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
        {
            onStart = new TweenCallbackData { withParms = p_function, args = p_funcParms ?? new object[0] };
            return this;
        }

        /// <summary>Called once, when the last loop ends (never for endless loops).</summary>
        public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
        {
            onComplete = new TweenCallbackData { plain = p_function };
            return this;
        }
        public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
        {
            onComplete = new TweenCallbackData { withParms = p_function, args = p_funcParms ?? new object[0] };
            return this;
        }
    }
}
