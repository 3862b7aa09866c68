using System;

namespace GalmeNia
{
	/// <summary>
	/// Generated when a procedure executing non-interactively requires user interaction.
	/// </summary>
	public class ProcedureCanceledException : System.ApplicationException
	{
		/// <summary>
		/// Constructs new exception based on an another exception.
		/// </summary>
		/// <param name="message">Exception message.</param>
		/// <param name="innerException">Exception that initiated the ProcedureCanceledException to
		/// be thrown.</param>
		public ProcedureCanceledException( string message, Exception innerException ) : base( message, innerException ) {}

		/// <summary>
		/// Constructs new exception with a message.
		/// </summary>
		/// <param name="message">Exception message.</param>
		public ProcedureCanceledException( string message ) : base( message ) {}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ProcedureCanceledException() {}
	}
}
