/*
 * Builds smoke emitters of the one kind chosen at construction and keeps them in a list that
 * Update steps through in order. Every emitter shares one Random instance. The kind picks the
 * emitter class, sprite and count argument, and any other EmitterType makes AddEmitter add
 * nothing.
 */
#region Using Statements

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace PelroZa
{
	class EmitterSpawner
	{
		private Level level;
		private EmitterType Type;
		public List<Emitter> Emitters = new List<Emitter>();
		System.Random random = new System.Random();

		public EmitterSpawner(Level lvl, EmitterType type)
		{
			level = lvl;
			Type = type;
		}

		public void AddEmitter(Vector2 position)
		{
			if (Type == EmitterType.EnemySmoke)
			{
				Emitters.Add(new EmitterEnemySmoke(level, position, random, "Sprites/Effects/BigCloud", 5));
			}
			else if (Type == EmitterType.ShellSmoke)
			{
				// Shell smoke is placed 32 pixels left of and 48 pixels above the given point.
				Emitters.Add(new EmitterShellSmoke(level, position + new Vector2(-32, -48), random, "Sprites/Effects/SmallCloud", 9));
			}
		}

		public void Update()
		{
			foreach (Emitter e in Emitters)
			{
				e.Update();
			}
		}
	}
}
