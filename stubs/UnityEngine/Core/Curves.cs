// Stand-in for the Unity engine (UnityEngine): AnimationCurve, Keyframe, WrapMode and Gradient.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>How a curve or animation behaves outside its keys.</summary>
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1,
    }

    /// <summary>A key of an AnimationCurve.</summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>A curve of keys evaluated with Hermite interpolation.</summary>
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
            Sort();
        }

        public AnimationCurve()
        {
            m_Keys = new Keyframe[0];
        }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Keys.Clone();
            set
            {
                m_Keys = (Keyframe[])(value ?? new Keyframe[0]).Clone();
                Sort();
            }
        }

        public int length => m_Keys.Length;
        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public Keyframe this[int index] => m_Keys[index];

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
        }

        /// <summary>
        /// These keys carry no weights, so each segment is always a plain cubic Hermite over the
        /// two tangents. Unity's Keyframe also has inWeight, outWeight and weightedMode, and
        /// weighted keys bend the curve differently.
        /// </summary>
        public float Evaluate(float time)
        {
            int n = m_Keys.Length;
            if (n == 0)
            {
                return 0f;
            }
            if (n == 1)
            {
                return m_Keys[0].value;
            }
            float start = m_Keys[0].time;
            float end = m_Keys[n - 1].time;
            float span = end - start;
            if (time < start)
            {
                time = Wrap(time, start, span, preWrapMode);
            }
            else if (time > end)
            {
                time = Wrap(time, start, span, postWrapMode);
            }
            if (time <= start)
            {
                return m_Keys[0].value;
            }
            if (time >= end)
            {
                return m_Keys[n - 1].value;
            }
            int i = 0;
            while (i < n - 2 && time >= m_Keys[i + 1].time)
            {
                i++;
            }
            Keyframe k0 = m_Keys[i];
            Keyframe k1 = m_Keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        private static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0f)
            {
                return start;
            }
            if (mode == WrapMode.Loop)
            {
                return start + Mathf.Repeat(time - start, span);
            }
            if (mode == WrapMode.PingPong)
            {
                return start + Mathf.PingPong(time - start, span);
            }
            return time;
        }

        private void Sort()
        {
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }
    }

    /// <summary>How a Gradient blends between keys.</summary>
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1,
    }

    /// <summary>A colour key of a Gradient.</summary>
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    /// <summary>An alpha key of a Gradient.</summary>
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>A colour gradient over 0..1.</summary>
    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set
            {
                m_ColorKeys = (GradientColorKey[])value.Clone();
                Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set
            {
                m_AlphaKeys = (GradientAlphaKey[])value.Clone();
                Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public GradientMode mode { get; set; }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = EvaluateColor(time);
            c.a = EvaluateAlpha(time);
            return c;
        }

        private Color EvaluateColor(float t)
        {
            GradientColorKey[] k = m_ColorKeys;
            if (k.Length == 0)
            {
                return Color.white;
            }
            if (t <= k[0].time)
            {
                return k[0].color;
            }
            for (int i = 0; i < k.Length - 1; i++)
            {
                if (t <= k[i + 1].time)
                {
                    if (mode == GradientMode.Fixed)
                    {
                        return k[i + 1].color;
                    }
                    float f = Mathf.InverseLerp(k[i].time, k[i + 1].time, t);
                    return Color.Lerp(k[i].color, k[i + 1].color, f);
                }
            }
            return k[k.Length - 1].color;
        }

        private float EvaluateAlpha(float t)
        {
            GradientAlphaKey[] k = m_AlphaKeys;
            if (k.Length == 0)
            {
                return 1f;
            }
            if (t <= k[0].time)
            {
                return k[0].alpha;
            }
            for (int i = 0; i < k.Length - 1; i++)
            {
                if (t <= k[i + 1].time)
                {
                    if (mode == GradientMode.Fixed)
                    {
                        return k[i + 1].alpha;
                    }
                    float f = Mathf.InverseLerp(k[i].time, k[i + 1].time, t);
                    return Mathf.Lerp(k[i].alpha, k[i + 1].alpha, f);
                }
            }
            return k[k.Length - 1].alpha;
        }
    }
}
