/*
 * Names the two interpolation modes: linear and cubic.
 */
namespace PelroZa
{
    public enum Interpolation
    {
        Linear,
        Cubic
    }
}
