#region Using Statements


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace PelroZa {
    /// <summary>
    /// Base class for a game screen; every member is a no-op, so a subclass overrides only the
    /// hooks it needs.
    /// </summary>
    public class State {
        public State() {
        }


        public virtual void Enter() {//Wird aufgerufen wenn der State aktiviert wird
        }

        public virtual void Exit() {//Wird aufgerufen wenn der State deaktiviert wird
        }

        public virtual void Update(GameTime gameTime) {
        }

        public virtual void Draw() {
        }

        public virtual void Input() {
        }
    }
}
