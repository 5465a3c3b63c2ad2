// Stand-in for DOTween Pro's DOTweenAnimation component (DOTween not available here).
using System;
using Anima2D;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// One tween set up as the inspector would: what it animates (<see cref="animationType"/>) on which
    /// <see cref="target"/> (this object when empty), the end value, duration, delay, loops and
    /// <see cref="onComplete"/>. The start value is read from the target when the tween first plays; each
    /// restart rewinds to it and plays to the end value set at that moment. Tweens run on DOTween's own
    /// clock, so they keep playing while their object is inactive, and stop when the target is destroyed.
    /// "ById" calls act on the tweens of this GameObject with that id; "AllById" calls on every tween with
    /// that id in the world.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        /// <summary>The component animated; empty means this GameObject (its Transform, or the first colour target on it).</summary>
        public Component target;
        public DOTweenAnimationType animationType = DOTweenAnimationType.Move;
        public Ease easeType = Ease.OutQuad;
        public float duration = 1f;
        public float delay;
        /// <summary>1 plays once; -1 loops forever.</summary>
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool isRelative;
        public bool isFrom;
        /// <summary>Runs on unscaled time, so it plays while Time.timeScale is 0.</summary>
        public bool isIndependentUpdate;
        /// <summary>Plays on Start. Off by default here: a tween plays only when configured or asked to.</summary>
        public bool autoPlay;
        /// <summary>When set, a finished tween is killed and later restarts do nothing (as in DOTween). Off by default here.</summary>
        public bool autoKill;

        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = new Color(1f, 1f, 1f, 1f);
        public string endValueString = "";
        /// <summary>Number of oscillations of punch and shake tweens.</summary>
        public int vibrato = 10;

        /// <summary>Kept as the inspector's toggle; onComplete is invoked whenever the tween completes.</summary>
        public bool hasOnComplete;
        public UnityEvent onComplete = new UnityEvent();

        private void Awake()
        {
            DOTweenRegistry.StateOf(this);
        }

        private void Start()
        {
            if (autoPlay)
            {
                DOTweenRegistry.StateOf(this).Restart();
            }
        }

        private void OnDestroy()
        {
            DOTweenRegistry.Remove(this);
        }

        /// <summary>Restarts the tweens of this GameObject whose id matches.</summary>
        public void DORestartById(string id)
        {
            foreach (DOTweenAnimation anim in GetComponents<DOTweenAnimation>())
            {
                if (anim.id == id)
                {
                    DOTweenRegistry.StateOf(anim).Restart();
                }
            }
        }

        /// <summary>Restarts every tween in the world whose id matches.</summary>
        public void DORestartAllById(string id)
        {
            foreach (DOTweenRegistry.TweenState state in DOTweenRegistry.WithId(id))
            {
                state.Restart();
            }
        }

        /// <summary>Pauses every tween in the world whose id matches.</summary>
        public void DOPauseAllById(string id)
        {
            foreach (DOTweenRegistry.TweenState state in DOTweenRegistry.WithId(id))
            {
                state.Pause();
            }
        }

        /// <summary>Pauses the tweens of this GameObject.</summary>
        public void DOPause()
        {
            foreach (DOTweenAnimation anim in GetComponents<DOTweenAnimation>())
            {
                DOTweenRegistry.StateOf(anim).Pause();
            }
        }

        /// <summary>Sends the started, unfinished tweens of this GameObject to their end and calls their onComplete (no effect on infinite loops).</summary>
        public void DOComplete()
        {
            foreach (DOTweenAnimation anim in GetComponents<DOTweenAnimation>())
            {
                DOTweenRegistry.StateOf(anim).Complete();
            }
        }

        // ---- the value a tween drives ----

        internal Transform TargetTransform()
        {
            return target != null ? target.transform : transform;
        }

        internal Component ColorTarget(bool fade)
        {
            if (IsColorTarget(target, fade))
            {
                return target;
            }
            GameObject go = target != null ? target.gameObject : gameObject;
            if (fade)
            {
                CanvasGroup group = go.GetComponent<CanvasGroup>();
                if (group != null)
                {
                    return group;
                }
            }
            Graphic graphic = go.GetComponent<Graphic>();
            if (graphic != null)
            {
                return graphic;
            }
            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                return sprite;
            }
            SpriteMeshInstance mesh = go.GetComponent<SpriteMeshInstance>();
            if (mesh != null)
            {
                return mesh;
            }
            return null;
        }

        private static bool IsColorTarget(Component c, bool fade)
        {
            if (c == null)
            {
                return false;
            }
            return (fade && c is CanvasGroup) || c is Graphic || c is SpriteRenderer || c is SpriteMeshInstance;
        }

        internal Component TextTarget()
        {
            if (target is TextMeshProUGUI || target is Text)
            {
                return target;
            }
            GameObject go = target != null ? target.gameObject : gameObject;
            Component tmp = go.GetComponent<TextMeshProUGUI>();
            if (tmp != null)
            {
                return tmp;
            }
            return go.GetComponent<Text>();
        }

        internal static Color GetColor(Component c)
        {
            if (c is Graphic graphic) return graphic.color;
            if (c is SpriteRenderer sprite) return sprite.color;
            if (c is SpriteMeshInstance mesh) return mesh.color;
            return new Color(1f, 1f, 1f, 1f);
        }

        internal static void SetColor(Component c, Color color)
        {
            if (c is Graphic graphic) graphic.color = color;
            else if (c is SpriteRenderer sprite) sprite.color = color;
            else if (c is SpriteMeshInstance mesh) mesh.color = color;
        }

        internal static float GetAlpha(Component c)
        {
            if (c is CanvasGroup group) return group.alpha;
            return GetColor(c).a;
        }

        internal static void SetAlpha(Component c, float alpha)
        {
            if (c is CanvasGroup group)
            {
                group.alpha = alpha;
                return;
            }
            Color color = GetColor(c);
            SetColor(c, new Color(color.r, color.g, color.b, alpha));
        }

        internal static void SetText(Component c, string value)
        {
            if (c is TextMeshProUGUI tmp) tmp.text = value;
            else if (c is Text text) text.text = value;
        }
    }
}
