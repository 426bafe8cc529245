/*
 * Names the possible targets: shooter, cleaner, enemy, ammo box or none.
 */
namespace PelroZa
{
    enum Target { Shooter, Cleaner, Enemy, AmmoBox, None }
}
