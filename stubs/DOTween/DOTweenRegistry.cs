// Stand-in for DOTween's tween manager (DOTween not available here): keeps the live tweens and plays them each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// The tweens of every DOTweenAnimation, advanced once a frame by a "[DOTween]" object that is made
    /// (kept across scene loads) the first time a tween plays. Emptied on Engine.WorldReset.
    /// </summary>
    internal static class DOTweenRegistry
    {
        private static readonly Dictionary<DOTweenAnimation, TweenState> states =
            new Dictionary<DOTweenAnimation, TweenState>(ReferenceEqualityComparer.Instance);
        private static readonly List<TweenState> order = new List<TweenState>();
        private static DOTweenRunner runner;
        private static int lastTickFrame = -1;

        static DOTweenRegistry()
        {
            Engine.WorldReset += Clear;
        }

        private static void Clear()
        {
            states.Clear();
            order.Clear();
            runner = null;
            lastTickFrame = -1;
        }

        /// <summary>The tween of that component, registered on first use.</summary>
        public static TweenState StateOf(DOTweenAnimation anim)
        {
            TweenState state;
            if (!states.TryGetValue(anim, out state))
            {
                state = new TweenState(anim);
                states.Add(anim, state);
                order.Add(state);
            }
            return state;
        }

        public static void Remove(DOTweenAnimation anim)
        {
            TweenState state;
            if (states.TryGetValue(anim, out state))
            {
                state.killed = true;
                states.Remove(anim);
                order.Remove(state);
            }
        }

        public static List<TweenState> WithId(string id)
        {
            List<TweenState> found = new List<TweenState>();
            foreach (TweenState state in order)
            {
                if (state.anim.id == id && state.anim != null)
                {
                    found.Add(state);
                }
            }
            return found;
        }

        private static void EnsureRunner()
        {
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenRunner>();
            }
        }

        /// <summary>Advances every playing tween; runs at most once a frame.</summary>
        public static void Tick()
        {
            if (lastTickFrame == Time.frameCount)
            {
                return;
            }
            lastTickFrame = Time.frameCount;
            foreach (TweenState state in order.ToArray())
            {
                if (state.killed)
                {
                    continue;
                }
                if (state.anim == null)
                {
                    Remove(state.anim);
                    continue;
                }
                state.Advance(state.anim.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        internal sealed class TweenState
        {
            public readonly DOTweenAnimation anim;
            public bool killed;
            private bool started;
            private bool playing;
            private bool complete;
            private float elapsed;

            // The target's value when the tween first played, and the values at t = 0 and t = 1 of this play.
            private bool captured;
            private Vector3 startV3;
            private Color startColor;
            private float startFloat;
            private Vector3 fromV3;
            private Vector3 toV3;
            private Color fromColor;
            private Color toColor;
            private float fromFloat;
            private float toFloat;
            private string toText = "";
            private Component valueTarget;
            private Transform transformTarget;
            private bool hasValueTarget;

            public TweenState(DOTweenAnimation anim)
            {
                this.anim = anim;
            }

            /// <summary>Finds the target and reads its start value; done once, when the tween first plays.</summary>
            private void Capture()
            {
                captured = true;
                transformTarget = anim.TargetTransform();
                switch (anim.animationType)
                {
                    case DOTweenAnimationType.Move:
                        startV3 = transformTarget.position;
                        break;
                    case DOTweenAnimationType.LocalMove:
                    case DOTweenAnimationType.PunchPosition:
                    case DOTweenAnimationType.ShakePosition:
                        startV3 = transformTarget.localPosition;
                        break;
                    case DOTweenAnimationType.Rotate:
                        startV3 = transformTarget.eulerAngles;
                        break;
                    case DOTweenAnimationType.LocalRotate:
                        startV3 = transformTarget.localEulerAngles;
                        break;
                    case DOTweenAnimationType.Scale:
                    case DOTweenAnimationType.PunchScale:
                    case DOTweenAnimationType.ShakeScale:
                        startV3 = transformTarget.localScale;
                        break;
                    case DOTweenAnimationType.Color:
                        valueTarget = anim.ColorTarget(false);
                        startColor = DOTweenAnimation.GetColor(valueTarget);
                        break;
                    case DOTweenAnimationType.Fade:
                        valueTarget = anim.ColorTarget(true);
                        startFloat = DOTweenAnimation.GetAlpha(valueTarget);
                        break;
                    case DOTweenAnimationType.Text:
                        valueTarget = anim.TextTarget();
                        break;
                }
                CheckValueTarget();
            }

            /// <summary>
            /// Colour, fade and text tweens need a component to drive. Without one the tween still runs its time
            /// and calls onComplete (the game waits on those callbacks), and a warning says what is missing.
            /// </summary>
            private void CheckValueTarget()
            {
                bool needsValueTarget = anim.animationType == DOTweenAnimationType.Color
                    || anim.animationType == DOTweenAnimationType.Fade
                    || anim.animationType == DOTweenAnimationType.Text;
                hasValueTarget = needsValueTarget && valueTarget != null;
                if (needsValueTarget && !hasValueTarget)
                {
                    Debug.LogWarning("DOTweenAnimation '" + anim.id + "' on " + anim.name + ": nothing to " + anim.animationType
                        + " (no CanvasGroup, Graphic, SpriteRenderer or text on the target); it only keeps time.");
                }
            }

            /// <summary>The ends of this play, from the start value and the end value set on the component now.</summary>
            private void SetEnds()
            {
                switch (anim.animationType)
                {
                    case DOTweenAnimationType.PunchPosition:
                    case DOTweenAnimationType.ShakePosition:
                    case DOTweenAnimationType.PunchScale:
                    case DOTweenAnimationType.ShakeScale:
                        fromV3 = startV3;
                        toV3 = anim.endValueV3;
                        break;
                    case DOTweenAnimationType.Color:
                        {
                            Color end = anim.isRelative ? Add(startColor, anim.endValueColor) : anim.endValueColor;
                            fromColor = anim.isFrom ? end : startColor;
                            toColor = anim.isFrom ? startColor : end;
                        }
                        break;
                    case DOTweenAnimationType.Fade:
                        {
                            float end = anim.isRelative ? startFloat + anim.endValueFloat : anim.endValueFloat;
                            fromFloat = anim.isFrom ? end : startFloat;
                            toFloat = anim.isFrom ? startFloat : end;
                        }
                        break;
                    case DOTweenAnimationType.Text:
                        toText = anim.endValueString ?? "";
                        break;
                    default:
                        {
                            Vector3 end = anim.isRelative ? startV3 + anim.endValueV3 : anim.endValueV3;
                            fromV3 = anim.isFrom ? end : startV3;
                            toV3 = anim.isFrom ? startV3 : end;
                        }
                        break;
                }
            }

            private static Color Add(Color a, Color b)
            {
                return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
            }

            /// <summary>Rewinds to the start value and plays from the beginning, delay included.</summary>
            public void Restart()
            {
                if (killed)
                {
                    return;
                }
                if (!captured)
                {
                    Capture();
                }
                SetEnds();
                started = true;
                complete = false;
                playing = true;
                elapsed = 0f;
                Apply(0f, 0);
                EnsureRunner();
            }

            public void Pause()
            {
                playing = false;
            }

            public void Complete()
            {
                if (killed || !started || complete || anim.loops < 0)
                {
                    return;
                }
                Finish();
            }

            public void Advance(float dt)
            {
                if (!playing || killed)
                {
                    return;
                }
                if (TargetGone())
                {
                    DOTweenRegistry.Remove(anim);
                    return;
                }
                elapsed += dt;
                float t = elapsed - anim.delay;
                if (t < 0f)
                {
                    return;
                }
                if (anim.duration <= 0f)
                {
                    Finish();
                    return;
                }
                int loop = (int)(t / anim.duration);
                if (anim.loops >= 0 && loop >= Math.Max(1, anim.loops))
                {
                    Finish();
                    return;
                }
                float local = (t - loop * anim.duration) / anim.duration;
                Apply(local, loop);
            }

            /// <summary>The target was destroyed while the tween lived (DOTween then kills the tween silently).</summary>
            private bool TargetGone()
            {
                return transformTarget == null || (hasValueTarget && valueTarget == null);
            }

            private void Finish()
            {
                int lastLoop = Math.Max(1, anim.loops) - 1;
                if (!TargetGone())
                {
                    Apply(1f, lastLoop);
                }
                playing = false;
                complete = true;
                if (anim.autoKill)
                {
                    // Stays known to its component, so later restarts find it dead and do nothing.
                    killed = true;
                    order.Remove(this);
                }
                if (anim.onComplete != null)
                {
                    try
                    {
                        anim.onComplete.Invoke();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("DOTween onComplete callback error (" + anim.name + ", id " + anim.id + "): " + e);
                    }
                }
            }

            /// <summary>Sets the target's value at linear position <paramref name="linear"/> (0..1) of loop <paramref name="loop"/>.</summary>
            private void Apply(float linear, int loop)
            {
                if (TargetGone())
                {
                    return;
                }
                if (anim.loopType == LoopType.Yoyo && loop % 2 == 1)
                {
                    linear = 1f - linear;
                }
                float e = EaseMath.Evaluate(anim.easeType, linear);
                switch (anim.animationType)
                {
                    case DOTweenAnimationType.Move:
                        transformTarget.position = Lerp(fromV3, toV3, e);
                        break;
                    case DOTweenAnimationType.LocalMove:
                        transformTarget.localPosition = Lerp(fromV3, toV3, e);
                        break;
                    // Each Euler component is lerped on its own, so a turn from 350 to 10 degrees
                    // sweeps 340 degrees back through 180. DOTween's default fast rotate mode
                    // would take the 20-degree way.
                    case DOTweenAnimationType.Rotate:
                        transformTarget.eulerAngles = Lerp(fromV3, toV3, e);
                        break;
                    case DOTweenAnimationType.LocalRotate:
                        transformTarget.localEulerAngles = Lerp(fromV3, toV3, e);
                        break;
                    case DOTweenAnimationType.Scale:
                        transformTarget.localScale = Lerp(fromV3, toV3, e);
                        break;
                    case DOTweenAnimationType.PunchPosition:
                        transformTarget.localPosition = fromV3 + toV3 * Punch(linear);
                        break;
                    case DOTweenAnimationType.PunchScale:
                        transformTarget.localScale = fromV3 + toV3 * Punch(linear);
                        break;
                    case DOTweenAnimationType.ShakePosition:
                        transformTarget.localPosition = fromV3 + Shake(toV3, linear);
                        break;
                    case DOTweenAnimationType.ShakeScale:
                        transformTarget.localScale = fromV3 + Shake(toV3, linear);
                        break;
                    case DOTweenAnimationType.Color:
                        DOTweenAnimation.SetColor(valueTarget, new Color(
                            fromColor.r + (toColor.r - fromColor.r) * e,
                            fromColor.g + (toColor.g - fromColor.g) * e,
                            fromColor.b + (toColor.b - fromColor.b) * e,
                            fromColor.a + (toColor.a - fromColor.a) * e));
                        break;
                    case DOTweenAnimationType.Fade:
                        DOTweenAnimation.SetAlpha(valueTarget, fromFloat + (toFloat - fromFloat) * e);
                        break;
                    case DOTweenAnimationType.Text:
                        {
                            // Shows the first round(length × e) characters of the end text. For
                            // example, "Hello" at e = 0.5 gives 2.5, which Math.Round rounds to
                            // even, so "He" is shown. The target's old text is dropped at once,
                            // whereas DOTween's text tween keeps the part of the old text that the
                            // new one hasn't reached yet.
                            int count = (int)Math.Round(toText.Length * Math.Clamp(e, 0f, 1f));
                            DOTweenAnimation.SetText(valueTarget, toText.Substring(0, count));
                        }
                        break;
                }
            }

            private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
            {
                return a + (b - a) * t;
            }

            /// <summary>An oscillation that dies out, 0 at both ends.</summary>
            private float Punch(float t)
            {
                if (t >= 1f)
                {
                    return 0f;
                }
                float oscillations = Math.Max(1, anim.vibrato) * 0.5f;
                return MathF.Sin(t * MathF.PI * 2f * oscillations) * (1f - t);
            }

            /// <summary>A random offset within the strength, shrinking to none at the end.</summary>
            private static Vector3 Shake(Vector3 strength, float t)
            {
                if (t >= 1f)
                {
                    return Vector3.zero;
                }
                float k = 1f - t;
                // A new random offset is drawn on every call, each axis uniform within ±strength
                // and scaled by 1 − t, so vibrato plays no part here. DOTween's shake instead
                // moves between random points whose number depends on vibrato and duration.
                return new Vector3(
                    strength.x * UnityEngine.Random.Range(-1f, 1f) * k,
                    strength.y * UnityEngine.Random.Range(-1f, 1f) * k,
                    strength.z * UnityEngine.Random.Range(-1f, 1f) * k);
            }
        }
    }

    /// <summary>The "[DOTween]" object's component: advances the tweens in Update.</summary>
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTweenRegistry.Tick();
        }
    }
}
