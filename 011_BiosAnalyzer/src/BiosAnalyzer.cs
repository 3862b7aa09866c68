/*
 * Runs all of its work once, inside the form's constructor, and never shows a usable window. It
 * first exits if another copy is running or if an earlier run already recorded a command.
 * Otherwise it follows a registry pointer to the machine's make and model and scans the section
 * names of BiosUpdate.ini beside the executable for the first one that matches. It starts that
 * section's Execute command hidden with its Parameters, and stores both in the registry. Any
 * exception is swallowed, and the application is then asked to exit.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace BiosAnalyzer
{
    public class BiosAnalyzer : Form
    {
        #region Public Constructors

        /// <summary>
        /// The shared field m_regPath is reassigned as the steps proceed: first the App Paths key,
        /// then the path read from RegPath, then that path plus Settings\Setup, and finally the App
        /// Paths key again.
        /// </summary>
        public BiosAnalyzer()
        {
            try
            {
                Process[] oldProcess;
                //Ensure this instance only runs once
                oldProcess = Process.GetProcessesByName("BiosAnalyzer");
                // The lookup by name includes the current process, so a count above one means
                // another copy is already running.
                if (oldProcess.Length > 1)
                {
                    Environment.Exit(0);
                }

                RegistryKey key = Registry.LocalMachine.OpenSubKey(m_regPath, false);
                if (null != key)
                {
                    object regValue = key.GetValue(@"BiosExecute");
                    if (null != regValue)
                    {
                        string valueString = regValue.ToString().Trim();
                        // If this key is populated, an older BIOS Update software
                        // has already processed. This exe should just exit.
                        if (valueString.Length > 0)
                        {
                            Environment.Exit(0);
                        }
                    }
                    // RegPath holds a full registry path, including the hive name, of the key that
                    // stores the machine details.
                    regValue = key.GetValue("RegPath");
                    m_regPath = regValue.ToString();
                    // get the actual data from bb oem registry
                    key.Close();
                    // OpenSubKey is relative to LocalMachine, so the hive prefix is stripped; for
                    // example, HKEY_LOCAL_MACHINE\Software\X becomes Software\X.
                    m_regPath = m_regPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
                    key = Registry.LocalMachine.OpenSubKey(m_regPath, false);
                    if (null != key)
                    {
                        regValue = key.GetValue("MachineMake");
                        m_Make = regValue.ToString();
                        regValue = key.GetValue("MachineModel");
                        m_Model = regValue.ToString();
                        key.Close();

                        // Read from InI file
                        string commandToExecute, paramsForCommand;
                        m_appPath = Application.StartupPath + @"\BiosUpdate.ini";
                        UInt32 dwNumChars = 0;
                        // 300 UTF-16 characters take 600 bytes, which matches the nSize of 300
                        // characters passed to the section-name call.
                        IntPtr pszReturnBuffer = Marshal.AllocCoTaskMem(300 * sizeof(char));
                        // A return of zero means no sections were read, and nothing further
                        // happens.
                        if (0 != (dwNumChars = NativeMethods.GetPrivateProfileSectionNames(
                                                pszReturnBuffer, 300, m_appPath)))
                        {
                            // Passing an explicit length keeps the embedded nulls that separate
                            // the section names, which a null-terminated read would stop at.
                            string sectionNames = Marshal.PtrToStringUni(pszReturnBuffer, (int)dwNumChars).ToString();
                            Marshal.FreeCoTaskMem(pszReturnBuffer);

                            //remove the last null char
                            string inputBuffer = sectionNames.Substring(0, sectionNames.Length - 1);
                            string[] makeSections;

                            // now split
                            makeSections = inputBuffer.Split(new char[] { '\0' });

                           
                            // Section names are either Make or Make@Model; matching stops at the
                            // first hit, so their order in the INI file decides which one runs.
                            for (int index = 0; index < makeSections.Length; index++)
                            {
                                string Model = string.Empty;
                                string strValue = makeSections[index];
                                int nModelPos = strValue.IndexOf('@');
                                if ( -1 != nModelPos )
                                {
                                    // to be able to split make and model from the string
                                    Model = strValue.Substring(nModelPos + 1);
                                    // This removes everything from the '@' to the end, leaving
                                    // only the make part of the section name.
                                    strValue = strValue.Remove(nModelPos, (makeSections[index].Length - nModelPos));
                                }

                                // Both comparisons are case-insensitive prefix tests limited to
                                // the section's length; for example, section AB@X1 matches make
                                // "ABC Corp" and model "X100", because "AB" equals the first two
                                // characters of the make and "X1" equals the first two of the
                                // model.
                                bool MakeValid = (0 == string.Compare(strValue, 0, m_Make, 0, strValue.Length, true));
                                bool ModelValid = ( string.Empty == Model || 0 == string.Compare(Model, 0, m_Model, 0, Model.Length, true));  //match value, or section has no specific model

                                if (MakeValid)
                                {
                                    if ( ModelValid )
                                    {
                                        // The returned count is used below to cut these
                                        // 300-character null-filled buffers down to the characters
                                        // actually read; a missing key yields zero and therefore
                                        // an empty string.
                                        commandToExecute = new string('\0', 300);
                                        paramsForCommand = new string('\0', 300);

                                        int nCommandLength = NativeMethods.GetPrivateProfileString(makeSections[index], @"Execute", null, commandToExecute, 300, m_appPath);
                                        int nParamLength = NativeMethods.GetPrivateProfileString(makeSections[index], @"Parameters", null, paramsForCommand, 300, m_appPath);
                                        commandToExecute = commandToExecute.Remove(nCommandLength);
                                        paramsForCommand = paramsForCommand.Remove(nParamLength);

                                        #region RSA 97734
                                        Process BiosProcess = new Process();
                                        BiosProcess.StartInfo.WorkingDirectory = Application.StartupPath;
                                        // The Execute value is taken as relative to the folder
                                        // that holds this executable.
                                        BiosProcess.StartInfo.FileName = string.Format(@"{0}\{1}", Application.StartupPath, commandToExecute);
                                        BiosProcess.StartInfo.Arguments = paramsForCommand;
                                        BiosProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                                        BiosProcess.Start();
                                        #endregion

                                        // Write the key in OEMSettings for BootTimeAnalyzer to handle subsequent reboots
                                        m_regPath = m_regPath + @"\Settings\Setup";
                                        key = Registry.LocalMachine.OpenSubKey(m_regPath, true);
                                        if (null != key)
                                        {
                                            key.SetValue("BiosExecute", commandToExecute);
                                            key.SetValue("BiosParameters", paramsForCommand);
                                            key.Close();
                                        }

                                        // Writing BiosExecute here fills the value that the
                                        // constructor checks at start-up, so every later run exits
                                        // early.
                                        m_regPath = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";
                                        key = Registry.LocalMachine.OpenSubKey(m_regPath, true);
                                        if (null != key)
                                        {
                                            key.SetValue("BiosExecute", commandToExecute);
                                            key.Close();
                                        }

                                        // Only the first matching section is executed.
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Marshal.FreeCoTaskMem(pszReturnBuffer);
                        }
                    }
                }

            }
            catch (Exception)
            {
            }

            // This is reached on success, when nothing matches, and after any swallowed exception,
            // so the program always closes once the constructor's work is done.
            Application.Exit();
        }
        #endregion

        #region Overridden Members

        /// <summary>
        /// The designer container is released only when disposing is true; the Form base then
        /// releases the window itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private Members

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// This starts as the App Paths key, which is both where the early-exit check reads
        /// BiosExecute and where the RegPath pointer is read.
        /// </summary>
        private string m_regPath = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";
        /// <summary>
        /// This holds the full path of BiosUpdate.ini, not of the application.
        /// </summary>
        private string m_appPath = string.Empty;
        /// <summary>
        /// The machine make and model are read from the registry and compared against the parts of
        /// each INI section name.
        /// </summary>
        private string m_Make = string.Empty;
        private string m_Model = string.Empty;

        #region Windows Form Designer generated code

        /// <summary>
        /// Sets the form to zero opacity, disabled, minimized and absent from the taskbar, with no
        /// control box.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BiosAnalyzer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(162, 23);
            this.ControlBox = false;
            this.Enabled = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BiosAnalyzer";
            this.Opacity = 0;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Form1";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Native DLL methods whose declarations were added
        /// </summary>
        static class NativeMethods
        {
            /// <summary>
            /// GetPrivateProfileString function reads a string from an initialization (.ini) file.
            /// </summary>
            /// <param name="lpAppName"></param>
            /// <param name="lpKeyName"></param>
            /// <param name="lpDefault"></param>
            /// <param name="lpReturnString"></param>
            /// <param name="nSize"></param>
            /// <param name="lpFilename"></param>
            /// <returns></returns>
            [DllImport(@"KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringW", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
            public static extern int GetPrivateProfileString(
                string lpAppName,
                string lpKeyName,
                string lpDefault,
                string lpReturnString,
                int nSize,
                string lpFilename);

            /********************************************************************************
             GetPrivateProfileSectionNames function 
             The GetPrivateProfileSectionNames function retrieves the names of all sections 
             in an initialization file.
            ********************************************************************************/
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
            public static extern UInt32
                GetPrivateProfileSectionNames(IntPtr lpszReturnBuffer, uint nSize, string lpFileName);
        }

        #endregion
        #endregion
    }
}
