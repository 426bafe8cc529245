/*
 * Pools short-lived visual effects so that none are allocated during play. The constructor fills
 * fixed-size lists of hidden, non-looping EventAnimations and FloatingTexts. AddAnimation then
 * restarts one entry, picked by a string name, at a given position. Each pool's counter advances
 * after every use and wraps to zero at the pool's maximum, so once a pool is used up its oldest
 * entry restarts even if it is still playing. The dirt patch list is supplied from outside and
 * reused by activity and placement order. ResetAll rebuilds the animation and text pools but
 * leaves the dirt patch list empty until a new one is supplied.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class AnimationManager
    {
        public List<EventAnimation> Shinies = new List<EventAnimation>();

        public List<EventAnimation> ShootExplosions = new List<EventAnimation>();
        public List<EventAnimation> ShellSmoke = new List<EventAnimation>();
        public List<EventAnimation> EnemySmoke = new List<EventAnimation>();
        public List<EventAnimation> KillExplosion = new List<EventAnimation>();
        public List<EventAnimation> Shockwave = new List<EventAnimation>();
        public List<EventAnimation> JumpClouds = new List<EventAnimation>();

        public List<Dirtpatch> Dirtpatches = new List<Dirtpatch>();
        public List<FloatingText> Texts = new List<FloatingText>();

        /// <summary>
        /// Next slot to restart in each pool; AddAnimation advances these and wraps each one back
        /// to 0 at its pool's maximum.
        /// </summary>
        public int shootExploCounter = 0;
        public int SparkleCount = 0;
        public int EnemySmokeCount = 0;
        public int ShellSmokeCount = 0;
        public int KillExplosionCount = 0;
        public int ShockwaveCount = 0;
        public int DirtpatchCount = 0;
        public int TextCount = 0;
        public int JumpCloudCount = 0;

        /// <summary>
        /// Pool sizes: Initialize builds this many entries, and AddAnimation wraps its counters at
        /// these values.
        /// </summary>
        public int MaxShootExplosions = 100;
        public int MaxSparkles = 100;
        public int MaxEnemySmoke = 100;
        public int MaxShellSmoke = 30;
        public int MaxKillExplosion = 30;
        public int MaxShockwave = 30;
        /// <summary>
        /// Number of dirt patch slots AddAnimation scans, so a supplied dirt patch list needs at
        /// least this many entries.
        /// </summary>
        public int MaxDirtpatch = 200;

        /// <summary>
        /// Indices of placed dirt patches, oldest placement first; a reused index is moved to the
        /// end.
        /// </summary>
        public List<int> DirtpatchOrder = new List<int>();
        /// <summary>
        /// Text pool size; the last slot, MaxText-1, is kept for the ammo text, and the others
        /// cycle as score texts.
        /// </summary>
        public int MaxText = 50;
        public int MaxJumpClouds = 5;

        public AnimationManager()
        {
            Initialize();
        }

        /// <summary>
        /// Every animation is built with playnow false and visible false, so pooled effects stay
        /// hidden until AddAnimation calls Reset on them.
        /// </summary>
        private void Initialize()
        {
            for (int a = 0; a < MaxShootExplosions; a++)
            {
                ShootExplosions.Add(new EventAnimation(Vector2.Zero, "Sprites/Effects/explo", 6, false));
                ShootExplosions[a].visible = false;
            }
            for (int a = 0; a < MaxJumpClouds; a++)
            {
                JumpClouds.Add(new EventAnimation(Vector2.Zero, "Sprites/Effects/BigCloud", 5, false));
                JumpClouds[a].visible = false;
            }

            for (int a = 0; a < MaxSparkles; a++)
            {
                Shinies.Add(new EventAnimation(Vector2.Zero, "Sprites/Effects/SparkleAnimation", 4, false));
                Shinies[a].visible = false;
            }

            for (int a = 0; a < MaxEnemySmoke; a++)
            {
                EnemySmoke.Add(new EventAnimation(Vector2.Zero, "Sprites/Effects/BigCloud", 5, false));
                EnemySmoke[a].visible = false;
            }

            for (int a = 0; a < MaxShellSmoke; a++)
            {
                ShellSmoke.Add(new EventAnimation(Vector2.Zero, "Sprites/Effects/SmallCloud", 9, false));
                ShellSmoke[a].visible = false;
                ShellSmoke[a].mAnimation.FrameTime = 0.03f;
            }
            for (int a = 0; a < MaxKillExplosion; a++)
            {
                KillExplosion.Add(new EventAnimation(Vector2.Zero, "Sprites/Effects/big_explosion", 12, false));
                KillExplosion[a].visible = false;
                KillExplosion[a].mAnimation.FrameTime = 0.05f;
            }
            for (int a = 0; a < MaxKillExplosion; a++)
            {
                Shockwave.Add(new EventAnimation(Vector2.Zero, "Sprites/Effects/shockwave", 5, false));
                Shockwave[a].visible = false;
                Shockwave[a].mAnimation.FrameTime = 0.03f;
            }



            // Builds MaxText-1 score texts (49 at the default of 50), so the ammo text added after
            // the loop lands at index MaxText-1.
            for (int a = 0; a < MaxText-1; a++)
            {

                Texts.Add(new FloatingText(Vector2.Zero, "score_100"));
            }
            Texts.Add(new FloatingText(Vector2.Zero, "ammo_text"));
        }
        /// <summary>
        /// Clears every pool and rebuilds it through Initialize, except Dirtpatches, which stays
        /// empty until CreateDirtpatchList is called again; the counters keep their values, which
        /// stay in range because the pool sizes are unchanged.
        /// </summary>
        public void ResetAll()
        {
            Shinies.Clear();

            ShootExplosions.Clear();
            ShellSmoke.Clear();
            EnemySmoke.Clear();
            KillExplosion.Clear();
            Shockwave.Clear();

            Dirtpatches.Clear();
            Texts.Clear();

            JumpClouds.Clear();

            Initialize();
        }

        /// <summary>
        /// Stores the caller's list reference itself; it must hold at least MaxDirtpatch entries
        /// because AddAnimation indexes up to that count.
        /// </summary>
        public void CreateDirtpatchList(List<Dirtpatch> list)
        {
            Dirtpatches = list;
        }



        /// <summary>
        /// Replaces the text pool with the caller's list, which needs at least MaxText entries
        /// because AddAnimation indexes slot MaxText-1 for the ammo text.
        /// </summary>
        public void CreateTextList(List<FloatingText> list)
        {
            Texts = list;
        }

        /// <summary>
        /// Restarts one pooled effect at pos, chosen by a case-sensitive name, and throws on an
        /// unknown name. Example: with MaxJumpClouds at 5 and JumpCloudCount at 4, slot 4 is reset
        /// and the counter becomes 5 and wraps to 0, so a sixth cloud restarts slot 0.
        /// </summary>
        public void AddAnimation(string name, Vector2 pos)
        {
            bool hasReset = false;
            switch (name)
            {
                case "JumpCloud":
                    JumpClouds[JumpCloudCount].Reset(pos);
                    JumpCloudCount++;
                    if (JumpCloudCount >= MaxJumpClouds)
                        JumpCloudCount = 0;
                    break;
                case "ShootExplosion":
                    ShootExplosions[shootExploCounter].Reset(pos);
                    shootExploCounter++;
                    if (shootExploCounter >= MaxShootExplosions)
                        shootExploCounter = 0;
                    break;
                case "Sparkle":
                    Shinies[SparkleCount].Reset(pos);
                    SparkleCount++;
                    if (SparkleCount >= MaxSparkles)
                        SparkleCount = 0;
                    break;
                case "EnemySmoke":
                    EnemySmoke[EnemySmokeCount].Reset(pos);
                    EnemySmokeCount++;
                    if (EnemySmokeCount >= MaxEnemySmoke)
                        EnemySmokeCount = 0;
                    break;
                case "ShellSmoke":
                    ShellSmoke[ShellSmokeCount].Reset(pos);
                    ShellSmokeCount++;
                    if (ShellSmokeCount >= MaxShellSmoke)
                        ShellSmokeCount = 0;
                    break;
                case "KillExplosion":
                    KillExplosion[KillExplosionCount].Reset(pos);
                    KillExplosionCount++;
                    if (KillExplosionCount >= MaxKillExplosion)
                        KillExplosionCount = 0;
                    break;
                case "Shockwave":
                    Shockwave[ShockwaveCount].Reset(pos);
                    ShockwaveCount++;
                    if (ShockwaveCount >= MaxShockwave)
                        ShockwaveCount = 0;
                    break;
                case "Score_100":
                    Texts[TextCount].Reset(pos);
                    TextCount++;
                    // Wraps before the reserved last slot: with MaxText at 50, score texts cycle
                    // through indices 0 to 48.
                    if (TextCount >= MaxText-1)
                        TextCount = 0;
                    break;
                case "Ammo":
                    Texts[MaxText-1].Reset(pos);
                    break;
                case "Dirtpatch":
                    {
                        // Takes the first inactive patch and moves its index to the end of the
                        // placement order, so each index appears there at most once.
                        for (int i = 0; i < MaxDirtpatch; ++i)
                        {
                            if (!Dirtpatches[i].Active)
                            {
                                hasReset = true;
                                Dirtpatches[i].Reset(pos);
                                DirtpatchOrder.Remove(i);
                                DirtpatchOrder.Add(i);
                                break;
                            }
                        }
                        // All MaxDirtpatch patches are active, so the one placed longest ago (the
                        // front of DirtpatchOrder) moves to pos and becomes the newest.
                        if (!hasReset)
                        {
                            int id = DirtpatchOrder[0];
                            Dirtpatches[id].Reset(pos);
                            DirtpatchOrder.RemoveAt(0);
                            DirtpatchOrder.Add(id);
                        }
                    }
                    break;
                default:
                    throw new Exception("Animation " + name + " is not defined");
            }
        }
    }
}
