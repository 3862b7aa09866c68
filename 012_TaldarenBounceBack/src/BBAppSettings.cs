using System;
using System.IO;
using System.Collections.Generic;

namespace Taldaren.BounceBack
{
	public class BBAppSettings
	{
		private TaldarenRegistry		m_appReg = null;
		private string			m_appPath = string.Empty;
		private string			m_appRegPath = string.Empty;

		public BBAppSettings()
		{
			// Initialize values
			string		taldarenAppRegKey = (Is64bitOS()) ? @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\BounceBack" : @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";

			m_appReg = new TaldarenRegistry();
			if( m_appReg.Open( RegistryBaseKey.LocalMachine, taldarenAppRegKey, false ) == true )
			{
				m_appReg.GetValueString( "Path", ref m_appPath, string.Empty );
				m_appReg.GetValueString( "RegPath", ref m_appRegPath, string.Empty );
			}
			else
			{
				if( m_appReg.Open( RegistryBaseKey.CurrentUser, taldarenAppRegKey, false ) == true )
				{
					m_appReg.GetValueString( "Path", ref m_appPath, string.Empty );
					m_appReg.GetValueString( "RegPath", ref m_appRegPath, string.Empty );
				}
			}

			// On Win64 machine:
			//	It should be reg path is "SOFTWARE\Wow6432Node\TALDAREN Products\v4.0\BounceBack"
			//  However, seems like \Wow6432Node\ part is missing.
			//	Need to patch the registry path manually below.
			//	This cause some 32 bit apps to fail to read/write into registry
			//	due to the absense of \Wow6432Node\ intermidiate node.
			if( Is64bitOS() == true )
			{
				int		nIndex = m_appRegPath.IndexOf( @"\MeltaZo");

				if( nIndex > 0 )
				{
					m_appRegPath = m_appRegPath.Insert( nIndex, @"\Wow6432Node");
				}
			}

			string		key = string.Empty;

			if( m_appRegPath.StartsWith( @"HKEY_LOCAL_MACHINE\" ) == true )
			{
				key = m_appRegPath.Remove( 0, 19 );
				if( m_appReg.Open( RegistryBaseKey.LocalMachine, key, false ) == false )
				{
					m_appReg = null;
				}
			}
			else if( m_appRegPath.StartsWith( @"HKEY_CURRENT_USER\" ) == true )
			{
				key = m_appRegPath.Remove( 0, 18 );
				if( m_appReg.Open( RegistryBaseKey.CurrentUser, key, false ) == false )
				{
					m_appReg = null;
				}
			}		
		}

		public TaldarenRegistry	BBRegistry
		{
			get
			{
				return m_appReg;
			}
		}

		public string AppRegPath
		{
			get
			{
				return m_appRegPath;
			}
		}

		public string AppPath
		{
			get
			{
				return m_appPath;
			}
		}

		private bool Is64bitOS()
		{
			if (IntPtr.Size == 8)
				return true;
			return false;
		}
	}
}
