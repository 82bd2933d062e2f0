// Stand-in for the engine's renderers: Renderer, SpriteRenderer, LineRenderer, SpriteMask, ParticleSystem. They hold their properties; nothing is drawn.
using System;

namespace UnityEngine
{
    /// <summary>Draws its object with a material; material gives this renderer's own copy of the shared one, as in the engine.</summary>
    public class Renderer : Component
    {
        Material shared;
        bool ownMaterial;
        bool enabledValue = true;

        public bool enabled { get => enabledValue; set => enabledValue = value; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>The material this renderer was given, shared with others (a default sprite material until one is set).</summary>
        public Material sharedMaterial
        {
            get => shared ??= new Material(Shader.Find("Sprites/Default"));
            set
            {
                shared = value;
                ownMaterial = false;
            }
        }

        /// <summary>This renderer's own material: a copy of the shared one made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null)
                {
                    shared = new Material(shared) { name = shared.name + " (Instance)" };
                    ownMaterial = true;
                }
                return shared;
            }
            set => sharedMaterial = value;
        }
    }

    /// <summary>Draws a sprite tinted by color.</summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Draws a line through its positions (two at first).</summary>
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];

        public float startWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, Math.Max(value, 0));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            positions[index] = position;
        }
    }

    /// <summary>Masks sprites with a sprite's shape, optionally only over a range of sorting orders.</summary>
    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
        public bool isCustomRangeActive { get; set; }
        public int frontSortingOrder { get; set; }
        public int backSortingOrder { get; set; }
    }

    /// <summary>A particle emitter: counts the particles asked for; nothing is simulated.</summary>
    public class ParticleSystem : Component
    {
        bool playing;

        public bool isPlaying => playing;

        /// <summary>Particles emitted by Emit so far.</summary>
        public int particleCount { get; private set; }

        public void Play() => playing = true;

        public void Stop() => playing = false;

        public void Emit(int count) => particleCount += Math.Max(count, 0);
    }
}
