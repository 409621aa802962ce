/*
 * Three valve speeds numbered 0 to 2, slowest first.
 */
namespace galneTra
{
    public enum eValveSpeed
    {
        slow = 0,
        normal,
        fast
    }
}
