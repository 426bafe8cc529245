/*
 * Marks a component that keeps its child components in a list.
 */
using System.Collections.Generic;

namespace Design_Pattners.Composite
{
    interface IComposite : IComponent
    {
        List<IComponent> _children { get; }
    }
}
