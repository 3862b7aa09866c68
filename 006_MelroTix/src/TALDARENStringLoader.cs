/*
 * Serves strings through one lazily created instance that holds two ResourceManagers and a
 * CultureInfo. The private constructor leaves all three null, so SetResourceManagers must run
 * before GetString or GetNonTranslatedString. Both lookups pass the same stored culture.
 */
using System.Text;
using System.Resources;
using System.Globalization;

namespace MelroTix
{
   public class TALDARENStringLoader
   {
      static TALDARENStringLoader s_onlyInstance = null;
      private ResourceManager m_translated;
      private ResourceManager m_nonTranslated;
      private CultureInfo m_cultureInfo;

      public static TALDARENStringLoader GetInstance()
      {
         if (s_onlyInstance == null)
         {
            s_onlyInstance = new TALDARENStringLoader();
         }
         return s_onlyInstance;
      }

      /// <summary>
      /// ResourceManager.GetString returns null when the name is not in the resources, so callers
      /// can receive null.
      /// </summary>
      public string GetString (string resourceName)
      {
        string szForReturn = m_translated.GetString(resourceName, m_cultureInfo);
         return szForReturn;
      }

      public string GetNonTranslatedString (string resourceName)
      {
        string szForReturn = m_nonTranslated.GetString(resourceName, m_cultureInfo);
        return szForReturn;
      }

      /// <summary>
      /// Creates the instance if needed and replaces all three references for every later lookup,
      /// so calling it again switches resources or culture for every caller.
      /// </summary>
      public static void SetResourceManagers (ResourceManager transRes, ResourceManager nonTransRes,
                                              CultureInfo cultureInfo)
      {
         TALDARENStringLoader loader = GetInstance();
         loader.m_translated = transRes;
         loader.m_nonTranslated = nonTransRes;
         loader.m_cultureInfo = cultureInfo;
      }

      private TALDARENStringLoader ()
      {
         m_translated = null;
         m_nonTranslated = null;
         m_cultureInfo = null;
      }
   }
}
