namespace Design_Pattners.Composite
{
    /// <summary>
    /// A component that owns no children.
    /// </summary>
    interface ILeaf : IComponent
    {
    }
}
