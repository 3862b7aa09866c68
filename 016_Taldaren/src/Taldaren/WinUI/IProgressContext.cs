/*
 * Declares what a progress display offers running work: title and message text, a numeric range
 * with stepping, and cancellation by event or flag.
 */
namespace Taldaren.WinUI
{
	public interface IProgressContext
	{
		event System.ComponentModel.CancelEventHandler CancelEvent;

		void Start();
		void Start( int minimum, int maximum );
		void SetRange( int minimum, int maximum );
		void SetTitle( string title );
		void SetMessage( string message );
		void SetActionText( string actionText );
		void SetStep( int step );
		void SetValue( int value );
		void PerformStep();
		void End();

		bool IsAborting { get; }

		/// <summary>
		/// Both properties are write-only, so callers can set them but cannot read them back.
		/// </summary>
		bool Cancelable { set; }
		bool ShowProgressBar { set; }
	}
}
