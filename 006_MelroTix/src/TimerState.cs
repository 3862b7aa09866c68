/*
 * Holds a System.Threading.Timer, a myMethodDelegate and an int named nShutdownSeconds as public
 * fields, with no behavior.
 */
using MelroTix;

namespace MelroTix
{
   internal class TimerState
      {
      public System.Threading.Timer tmr;
      public myMethodDelegate       myD;

      public int nShutdownSeconds;
   }
}
