using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers the scene builders use to do what Unity's scene and prefab files do: create objects
/// under a parent, add components, set serialized fields by name, and make texts and buttons.
/// </summary>
public static class Build
{
    /// <summary>
    /// A new GameObject under parent (or at the root); inactive if active is false.
    /// </summary>
    public static GameObject Object(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform);
        if (!active)
            go.SetActive(false);
        return go;
    }

    /// <summary>
    /// A new GameObject with one component of type T.
    /// </summary>
    public static T Object<T>(string name, GameObject parent = null, bool active = true) where T : Component
    {
        return Object(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// A new GameObject with a RectTransform.
    /// </summary>
    public static RectTransform Rect(string name, GameObject parent, bool active = true)
    {
        return Object<RectTransform>(name, parent, active);
    }

    /// <summary>
    /// Sets a field (public, private or [SerializeField], declared on the type or a base type), as
    /// Unity's deserialiser would for a scene or prefab.
    /// </summary>
    public static void Set(object obj, string member, object value)
    {
        Field(obj, member).SetValue(obj, value);
    }

    /// <summary>
    /// Reads a field by name (private included).
    /// </summary>
    public static object Get(object obj, string member)
    {
        return Field(obj, member).GetValue(obj);
    }

    private static FieldInfo Field(object obj, string member)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = obj.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo field = t.GetField(member, flags);
            if (field != null)
                return field;
        }

        throw new MissingMemberException(obj.GetType().Name, member);
    }

    /// <summary>
    /// A text object (TextMeshProUGUI) holding text.
    /// </summary>
    public static TMP_Text Text(string name, GameObject parent, string text, bool active = true)
    {
        var label = Object<TextMeshProUGUI>(name, parent, active);
        label.text = text;
        return label;
    }

    /// <summary>
    /// An image with a blank placeholder sprite.
    /// </summary>
    public static Image Image(string name, GameObject parent, bool active = true)
    {
        var image = Object<Image>(name, parent, active);
        image.sprite = Sprite(name);
        return image;
    }

    /// <summary>
    /// A plain button whose child "Label" text is the label; click runs onClick.
    /// </summary>
    public static Button Button(string label, GameObject parent, Action onClick)
    {
        var go = Object(label, parent);
        var button = go.AddComponent<Button>();
        Text("Label", go, label);
        button.onClick += onClick;
        return button;
    }

    /// <summary>
    /// A menu button as the menu's prefab has it: Animator (default state "button-idle"; the
    /// "button-appear" drop calls EmitImpactParticles on landing), Button, AudioSource and SfxPlayer,
    /// then T (AnimatedButton or a subclass) and the "Label" child.
    /// </summary>
    public static T MenuButton<T>(string label, GameObject parent, Action onClick) where T : AnimatedButton
    {
        var go = Object(label, parent);
        var animator = go.AddComponent<Animator>();
        animator.AddState("button-idle", 0f);
        animator.AddState("button-appear", 0.25f, "button-idle", (0.2f, "EmitImpactParticles"));
        var button = go.AddComponent<Button>();
        go.AddComponent<AudioSource>();
        go.AddComponent<SfxPlayer>();
        var animatedButton = go.AddComponent<T>();
        animatedButton.hoverSfx = Clip("button-hover");
        animatedButton.landingSfx = Clip("button-landing");
        animatedButton.enableSpawnAnimation = true;
        Text("Label", go, label);
        button.onClick += onClick;
        return animatedButton;
    }

    public static AnimatedButton MenuButton(string label, GameObject parent, Action onClick)
    {
        return MenuButton<AnimatedButton>(label, parent, onClick);
    }

    /// <summary>
    /// A sound player (SfxPlayer unless T says otherwise) with the AudioSource it plays through.
    /// </summary>
    public static T Sfx<T>(string name, GameObject parent) where T : Component
    {
        var go = Object(name, parent);
        go.AddComponent<AudioSource>();
        return go.AddComponent<T>();
    }

    public static SfxPlayer Sfx(string name, GameObject parent)
    {
        return Sfx<SfxPlayer>(name, parent);
    }

    /// <summary>
    /// An input prompt: icon image and label text as children (InputPrompt finds both in Awake).
    /// </summary>
    public static InputPrompt Prompt(string label, GameObject parent)
    {
        var go = Object(label, parent);
        var prompt = go.AddComponent<InputPrompt>();
        prompt.pcIcon = Sprite("icon-pc");
        prompt.xbIcon = Sprite("icon-xbox");
        prompt.psIcon = Sprite("icon-ps");
        Image("Icon", go);
        Text("Label", go, label);
        return prompt;
    }

    /// <summary>
    /// A blank placeholder sprite (the art can't be had).
    /// </summary>
    public static Sprite Sprite(string name)
    {
        return new Sprite(name);
    }

    /// <summary>
    /// A silent placeholder audio clip.
    /// </summary>
    public static AudioClip Clip(string name)
    {
        return new AudioClip(name);
    }
}
