/*
 * Five manufacturer values, implicitly numbered 0 for SAMSUNG through 4 for ZTE.
 */
namespace CyneRel.MobileAdapter
{
    public enum Manufacturer
    {
        SAMSUNG,
        HTC,
        PUBLIC,
        NOKIA,
        ZTE
    }
}
