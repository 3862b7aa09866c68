using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using GalmeNia;
using MelroTix;

namespace CyvaTix
{
	public interface IWizardHost
	{
		// a callback to allow an error message to be displayed
		void HandleError(stRegError reError);					
		// a callback to allow the host to set it's title
		void SetTaskBarTitle(String sz);
		// notify
		void NotifyBackupStarted();
		void NotifyBackupRunning();
		void NotifyBackupComplete();
		// simulate a rollover
		void SimulateRegionRollover(String regionName, bool highlight);
		// allow a wizard to show a temporary message in the "destaging window"
		void ShowMessage(String message, bool cancel, uint delay, int whichWizard);
		void ShowMessage(String message, bool cancel, uint delay);
		void ShowMessage(String message, int whichWizard);
		void ShowMessage(String message);
	}

	/// <summary>
	/// WizardApp - a class to manage cross-wizard information
	///           - contains instance specific information - how the "application" displays
	///             information - like the page offset...
	/// </summary>
	public class WizardApp
	{
		/// <summary>
		/// GetApp() - static that returns app object
		/// </summary>
		/// <returns>the singleton WizardApp instance pointer</returns>
		public static WizardApp GetApp()
		{
			return s_appInstance;
		}

		/// <summary>
		/// WizardApp() - constructor for wizard application object
		/// </summary>
		/// <param name="pageLibBaseName">assembly for L1/L2 wizard page dlls (ie. TALDARENPages)</param>
		/// <param name="defaultLabelFont">the default font for label controls</param>
		/// <param name="defaultButtonFont">the default font for button controls</param>
		/// <param name="cmdLine">command line string</param>
		public WizardApp(String pageLibBaseName, Font defaultLabelFont, Font defaultButtonFont, String cmdLine)
		{
			m_panelOrigin = Point.Empty;
			m_cmdLine = cmdLine;
			m_pageLibBaseName = pageLibBaseName;
			if (s_appInstance == null)
			{
				s_appInstance = this;
			}
			m_properties = new Hashtable();
			ToolTip tip = new ToolTip();
			tip.AutoPopDelay = 5000;						// varies by OS?  Hmm.
			tip.InitialDelay = 1000;						// varies by OS?
			tip.ReshowDelay = 500;							// varies by OS?
			tip.ShowAlways = true;
			WizardPage.SetGlobalToolTipObject(tip);			// another member..

			Font labelFont;
			if (defaultLabelFont != null)
			{
				labelFont = defaultLabelFont;
			}
			else
			{
				labelFont = new Font("Arial", (float)12.0, FontStyle.Italic | FontStyle.Bold, GraphicsUnit.Point);
			}
			Font buttonFont;
			if (defaultButtonFont != null)
			{
				buttonFont = defaultButtonFont;
			}
			else
			{
				buttonFont = new Font("Arial", (float)12.0, FontStyle.Italic | FontStyle.Bold, GraphicsUnit.Point);
			}
			WizardPage.SetDefaultLabelFont(labelFont);
			WizardPage.SetDefaultButtonFont(buttonFont);
		}

		/// <summary>
		/// GetCommandLine() - accessor for m_cmdLine
		/// </summary>
		/// <returns></returns>
		public String GetCommandLine()
		{
			return m_cmdLine;
		}

		/// <summary>
		/// SetProperty() - Set a property in the application instance object
		/// </summary>
		/// <param name="name">the name of the property to set</param>
		/// <param name="value">the new value of the property</param>
		public void SetProperty(String name, Object value)
		{
			m_properties[name] = value;
			return;
		}

		/// <summary>
		/// GetProperty() - Get a property from the application instance object
		/// </summary>
		/// <param name="name">the name of the property to get</param>
		/// <returns>the value of the property, a pointer to an object</returns>
		public Object GetProperty(String name)
		{
			return m_properties[name];
		}

		/// <summary>
		/// SetIntProperty() - set the integer value of the property
		/// </summary>
		/// <param name="name">the name of the property</param>
		/// <param name="value">the value</param>
		public void SetIntProperty(String name, int value)
		{
			m_properties[name] = value;
			return;
		}
	
		/// <summary>
		/// GetIntProperty() - get the integer value of the property
		/// </summary>
		/// <param name="name">the name of the property</param>
		/// <returns>the value, 0 when the property was never set</returns>
		public int GetIntProperty(String name)
		{
			Object value = m_properties[name];
			if (value == null)
			{
				return 0;
			}
			return (int)value;
		}

		/// <summary>
		/// SetPanelOrigin() - set where the wizard pages sit in the application main window
		/// </summary>
		/// <param name="origin">the upper left of the wizard panel</param>
		public void SetPanelOrigin(Point origin)
		{
			m_panelOrigin = origin;
			return;
		}

		/// <summary>
		/// GetPanelOrigin() - accessor for m_panelOrigin
		/// </summary>
		/// <returns>the upper left of the wizard panel in the main window</returns>
		public Point GetPanelOrigin()
		{
			return m_panelOrigin;
		}

		/// <summary>
		/// SetHost() - switch to set host for callbacks
		/// </summary>
		/// <param name="host">the callback host interface</param>
		public void SetHost(IWizardHost host)
		{
			m_host = host;
			return;
		}

		/// <summary>
		/// GetHost() - accessor for the IWizardHost object
		/// </summary>
		/// <returns>the IWizardHost object pointer</returns>
		public IWizardHost GetHost()
		{
			return m_host;
		}

		/// <summary>
		/// GetPageLibBaseName() - accessor for page lib base name
		/// </summary>
		/// <returns></returns>
		public String GetPageLibBaseName()
		{
			return m_pageLibBaseName;
		}

		/// <summary>
		/// CreateDefaultLabelFont() - construct a default label font
		/// </summary>
		/// <returns>a fond instance for WizardPage defaults</returns>
		private Font CreateDefaultLabelFont()
		{
			Font f = new Font("Arial", (float)12.0, FontStyle.Italic | FontStyle.Bold, GraphicsUnit.Point);
			return f;
		}

		/// <summary>
		/// CreateDefaultButtonFont() - construct a default button font
		/// </summary>
		/// <returns>a fond instance for WizardPage defaults</returns>
		private Font CreateDefaultButtonFont()
		{
			Font f = new Font("Arial", (float)12.0, FontStyle.Italic | FontStyle.Bold, GraphicsUnit.Point);
			return f;
		}

		/// <summary>
		/// Dispose() - WizardApp demands explicit destruction
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}

		private static WizardApp s_appInstance = null;	// singleton application accessor
		
		/// <summary>
		/// m_mainFormStandardSize - main form size
		/// </summary>
		private Size m_mainFormStandardSize;
		/// <summary>
		/// m_panelOrigin - location of the upper right of the wizard panel in the application main window
		/// </summary>
		private Point m_panelOrigin;
		
		/// <summary>
		/// m_cmdLine - string that contains the original command line 
		/// </summary>
		private String m_cmdLine;
		/// <summary>
		/// m_pageLibBaseName - string that contains the base part of the page lib specifier (ex: TALDARENPages is used for TALDARENPages.dll)
		/// </summary>
		private String m_pageLibBaseName;
		/// <summary>
		/// m_properties - a hashmap of app properties (these should be defined per app)
		/// </summary>
		private Hashtable m_properties;
		/// <summary>
		/// m_host - for interacting with a host window
		/// </summary>
		private IWizardHost m_host;
	}
}
