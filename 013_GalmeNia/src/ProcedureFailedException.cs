using System;

namespace GalmeNia
{
	/// <summary>
	/// Generated when a procedure executing non-interactively encounters an error.
	/// </summary>
	public class ProcedureFailedException : System.ApplicationException
	{
		/// <summary>
		/// Constructs new exception based on an another exception.
		/// </summary>
		/// <param name="message">Exception message.</param>
		/// <param name="innerException">Exception that initiated the a ProcedureFailedException to
		/// be thrown.</param>
		public ProcedureFailedException( string message, Exception innerException ) : base( message, innerException ) {}

		/// <summary>
		/// Constructs new exception with a message.
		/// </summary>
		/// <param name="message">Exception message.</param>
		public ProcedureFailedException( string message ) : base( message ) {}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ProcedureFailedException() {}
	}
}
