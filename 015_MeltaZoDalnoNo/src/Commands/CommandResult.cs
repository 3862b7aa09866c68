/*
 * Outcome codes a command reports: success, error, or cancellation.
 */
namespace MeltaZo.DalnoNo.Commands
{
	public enum CommandResult
	{
		ReturnSuccess,
		ReturnError,
		ReturnCancelled,
	}
}
