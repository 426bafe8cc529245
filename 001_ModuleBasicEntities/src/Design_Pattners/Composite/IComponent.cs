/*
 * Common contract for map parts: setup, per-frame drawing, adding and removing children.
 */
namespace Design_Pattners.Composite
{
    public interface IComponent
    {
        void Init();
        void Draw(float gameTime);
        void Add<T>(T c) where T : IComponent;
        void Remove<T>(T c) where T : IComponent;
    }
}
