/*
 * Bullet kinds, each carrying an integer value from 10 (Normal) to 1000 (Nuke).
 */
namespace PelroZa {
    enum BulletType
    {
        Normal = 10,
        Bomb = 160,
        SuperFire = 40,
        Stomp = 50,
        Nuke = 1000
    }
}
