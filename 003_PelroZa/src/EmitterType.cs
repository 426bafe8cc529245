/*
 * Names the two emitter kinds: enemy smoke and shell smoke.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    enum EmitterType { EnemySmoke, ShellSmoke };
}
