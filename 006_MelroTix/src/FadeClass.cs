/*
 * Steps a form's opacity by 0.10 per timer tick, down toward 0 when m_bFade is set and up toward 1
 * otherwise. All state is static, so each construction replaces the form and direction and clears
 * m_ExitFlag. TimerEventProcessor stops FadeTimer, changes the opacity and re-enables the timer
 * until the limit is reached, then sets m_ExitFlag instead. WantFading returns false only when a
 * stored application value is NO.
 */
using System;
using System.Windows.Forms;

namespace MelroTix
{
   public class FadeClass
   {
      // declare a Timer instance
      public static System.Windows.Forms.Timer FadeTimer = new System.Windows.Forms.Timer();
      public static System.Windows.Forms.Form m_prg;
      public static bool m_ExitFlag;
      public static bool m_bFade; 

      public FadeClass(System.Windows.Forms.Form prg, bool bFade)
      {
         m_prg = prg;
         m_bFade = bFade;
         m_ExitFlag = false;
      }

      public static bool WantFading()
      {
		   object yORn;
		   bool wantFading = true;		
		   yORn = GalmeNia.CRegistryAccess.GetInstance().GetAppValue("TechRepair", "AppFading", false);
		   
		   // The comparison is exact and case-sensitive, so a missing value or something like "no"
		   // leaves fading on.
		   if (yORn != null  &&  yORn.Equals("NO") == true)
		   {
			   wantFading = false;
		   }

	      return wantFading;
      }

      public static void TimerEventProcessor(Object myObject,
                                              EventArgs myEventArgs)
      {
         FadeTimer.Stop();

         if (m_bFade)
         {
            m_prg.Opacity -= .10;
            if (m_prg.Opacity == 0)
            {
               m_ExitFlag = true;
            }
            else
               FadeTimer.Enabled = true;
         }
         else
         {
            m_prg.Opacity += .10;
            if (m_prg.Opacity == 1)
            {
               m_ExitFlag = true;
            }
            else
               FadeTimer.Enabled = true;
         }
      }
   }
}
