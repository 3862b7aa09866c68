/*
 * Bundles two ResourceManager references and a CultureInfo as public fields, with no behavior of
 * its own.
 */
using System.Resources;

namespace MelroTix
{
   public class BBResources
   {
      public ResourceManager rmRes;
      public ResourceManager rmNon;
      public  System.Globalization.CultureInfo ciRes;
   }
}
