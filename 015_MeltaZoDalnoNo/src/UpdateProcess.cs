/*
 * Declares the public UpdateProcess class, which has no members.
 */
using System.Security.Cryptography;
using System.Windows.Forms;

namespace MeltaZo.DalnoNo
{
    public class UpdateProcess
    {
    }
    
}
