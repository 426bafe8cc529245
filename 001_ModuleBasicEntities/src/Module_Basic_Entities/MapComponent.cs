/*
 * Base for map parts: NumChildLayers counts layers added or removed directly, while Map overrides
 * it to sum its children's counts.
 */
using Design_Pattners.Composite;

namespace Module_Basic_Entities
{
    public abstract class MapComponent : IComponent
    {
        public virtual int NumChildLayers { get; set; }

        public virtual void Add<T>(T c) where T : IComponent
        {
            // Subclasses of Layer, such as Layer2D, count too.
            if (c is Layer)
                NumChildLayers++;
        }

        public virtual void Remove<T>(T c) where T : IComponent
        {
            if (c is Layer)
                NumChildLayers--;
        }

        public abstract void Init();
        public abstract void Draw(float gameTime);
    }
}
