/*
 * Pairs a timeout with a survival level's enemy waves; copies of the struct share the same Waves
 * list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PelroZa
{
    struct SurvivalLevel
    {
        public float Timeout;
        public List<EnemyWave> Waves;
    }
}
