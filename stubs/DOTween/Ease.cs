// Stand-in for DOTween's Ease and LoopType enums (DOTween not available here).
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Only a subset of DOTween's eases, and without its Unset member.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        OutBack
    }

    /// <summary>
    /// DOTween also has Incremental; this stub has only Restart and Yoyo.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    internal static class EaseMath
    {
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI * 0.5f);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI * 0.5f);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) * 0.5f;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
                case Ease.OutBack:
                    {
                        const float c1 = 1.70158f;
                        const float c3 = c1 + 1f;
                        float u = t - 1f;
                        return 1f + c3 * u * u * u + c1 * u * u;
                    }
                default: return t;
            }
        }
    }
}
