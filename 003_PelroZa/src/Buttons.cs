/*
 * Declares callback signatures for button or key input events and for controller connection
 * changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PelroZa
{
    delegate void InputDelegate(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed);
    public delegate void ControllerDelegate(PlayerIndex index, bool connected);
}
