/*
 * Declares an empty public class whose constructor performs no work.
 */
using System.Data.Common;
using System.Data.OleDb;
using System.Windows.Forms;

namespace MelroTix
{
    public class CheckFreeSpace
    {
        #region constructor
        public CheckFreeSpace()
        {
  
        }
        #endregion
    }
}
