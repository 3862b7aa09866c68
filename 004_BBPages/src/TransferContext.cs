/*
 * Gives the transfer wizard its context, which supplies only the wizard's ID and name to the page
 * framework and holds no state.
 */
using CyvaTix;

using MelroTix;
using BBPages;

using GalmeNia;

namespace BBPages
{
	/// <summary>
	/// Summary description for TransferWizard.
	/// </summary>
	public class TransferContext : WizardContext
	{
        public TransferContext()
		{
		}

        public override int GetWizardID()
        {
            return (int)WIZARDS.kTransferWizard;
        }

        public override string GetWizardName()
        {
            return "TransferWizard";
        }
       
	}
}
