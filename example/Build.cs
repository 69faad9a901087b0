// Helpers the scene builders use to make what a scene file would hold: UI objects placed in screen pixels,
// buttons wired to their handlers, blank placeholder art and sounds of a given length.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static class Build
    {
        static readonly Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();
        static readonly Dictionary<string, AudioClip> Clips = new Dictionary<string, AudioClip>();

        /// <summary>A blank placeholder sprite, one per name.</summary>
        public static Sprite Sprite(string name)
        {
            if (!Sprites.TryGetValue(name, out var sprite) || sprite == null) Sprites[name] = sprite = UnityEngine.Sprite.Placeholder(name);
            return sprite;
        }

        /// <summary>A silent clip of the given length, one per name.</summary>
        public static AudioClip Clip(string name, float seconds)
        {
            if (!Clips.TryGetValue(name, out var clip) || clip == null)
                Clips[name] = clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
            return clip;
        }

        /// <summary>A plain object under parent (or at the root of the scene being built).</summary>
        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Obj<T>(string name, Transform parent = null) where T : Component => Obj(name, parent).AddComponent<T>();

        /// <summary>A UI object centred at (x, y) screen pixels with the given size.</summary>
        public static RectTransform Ui(string name, Transform parent, float x, float y, float w, float h, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var rect = (RectTransform)go.transform;
            if (parent != null) rect.SetParent(parent, false);
            rect.position = new Vector3(x, y, 0);
            rect.sizeDelta = new Vector2(w, h);
            go.SetActive(active);
            return rect;
        }

        public static T Ui<T>(string name, Transform parent, float x, float y, float w, float h) where T : Component =>
            Ui(name, parent, x, y, w, h).gameObject.AddComponent<T>();

        /// <summary>A full-screen UI root.</summary>
        public static RectTransform FullScreen(string name, Transform parent = null, bool active = true) =>
            Ui(name, parent, 683, 384, 1366, 768, active);

        public static Image Image(string name, Transform parent, float x, float y, float w, float h, string sprite = null, bool raycast = false)
        {
            var image = Ui<Image>(name, parent, x, y, w, h);
            image.sprite = sprite == null ? null : Sprite(sprite);
            image.raycastTarget = raycast;
            return image;
        }

        public static Text Text(string name, Transform parent, float x, float y, string text = "")
        {
            var label = Ui<Text>(name, parent, x, y, 200, 40);
            label.text = text;
            label.raycastTarget = false;
            return label;
        }

        public static NumberText Number(string name, Transform parent, float x, float y)
        {
            var number = Ui<NumberText>(name, parent, x, y, 80, 40);
            number.GetComponent<Text>().raycastTarget = false;
            return number;
        }

        /// <summary>A button whose click calls the handler, as a scene file's persistent listener would.</summary>
        public static Button Button(string name, Transform parent, float x, float y, float w, float h, UnityAction onClick)
        {
            var image = Image(name, parent, x, y, w, h, name, true);
            var button = image.gameObject.AddComponent<Button>();
            if (onClick != null) button.onClick.AddPersistentListener(onClick);
            return button;
        }

        /// <summary>Wires a pointer event of an area to a handler, as an EventTrigger in a scene file would.</summary>
        public static void On(Component area, EventTriggerType type, UnityAction handler)
        {
            var trigger = area.GetComponent<EventTrigger>() ?? area.gameObject.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddPersistentListener(handler);
            trigger.triggers.Add(entry);
        }

        /// <summary>An asset made like a prefab: never awake itself, Instantiate makes live copies.</summary>
        public static GameObject Prefab(Func<GameObject> build) => Host.Prefab(build);

        /// <summary>A state machine behaviour of type T.</summary>
        public static T Behaviour<T>() where T : StateMachineBehaviour => ScriptableObject.CreateInstance<T>();
    }
}
