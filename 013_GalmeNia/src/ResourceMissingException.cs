using System;

namespace GalmeNia
{
	/// <summary>
	/// Thrown when a resource, a component required by a procedure, is missing.
	/// </summary>
	public class ResourceMissingException : System.ApplicationException
	{
		/// <summary>
		/// Constructs new exception based on an another exception.
		/// </summary>
		/// <param name="message">Exception message.</param>
		/// <param name="innerException">Exception that initiated the a ResourceMissingException to
		/// be thrown.</param>
		public ResourceMissingException( string message, Exception innerException ) : base( message, innerException ) {}

		/// <summary>
		/// Constructs new exception with a message.
		/// </summary>
		/// <param name="message">Exception message.</param>
		public ResourceMissingException( string message ) : base( message ) {}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ResourceMissingException() {}
	}
}
