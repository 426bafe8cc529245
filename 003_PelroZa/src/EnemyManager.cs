/*
 * Keeps a fixed pool of enemies, created and loaded once in the constructor, and reuses them when
 * the level asks for a new one. The shared Enemies list is split into nine fixed blocks, one per
 * enemy kind and difficulty, and each block has an order list holding its local indices from least
 * to most recently spawned. AddEnemy maps a type string to a block, revives the first dead enemy
 * there, or recycles the least recently spawned one if none is dead, and moves the chosen index to
 * the back of that block's order list.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace PelroZa
{
    class EnemyManager
    {
        Level Level;
        /// <summary>
        /// Set during one AddEnemy call to record whether a dead enemy was found; its value is not
        /// used between calls.
        /// </summary>
        bool DidReset;
        /// <summary>
        /// MaxTotalEnemies is the pool size, 180, plus one on level 10; MaxEnemies stays at the
        /// pool size.
        /// </summary>
        public int MaxTotalEnemies;
        public int MaxEnemies;

        private int MaxEasyKangaroo = 30;
        /// <summary>
        /// Each order list holds every local index of its block exactly once; the front is the
        /// least recently spawned enemy and the back is the most recent.
        /// </summary>
        public List<int> EasyKangarooOrder = new List<int>();

        private int MaxMediumKangaroo = 30;
        public List<int> MediumKangarooOrder = new List<int>();

        private int MaxHardKangaroo = 30;
        public List<int> HardKangarooOrder = new List<int>();

        private int MaxHeadEasy = 15;
        public List<int> HeadOrderEasy = new List<int>();

        private int MaxFeetEasy = 15;
        public List<int> FeetOrderEasy = new List<int>();

        private int MaxHeadMedium = 15;
        public List<int> HeadOrderMedium = new List<int>();

        private int MaxFeetMedium = 15;
        public List<int> FeetOrderMedium = new List<int>();

        private int MaxHeadHard = 15;
        public List<int> HeadOrderHard = new List<int>();

        private int MaxFeetHard = 15;
        public List<int> FeetOrderHard = new List<int>();
        
        /// <summary>
        /// Layout by index: easy, medium and hard kangaroos at 0–29, 30–59 and 60–89; easy heads
        /// 90–104, easy feet 105–119, medium heads 120–134, medium feet 135–149, hard heads
        /// 150–164, hard feet 165–179. AddEnemy relies on this order.
        /// </summary>
        public List<Enemy> Enemies = new List<Enemy>();
        
        public EnemyManager(Level lev)
        {
            Level = lev;
            // 3 × 30 kangaroos plus 6 × 15 heads and feet gives 180.
            MaxTotalEnemies = MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + MaxFeetEasy + MaxHeadMedium + MaxFeetMedium + MaxHeadHard + MaxFeetHard;
            MaxEnemies = MaxTotalEnemies;
            // Only the total count grows on level 10; no extra enemy is added to the pool here.
            if (Engine.LevelDetails.LevelToLoad == 10)
            {
                MaxTotalEnemies++;
            }
            // Initialize easy kangaroos
            for (int i = 0; i < MaxEasyKangaroo; i++)
            {
                // Order lists start ascending, so before any spawns the lowest index is the one
                // treated as oldest.
                EasyKangarooOrder.Add(i);
                // Every enemy is built at the origin and loads its content now, so spawning later
                // only needs Reset.
                var en = new EnemyKangaroo(Level, Vector2.Zero, 0, (int)EnemyLife.EasyKangaroo, "Easy");
                en.LoadContent();
                Enemies.Add(en);
            }

            // Initialize medium kangaroos
            for (int i = 0; i < MaxMediumKangaroo; i++)
            {
                MediumKangarooOrder.Add(i);
                var en = new EnemyKangaroo(Level, Vector2.Zero, 0, (int)EnemyLife.MediumKangaroo, "Medium");
                en.LoadContent();
                Enemies.Add(en);
            }

            // Initialize hard kangaroos
            for (int i = 0; i < MaxHardKangaroo; i++)
            {
                HardKangarooOrder.Add(i);
                var en = new EnemyKangaroo(Level, Vector2.Zero, 0, (int)EnemyLife.HardKangaroo, "Hard");
                en.LoadContent();
                Enemies.Add(en);
            }

            // Initialize easy heads
            for (int i = 0; i < MaxHeadEasy; i++)
            {
                HeadOrderEasy.Add(i);
                var en = new EnemyHead(Level, Vector2.Zero, 0, (int)EnemyLife.Head, "Easy");
                en.LoadContent();
                Enemies.Add(en);
            }

            // Initialize easy feet
            for (int i = 0; i < MaxFeetEasy; i++)
            {
                FeetOrderEasy.Add(i);
                var en = new EnemyFeet(Level, Vector2.Zero, 0, (int)EnemyLife.Feet, "Easy");
                en.LoadContent();
                Enemies.Add(en);
            }

            // Initialize medium heads
            for (int i = 0; i < MaxHeadMedium; i++)
            {
                HeadOrderMedium.Add(i);
                var en = new EnemyHead(Level, Vector2.Zero, 0, (int)EnemyLife.Head, "Medium");
                en.LoadContent();
                Enemies.Add(en);
            }

            // Initialize medium feet
            for (int i = 0; i < MaxFeetMedium; i++)
            {
                FeetOrderMedium.Add(i);
                var en = new EnemyFeet(Level, Vector2.Zero, 0, (int)EnemyLife.Feet, "Medium");
                en.LoadContent();
                Enemies.Add(en);
            }

            // Initialize hard heads
            for (int i = 0; i < MaxHeadHard; i++)
            {
                HeadOrderHard.Add(i);
                var en = new EnemyHead(Level, Vector2.Zero, 0, (int)EnemyLife.Head, "Hard");
                en.LoadContent();
                Enemies.Add(en);
            }

            // Initialize hard feet
            for (int i = 0; i < MaxFeetHard; i++)
            {
                FeetOrderHard.Add(i);
                var en = new EnemyFeet(Level, Vector2.Zero, 0, (int)EnemyLife.Feet, "Hard");
                en.LoadContent();
                Enemies.Add(en);
            }
        }

        /// <summary>
        /// Spawns an enemy of the named kind at pos by reusing a pooled instance. Dead instances
        /// are preferred, lowest index first; otherwise the oldest live one is moved.
        /// </summary>
        public void AddEnemy(string type, Vector2 pos)
        {
            DidReset = false;
            switch (type)
            {
                // Kangaroo_0, Kangaroo_1 and Kangaroo_2 map to the easy, medium and hard kangaroo
                // blocks.
                case "Kangaroo_0":
                    for (int i = 0; i < MaxEasyKangaroo; i++)
                    {
                        // The first dead enemy in the block is reused, not the oldest dead one.
                        if (!Enemies[i].IsAlive)
                        {
                            DidReset = true;
                            Enemies[i].Reset(pos);
                            // Remove works by value, so the index is moved from wherever it is to
                            // the back, marking it as the most recent spawn.
                            EasyKangarooOrder.Remove(i);
                            EasyKangarooOrder.Add(i);
                            break;
                        }
                    }

                    // Every enemy in the block is alive, so the oldest one is taken: with order
                    // [5, 9, …] enemy 5 is moved to pos and the order becomes [9, …, 5].
                    if (!DidReset)
                    {
                        var id = EasyKangarooOrder[0];
                        Enemies[id].Reset(pos);
                        EasyKangarooOrder.RemoveAt(0);
                        EasyKangarooOrder.Add(id);
                    }
                    break;
                case "Kangaroo_1":
                    for (int i = 0; i < MaxMediumKangaroo; i++)
                    {
                        // Medium kangaroos start after the 30 easy ones, so local index i is
                        // Enemies[30 + i].
                        if (!Enemies[MaxEasyKangaroo + i].IsAlive)
                        {
                            DidReset = true;
                            Enemies[MaxEasyKangaroo + i].Reset(pos);
                            MediumKangarooOrder.Remove(i);
                            MediumKangarooOrder.Add(i);
                            break;
                        }
                    }

                    if (!DidReset)
                    {
                        var id = MediumKangarooOrder[0];
                        Enemies[MaxEasyKangaroo + id].Reset(pos);
                        MediumKangarooOrder.RemoveAt(0);
                        MediumKangarooOrder.Add(id);
                    }
                    break;
                case "Kangaroo_2":
                    for (int i = 0; i < MaxHardKangaroo; i++)
                    {
                        // Hard kangaroos start at index 60.
                        if (!Enemies[MaxEasyKangaroo + MaxMediumKangaroo + i].IsAlive)
                        {
                            DidReset = true;
                            Enemies[MaxEasyKangaroo + MaxMediumKangaroo + i].Reset(pos);
                            HardKangarooOrder.Remove(i);
                            HardKangarooOrder.Add(i);
                            break;
                        }
                    }

                    if (!DidReset)
                    {
                        var id = HardKangarooOrder[0];
                        Enemies[MaxEasyKangaroo + MaxMediumKangaroo + id].Reset(pos);
                        HardKangarooOrder.RemoveAt(0);
                        HardKangarooOrder.Add(id);
                    }
                    break;
                case "HeadEasy":
                    for (int i = 0; i < MaxHeadEasy; i++)
                    {
                        // Easy heads start at index 90, after all three kangaroo blocks.
                        if (!Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + i].IsAlive)
                        {
                            DidReset = true;
                            Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + i].Reset(pos);
                            HeadOrderEasy.Remove(i);
                            HeadOrderEasy.Add(i);
                            break;
                        }
                    }

                    if (!DidReset)
                    {
                        var id = HeadOrderEasy[0];
                        Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + id].Reset(pos);
                        HeadOrderEasy.RemoveAt(0);
                        HeadOrderEasy.Add(id);
                    }
                    break;
                case "FeetEasy":
                    for (int i = 0; i < MaxFeetEasy; i++)
                    {
                        // Easy feet start at index 105.
                        if (!Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + i].IsAlive)
                        {
                            DidReset = true;
                            Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + i].Reset(pos);
                            FeetOrderEasy.Remove(i);
                            FeetOrderEasy.Add(i);
                            break;
                        }
                    }

                    if (!DidReset)
                    {
                        var id = FeetOrderEasy[0];
                        Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + id].Reset(pos);
                        FeetOrderEasy.RemoveAt(0);
                        FeetOrderEasy.Add(id);
                    }
                    break;
                case "HeadMedium":
                    for (int i = 0; i < MaxHeadMedium; i++)
                    {
                        // Medium heads start at index 120.
                        if (!Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + MaxFeetEasy + i].IsAlive)
                        {
                            DidReset = true;
                            Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + MaxFeetEasy + i].Reset(pos);
                            HeadOrderMedium.Remove(i);
                            HeadOrderMedium.Add(i);
                            break;
                        }
                    }

                    if (!DidReset)
                    {
                        var id = HeadOrderMedium[0];
                        Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + MaxFeetEasy + id].Reset(pos);
                        HeadOrderMedium.RemoveAt(0);
                        HeadOrderMedium.Add(id);
                    }
                    break;
                case "FeetMedium":
                    for (int i = 0; i < MaxFeetMedium; i++)
                    {
                        // Medium feet start at index 135.
                        if (!Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + MaxFeetEasy + MaxHeadMedium + i].IsAlive)
                        {
                            DidReset = true;
                            Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + MaxFeetEasy + MaxHeadMedium + i].Reset(pos);
                            FeetOrderMedium.Remove(i);
                            FeetOrderMedium.Add(i);
                            break;
                        }
                    }

                    if (!DidReset)
                    {
                        var id = FeetOrderMedium[0];
                        Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + MaxFeetEasy + MaxHeadMedium + id].Reset(pos);
                        FeetOrderMedium.RemoveAt(0);
                        FeetOrderMedium.Add(id);
                    }
                    break;
                case "HeadHard":
                    for (int i = 0; i < MaxHeadHard; i++)
                    {
                        // Hard heads start at index 150.
                        if (!Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + MaxFeetEasy + MaxHeadMedium + MaxFeetMedium + i].IsAlive)
                        {
                            DidReset = true;
                            Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + MaxFeetEasy + MaxHeadMedium + MaxFeetMedium + i].Reset(pos);
                            HeadOrderHard.Remove(i);
                            HeadOrderHard.Add(i);
                            break;
                        }
                    }

                    if (!DidReset)
                    {
                        var id = HeadOrderHard[0];
                        Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + MaxFeetEasy + MaxHeadMedium + MaxFeetMedium + id].Reset(pos);
                        HeadOrderHard.RemoveAt(0);
                        HeadOrderHard.Add(id);
                    }
                    break;
                case "FeetHard":
                    for (int i = 0; i < MaxFeetHard; i++)
                    {
                        // Hard feet start at index 165, the last block; 30 + 30 + 30 + 15 × 5 =
                        // 165.
                        if (!Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + MaxFeetEasy + MaxHeadMedium + MaxFeetMedium + MaxHeadHard + i].IsAlive)
                        {
                            DidReset = true;
                            Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + MaxFeetEasy + MaxHeadMedium + MaxFeetMedium + MaxHeadHard + i].Reset(pos);
                            FeetOrderHard.Remove(i);
                            FeetOrderHard.Add(i);
                            break;
                        }
                    }

                    if (!DidReset)
                    {
                        var id = FeetOrderHard[0];
                        Enemies[MaxEasyKangaroo + MaxMediumKangaroo + MaxHardKangaroo + MaxHeadEasy + MaxFeetEasy + MaxHeadMedium + MaxFeetMedium + MaxHeadHard + id].Reset(pos);
                        FeetOrderHard.RemoveAt(0);
                        FeetOrderHard.Add(id);
                    }
                    break;
                default:
                    // An unknown type string throws before any enemy or order list is changed.
                    throw new Exception("Enemy " + type + " is not defined");

            }
        }

    }
}
