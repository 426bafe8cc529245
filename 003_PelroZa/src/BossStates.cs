/*
 * Boss state values: Medium 2666 and Dying 1333 are two-thirds and one-third of EnemyLife.Boss's
 * 4000, truncated.
 */
namespace PelroZa {
    enum BossStates
    {
        Healthy = 0,
        Medium = 2666,
        Dying = 1333,
        Dead = 0
    }
}
