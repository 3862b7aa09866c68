namespace GalmeNia
{
    public partial class Fader
    {
        /// <summary>
        /// Fading is on unless the product key's TechRepair\AppFading is "NO".
        /// </summary>
        public static bool WantFading()
        {
            object yORn = CRegistryAccess.GetInstance().GetAppValue("TechRepair", "AppFading", false);
            return !(yORn != null && yORn.Equals("NO"));
        }
    }
}
