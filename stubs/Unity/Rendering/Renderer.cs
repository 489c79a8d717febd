// Stand-in for Unity (Renderer, SpriteRenderer, Sprite, ParticleSystem): state only, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public int sortingOrder;
        public bool enabled = true;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>A blank placeholder; extra: made with a name.</summary>
    public sealed class Sprite : Object
    {
        public Sprite(string name)
        {
            objectName = name;
        }
    }

    public sealed class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
