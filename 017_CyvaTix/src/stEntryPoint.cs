namespace CyvaTix
{
	/// <summary>
	/// stEntryPoint - values of the WizardEntryPoint property that the pages compare with
	///                (EXE_PRERESCUE is what /SecurityWiz sets)
	/// </summary>
	public enum stEntryPoint
	{
		EXE_NORMAL = 0,
		EXE_PRERESCUE = 4
	}
}
