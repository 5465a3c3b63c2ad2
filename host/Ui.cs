using System;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What a scene file would hold, made in code: objects, UI widgets, blank assets and navigation links.
/// </summary>
public static class Ui
{
    /// <summary>
    /// A new object under the parent (or at the scene root), active or not.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A new object under the parent carrying the component.
    /// </summary>
    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    public static TextMeshProUGUI Tmp(string name, Transform parent, string text = "")
    {
        var tmp = Add<TextMeshProUGUI>(name, parent);
        tmp.text = text;
        return tmp;
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    public static Image Image(string name, Transform parent, bool active = true)
    {
        var image = Add<Image>(name, parent, active);
        image.sprite = Sprite();
        return image;
    }

    /// <summary>
    /// A trigger box of that size on the object: a hitbox, a hit spot or a zone.
    /// </summary>
    public static BoxCollider2D TriggerBox(GameObject go, Vector2 size)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = true;
        return box;
    }

    public static CanvasGroup Group(string name, Transform parent, float alpha = 1f, bool active = true)
    {
        var group = Add<CanvasGroup>(name, parent, active);
        group.alpha = alpha;
        return group;
    }

    /// <summary>
    /// A button with a label child; the click calls the handler, as the inspector's onClick would.
    /// </summary>
    public static Button Button(string name, Transform parent, UnityAction onClick = null, string label = null)
    {
        var button = Add<Button>(name, parent);
        Add<Image>("Image", button.transform);
        if (label != null)
            Tmp("Label", button.transform, label);
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Links the selectables up and down in the given order (left and right too when horizontal).
    /// </summary>
    public static void Chain(bool horizontal, params Selectable[] items)
    {
        for (int i = 0; i < items.Length; i++)
        {
            var navigation = items[i].navigation;
            navigation.mode = Navigation.Mode.Explicit;
            Selectable previous = i > 0 ? items[i - 1] : null;
            Selectable next = i < items.Length - 1 ? items[i + 1] : null;
            if (horizontal)
            {
                navigation.selectOnLeft = previous;
                navigation.selectOnRight = next;
            }
            else
            {
                navigation.selectOnUp = previous;
                navigation.selectOnDown = next;
            }
            items[i].navigation = navigation;
        }
    }

    /// <summary>
    /// A tween as the inspector would set it up; the callback is wired to onComplete.
    /// </summary>
    public static DOTweenAnimation Tween(GameObject on, string id, DOTweenAnimationType type, float duration, UnityAction onComplete = null)
    {
        var tween = on.AddComponent<DOTweenAnimation>();
        tween.id = id;
        tween.animationType = type;
        tween.duration = duration;
        tween.isIndependentUpdate = true;
        if (onComplete != null)
        {
            tween.hasOnComplete = true;
            tween.onComplete.AddListener(onComplete);
        }
        return tween;
    }

    public static AudioSource Source(string name, Transform parent)
    {
        var source = Add<AudioSource>(name, parent);
        source.playOnAwake = false;
        return source;
    }

    public static AudioClip Clip(string name, float length = AudioClip.DefaultLength)
    {
        return new AudioClip(name, length);
    }

    public static AudioClip[] Clips(string name, int count)
    {
        return Many(count, i => Clip(name + " " + i));
    }

    public static Sprite Sprite()
    {
        return new Sprite();
    }

    public static Sprite[] Sprites(int count)
    {
        return Many(count, i => Sprite());
    }

    public static Material Material(string name = "Material")
    {
        return new Material(Shader.Find("Sprites/Default")) { name = name };
    }

    public static T[] Many<T>(int count, Func<int, T> make)
    {
        var items = new T[count];
        for (int i = 0; i < count; i++)
            items[i] = make(i);
        return items;
    }
}
