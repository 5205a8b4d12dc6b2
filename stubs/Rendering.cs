// Stand-in for the Unity engine: a plain replacement, not Unity itself, that lets the game's
// scripts run outside the editor. This file holds what draws or plays; nothing is drawn, and a
// sound only prints its clip's name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
        public Color color = Color.white;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Color GetColor(string name) => colors.GetValueOrDefault(name);

        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class ParticleSystem : Component
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() => Console.WriteLine("sound: " + clip.name);
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class Slider : Behaviour
    {
        float current;
        public float maxValue = 1;

        /// <summary>
        /// Kept between 0 and maxValue.
        /// </summary>
        public float value
        {
            get => current;
            set => current = Math.Clamp(value, 0, maxValue);
        }
    }
}
