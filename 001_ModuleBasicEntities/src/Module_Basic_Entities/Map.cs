using Design_Pattners.Composite;
using System.Collections.Generic;

namespace Module_Basic_Entities
{
    public abstract class Map : MapComponent, IComposite
    {
        public Map() { }
        /// <summary>
        /// Creates the child list on first call; on later calls it empties it, dropping every
        /// child.
        /// </summary>
        public override void Init()
        {
            if (_children == null)
                _children = new List<IComponent>();
            else
                _children.Clear();

            foreach (MapComponent m in _children)
            {
                m.Init();
            }
        }

        public List<IComponent> _children { get; private set; }

        /// <summary>
        /// Counts layers through the whole tree, because each child reports its own count and a
        /// Layer reports 1.
        /// </summary>
        public override int NumChildLayers
        {
            get { int x = 0; foreach (MapComponent m in _children) { x += m.NumChildLayers; } return x; }
            set { base.NumChildLayers = value; }
        }

        /// <summary>
        /// The child is initialised before it is added, so a nested map arrives with an empty child
        /// list.
        /// </summary>
        public override void Add<T>(T c)
        {
            c.Init();
            _children.Add(c);
        }

        public override void Remove<T>(T c)
        {
            _children.Remove(c);
        }

        /// <summary>
        /// Get layer at specified index in _children list
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Layer GetLayerAt(int index)
        {
            // The index counts layers only, in list order, going into nested maps; other
            // components take no slot.
            if (index > NumChildLayers)
                return null;

            Layer l = null;
            int i = 0;

            // Iterate while index not equals current index...
            foreach (MapComponent m in _children)
            {
                // Current component is Layer?
                if (m is Layer)
                {
                    // Found specified layer
                    if (i == index)
                    {
                        l = (Layer)m;
                        break;
                    }
                    i++; // Increase current index
                }
                else
                {
                    // Search recursively for layer
                    l = GetLayerAt((Map)m, index, ref i);

                    if (l != null)
                        break;
                }
            }

            return l;
        }

        /// <summary>
        /// Looks through the children of the map and the maps nested in it, and moves the shared
        /// counter past every layer it sees.
        /// </summary>
        private Layer GetLayerAt(Map map, int index, ref int curIndex)
        {
            Layer l = null;

            foreach (MapComponent m in map._children)
            {
                if (m is Layer)
                {
                    if (curIndex++ == index)
                    {
                        l = (Layer)m;
                        break;
                    }
                }
                else if ((l = GetLayerAt((Map)m, index, ref curIndex)) != null)
                    break;
            }

            return l;
        }

        /// <summary>
        /// Children draw in list order, so later children are drawn on top.
        /// </summary>
        public override void Draw(float gameTime)
        {
            foreach (MapComponent m in _children)
            {
                m.Draw(gameTime);
            }
        }
    }
}
