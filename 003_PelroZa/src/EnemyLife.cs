/*
 * Integer life values per enemy kind; the medium and hard kangaroo values come from the easy one:
 * 80 × 1.5 = 120 and 80 × 2 = 160.
 */
namespace PelroZa {
    enum EnemyLife
    {
        EasyKangaroo = 80,
        MediumKangaroo = (int)(EasyKangaroo * 1.5f),
        HardKangaroo = (int)(EasyKangaroo * 2f),
        Head = 10,
        Feet = 10,
        Boss = 4000
    }
}
