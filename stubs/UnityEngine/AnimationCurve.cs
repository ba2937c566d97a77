// Stand-in for the Unity engine: AnimationCurve, a Hermite spline through keyframes.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_keys.Clone(); }
            set { m_keys = value.OrderBy(k => k.time).ToArray(); }
        }

        public int length
        {
            get { return m_keys.Length; }
        }

        public Keyframe this[int index]
        {
            get { return m_keys[index]; }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>Value at time; before the first key or after the last it holds that key's value.</summary>
        public float Evaluate(float time)
        {
            if (m_keys.Length == 0)
                return 0f;
            // The stub always clamps outside the keys, where Unity also offers loop and ping-pong
            // wrap modes.
            if (time <= m_keys[0].time)
                return m_keys[0].value;
            var last = m_keys[m_keys.Length - 1];
            if (time >= last.time)
                return last.value;
            int i = 0;
            while (m_keys[i + 1].time < time)
                i++;
            var a = m_keys[i];
            var b = m_keys[i + 1];
            float dt = b.time - a.time;
            float t = (time - a.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            // An infinite tangent gives NaN here, where Unity holds the previous key's value as a
            // step.
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }
}
