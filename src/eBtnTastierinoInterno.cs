/*
 * Internal keypad button codes; lowercase none is an alias for NONE, both zero.
 */
using System.IO.Ports;

namespace galneTra
{
   public enum eBtnTastierinoInterno
   {
    NONE = 0,   
    PROG = 9,
    FREEVEND=10,
    TOTCOUNT = 11,
    none = NONE,
   }
}
