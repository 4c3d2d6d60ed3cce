// Stand-in for the Unity engine: Gradient, GradientColorKey and GradientAlphaKey.
using System;

namespace UnityEngine
{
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

    /// <summary>
    /// Colour over 0..1: colour and alpha keys are blended linearly and each held outside its keys.
    /// A new gradient is opaque white throughout.
    /// </summary>
    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_ColorKeys;
        GradientAlphaKey[] m_AlphaKeys;

        public Gradient()
        {
            SetKeys(
                new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        }

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set
            {
                GradientColorKey[] k = (GradientColorKey[])value.Clone();
                Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
                m_ColorKeys = k;
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set
            {
                GradientAlphaKey[] k = (GradientAlphaKey[])value.Clone();
                Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
                m_AlphaKeys = k;
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>
        /// Evaluate always blends linearly between neighbouring keys; Unity's Gradient also has a
        /// mode setting whose fixed mode steps from key to key without blending, and this class has
        /// no such setting.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            GradientColorKey[] ck = m_ColorKeys;
            if (ck.Length > 0)
            {
                c = ck[ck.Length - 1].color;
                if (time <= ck[0].time)
                {
                    c = ck[0].color;
                }
                else
                {
                    for (int i = 1; i < ck.Length; i++)
                    {
                        if (time <= ck[i].time)
                        {
                            c = Color.Lerp(ck[i - 1].color, ck[i].color, Fraction(ck[i - 1].time, ck[i].time, time));
                            break;
                        }
                    }
                }
            }
            float alpha = 1f;
            GradientAlphaKey[] ak = m_AlphaKeys;
            if (ak.Length > 0)
            {
                alpha = ak[ak.Length - 1].alpha;
                if (time <= ak[0].time)
                {
                    alpha = ak[0].alpha;
                }
                else
                {
                    for (int i = 1; i < ak.Length; i++)
                    {
                        if (time <= ak[i].time)
                        {
                            alpha = Mathf.Lerp(ak[i - 1].alpha, ak[i].alpha, Fraction(ak[i - 1].time, ak[i].time, time));
                            break;
                        }
                    }
                }
            }
            c.a = alpha;
            return c;
        }

        static float Fraction(float from, float to, float time)
        {
            return to > from ? (time - from) / (to - from) : 1f;
        }
    }
}
