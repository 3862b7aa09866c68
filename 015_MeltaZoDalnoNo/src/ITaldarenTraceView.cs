/*
 * Contract for a view that takes status messages as plain strings.
 */
namespace MeltaZo.DalnoNo
{
	public interface ITaldarenTraceView
	{
		void TraceStatus(string message);
	}
}
