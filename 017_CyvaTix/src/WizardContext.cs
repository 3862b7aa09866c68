using System;

namespace CyvaTix
{
	/// <summary>
	/// WizardContext - the state one wizard shares between its pages; PageManager keeps one per
	///                 launched wizard on its context stack
	/// </summary>
	public class WizardContext
	{
		public WizardContext()
		{
		}

		/// <summary>
		/// GetWizardID() - the wizard's number (-1, as for no wizard, unless a wizard says otherwise)
		/// </summary>
		public virtual int GetWizardID()
		{
			return -1;
		}

		/// <summary>
		/// GetWizardName() - the wizard's name in the skin keys of its pages
		/// </summary>
		public virtual String GetWizardName()
		{
			return null;
		}

		/// <summary>
		/// OnWizardCanceled() - called by PageManager.CancelCurrentWizard before the wizard's pages are popped
		/// </summary>
		public virtual void OnWizardCanceled()
		{
		}

		/// <summary>
		/// ReleaseResources() - called by PageManager when the context is popped
		/// </summary>
		public virtual void ReleaseResources()
		{
		}
	}
}
