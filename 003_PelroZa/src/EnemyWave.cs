/*
 * Plain data for one spawn wave: when it starts, which spawn point it uses, a timeout, the list of
 * enemy ids, and counters for deployment progress with a 3-second door wait.
 */
using System.Collections.Generic;

namespace PelroZa
{
    class EnemyWave
    {
        public float startTime;
        public int spawnPoint;
        public float timeout;
        public List<int> enemies;
        public int enemiesDeployed;
        public float timeSinceLastEnemy;
        public bool deployed = false;
        public float waitOnDoor = 3f;

        public EnemyWave()
        {

        }

        public EnemyWave(float start, int spawn, float _timeout, List<int> _enemies)
        {
            startTime = start;
            spawnPoint = spawn;
            timeout = _timeout;
            // The list is kept by reference, so later changes to it by the caller show up here.
            enemies = _enemies;
        }
    }
}
