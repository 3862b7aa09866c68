/*
 * Runs the updater: Execute dispatches on the command line, or else registers the updater, ensures
 * a scheduled task, reads the catalog, and updates either the updater itself or the registered
 * applications. Self-update relays across processes. BeginSelfUpdateProcess downloads the package,
 * copies the running folder to a temporary transition folder and starts that copy with selfupdate.
 * The copy's CommandProcessSelfUpdate then calls ProcessSelfUpdate, which extracts the package
 * into the install folder and starts the new DalnoNo.exe with cleanuptransition. The static
 * Command.CommandLineArgs carries the original arguments through each hop, trimmed by Remove
 * calls, and SelfUpdateProgress receives step and download-byte reports.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Diagnostics;
using MeltaZo.TaskScheduler;
using MeltaZo.DalnoNo.Commands;
using MeltaZo.DalnoNo.General;
using MeltaZo.DalnoNo.XML;
using MeltaZo.DalnoNo.AdminConsole;
using MeltaZo.DalnoNo.TestOutput;

namespace MeltaZo.DalnoNo
{
    /// <summary>
    /// Class to encapsulate management of TALDAREN update activities.
    /// </summary>
    public class TaldarenUpdateEngine
    {
        public static string ApplicationName = "TALDAREN Application Updater";
        private Version _updaterVersion = null;
        /// <summary>
        /// Set by CheckForUpdates once the catalog has been deserialized, and later passed to each
        /// application's UpdateApplication.
        /// </summary>
        private XML.TaldarenCatalog _currentCatalog;
        /// <summary>
        /// Rebuilt by every CheckForUpdates call: it is cleared first, then filled with one entry
        /// per registered application that has a matching catalog update.
        /// </summary>
        private List<TaldarenApplication> _applicationUpdateList = null;
        private static TaldarenUpdateEngine _instance = new TaldarenUpdateEngine();

        public static TaldarenUpdateEngine Instance
        {
            get { return _instance; }
        }

        public List<TaldarenApplication> ApplicationUpdateList
        {
            get { return _applicationUpdateList; }
        }

        #region SelfUpdateProgress Event

        public event EventHandler<SelfUpdateProgressEventArgs> SelfUpdateProgress;

        #endregion SelfUpdateProgress Event

        /// <summary>
        /// The running assembly version captured here is what catalog versions are compared
        /// against. It is also the default for GetUpdatePackageFileName.
        /// </summary>
        private TaldarenUpdateEngine()
        {
            _updaterVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            _applicationUpdateList = new List<TaldarenApplication>();
        }

        public string GetUpdatePackageFileName(Version version)
        {
            if (version == null)
            {
                return Tools.GetUpdatePackageFileName(ApplicationName, _updaterVersion);
            }

            return Tools.GetUpdatePackageFileName(ApplicationName, version);
        }

        private static Uri GetUpdatePackageURI(Version version)
        {
            return Tools.GenerateUpdaterPackageUri(version);
        }

        /// <summary>
        /// Raising is skipped when nobody has subscribed. The single-step form leaves the byte
        /// counts at zero.
        /// </summary>
        private void UpdateSelfUpdateProgress(SelfUpdateStep step)
        {
            if (SelfUpdateProgress != null)
            {
                SelfUpdateProgress(this, new SelfUpdateProgressEventArgs(step));
            }
        }

        private void UpdateSelfUpdateProgress(SelfUpdateStep step, long totalBytes, long currentBytes)
        {
            if (SelfUpdateProgress != null)
            {
                SelfUpdateProgress(this, new SelfUpdateProgressEventArgs(step, totalBytes, currentBytes));
            }
        }

        public CatalogCheckCode CheckForUpdates(out Version updateVersion)
        {
            Logger.Info("Checking catalog for product updates");
            updateVersion = null;
            _applicationUpdateList.Clear();

            Logger.Info("Reading catalog from " + Configuration.CatalogPath);
            Logger.Info("Checking catalog version for DalnoNo updates");
            DateTime catalogDate;
            string catalogString;
            if (!Tools.ReadCatalogString(Configuration.CatalogPath, out catalogString, out updateVersion,out catalogDate))
            {
                return CatalogCheckCode.InvalidCatalog;
            }

            // The catalog version decides first. A different major version means NoUpdates. A
            // newer version within the same major returns SelfUpdateAvailable once the package is
            // reachable, and in that case application updates are not examined. For example,
            // running 2.3 against catalog 2.5 gives SelfUpdateAvailable, 3.0 gives NoUpdates, and
            // 2.3 moves on to the per-application check.
            if (_updaterVersion.Major != updateVersion.Major)
            {
                return CatalogCheckCode.NoUpdates;
            }

            if (_updaterVersion < updateVersion)
            {
                Uri updatePackageUri = GetUpdatePackageURI(updateVersion);
                // A newer version whose package Tools.CheckPackage rejects is reported as
                // FailedCatalogUpdate rather than offered.
                if (!Tools.CheckPackage(updatePackageUri))
                {
                    return CatalogCheckCode.FailedCatalogUpdate;
                }

                return CatalogCheckCode.SelfUpdateAvailable;
            }

            // Deserialization errors surface as InvalidOperationException or XmlException, and
            // both map to InvalidCatalog, leaving _currentCatalog unchanged.
            XmlSerializer xs;
            try
            {
                // Create an XmlSerializer for the TaldarenCatalog type.
                xs = new XmlSerializer(typeof(TaldarenCatalog));

                Logger.Info("Checking catalog for any registered product updates");
                using (StringReader reader = new StringReader(catalogString))
                {
                    using (XmlReader xmlReader = XmlReader.Create(Configuration.CatalogPath.AbsoluteUri))
                    {
                        _currentCatalog = (TaldarenCatalog)xs.Deserialize(xmlReader);
                    }
                }
            }
            catch (InvalidOperationException)
            {
                Logger.Error("Invalid catalog on server");
                return CatalogCheckCode.InvalidCatalog;
            }
            catch (XmlException)
            {
                Logger.Error("Invalid catalog on server");
                return CatalogCheckCode.InvalidCatalog;
            }

            foreach (TaldarenProductUpdate productUpdate in _currentCatalog.ProductUpdateList)
            {
                Logger.Info("Product Name : {0}", productUpdate.Name);
                Logger.Info("Product Version: {0}", productUpdate.ToString());
            }

            bool updateAvailable = false;
            // Each registered application is matched by name and major version, so a catalog entry
            // for another major version of the same product is not offered. Every match adds one
            // TaldarenApplication pairing the installed record with the catalog entry.
            foreach (TaldarenRegisteredApplication application in TaldarenApplicationRegistry.Instance.Applications)
            {
                TaldarenProductUpdate productUpdate = _currentCatalog.FindProductUpdate(application.Name, application.Version.Major);
                if (productUpdate == null)
                {
                    Logger.Info("No updates for registered application '{0}'", application);
                }
                else
                {
                    Logger.Info("Updates for registered application '{0}' ({1})", application, application.Version);

                    TaldarenApplication updateApplication = new TaldarenApplication(application, productUpdate);

                    _applicationUpdateList.Add(updateApplication);
                    Logger.Info("Current Version : " + updateApplication.InstalledVersion);
                    Logger.Info("Remote Version : " + updateApplication.ServerVersion);

                    updateAvailable = true;
                }
            }

            if (updateAvailable)
            {
                return CatalogCheckCode.UpdateAppsAvailable;
            }

            return CatalogCheckCode.NoUpdates;
        }

        /// <summary>
        /// Unregister a TALDAREN Application.
        /// </summary>
        /// <param name="name">The application name</param>
        /// <param name="majorVersion">The application's major version</param>
        public void UnregisterTaldarenApplication(string name, int majorVersion)
        {
            TaldarenApplicationRegistry.Instance.UnregisterApplication(name, majorVersion);
        }

        /// <summary>
        /// Register a TALDAREN Application.
        /// </summary>
        /// <param name="name">The application name.</param>
        /// <param name="version">The application version.</param>
        /// <param name="installPath">The application installation path.</param>
        public void RegisterTaldarenApplication(string name, Version version, string installPath)
        {
            // A null version is rejected up front because all four of its parts are passed on to
            // the registry.
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            TaldarenApplicationRegistry.Instance.RegisterApplication(name, version.Major, version.Minor,
                version.Build, version.Revision, installPath);
        }

        /// <summary>
        /// Execute a TALDAREN Update engine.
        /// The engine will check for updates to self and other installed TALDAREN application
        /// and exit with an updated DalnoNo (where appropriate).
        /// </summary>
        public int Execute(string[] args)
        {
            Commands.CommandResult result = Commands.CommandResult.ReturnSuccess;

            try
            {
                // Trace output goes only to RemoteTraceListener, replacing any listeners already
                // configured.
                Trace.Listeners.Clear();
                Trace.Listeners.Add(new RemoteTraceListener());

                Logger.Info(ApplicationName + " Started");

                TestHooks.Output("Startup", args);

                // save the commandline
                Command.CommandLineArgs = args;

                // by default, silent mode
                Program.MainForm.InConsoleMode = false;

                // when there are no commands, this generates a temporary console, so it's better to lock into 
                // a Windows Forms mode.
                if (Command.CommandLineArgs.Length == 0 && Program.MainForm != null)
                {
                    Program.MainForm.InConsoleMode = false;
                }

                // Process update command
                if (CommandProcessSelfUpdate.Instance.Match())
                {
                    // The self-update, register and unregister commands are checked in that order.
                    // Each one ends the run after processing and skips the catalog check entirely.
                    // Selfupdate is the command a transition copy receives.
                    TestHooks.Output("SelfUpdate", "Start");
                    result = CommandProcessSelfUpdate.Instance.Process();
                }
                else if (CommandRegisterApplication.Instance.Match())
                {
                    result = CommandRegisterApplication.Instance.Process();
                }
                else if (CommandUnregisterApplication.Instance.Match())
                {
                    result = CommandUnregisterApplication.Instance.Process();
                }
                else
                {
                    // Process update archive commands
                    if (CommandCleanupTransition.Instance.Match())
                    {
                        // This command is present when the relaunched updater was started with
                        // cleanuptransition by ProcessSelfUpdate; the normal update check then
                        // continues in the same run.
                        CommandCleanupTransition.Instance.Process();
                    }
                    SelfRegisterUpdater();
                    UpdateTaskScheduler();

                    Version updaterVersion;
                    // The out version is the catalog's updater version, which
                    // BeginSelfUpdateProcess downloads when a self-update is chosen.
                    CatalogCheckCode checkResult = CheckForUpdates(out updaterVersion);
                    CheckForUpdatesHook.Output(checkResult, updaterVersion, _applicationUpdateList);

                    switch (checkResult)
                    {
                        case CatalogCheckCode.SelfUpdateAvailable:
                            Logger.Info("Update for DalnoNo available");
                            if (Program.MainForm.InConsoleMode)
                            {
                                // In console mode the user may decline; the break then leaves the
                                // switch with ReturnCancelled and nothing is downloaded.
                                if (!MessagePrompts.PromptForSelfUpdate(this._updaterVersion, updaterVersion))
                                {
                                    // User chose to cancel
                                    result = CommandResult.ReturnCancelled;
                                    break;
                                }
                            }
                            result = BeginSelfUpdateProcess(updaterVersion);
                            break;

                        case CatalogCheckCode.UpdateAppsAvailable:
                            Logger.Info("Updates for registered application available");
                            // When the check-updates command is present, the user picks updates in
                            // the MainForm dialog. Otherwise every listed application is updated.
                            // In console mode each application gets its own prompt, and any answer
                            // other than OK skips that application.
                            if (CommandCheckUpdates.Instance.Match())
                            {
                                Logger.Info("Showing Update Console");
                                MainForm f = new MainForm();
                                f.ShowDialog();
                            }
                            else
                            {
                                Logger.Info("Auto processing application updates");

                                foreach (TaldarenApplication app in _applicationUpdateList)
                                {
                                    if (Program.MainForm.InConsoleMode)
                                    {
                                        FormPromptForUpdate promptForm = new FormPromptForUpdate(app.Name);
                                        if (promptForm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                                        {
                                            continue;
                                        }
                                    }

                                    app.UpdateApplication(_currentCatalog, null);
                                }
                            }

                            break;
                        case CatalogCheckCode.InvalidCatalog:
                            Logger.Error("Invalid catalog detected");
                            result = Commands.CommandResult.ReturnError;
                            break;

                        case CatalogCheckCode.FailedCatalogUpdate:
                            Logger.Error("Failed to update catalog");
                            result = Commands.CommandResult.ReturnError;
                            break;

                        case CatalogCheckCode.NoUpdates:
                        default:
                            {
                                Logger.Error("No updates available");

                                // NoUpdates and any unlisted code arrive here. Outside console
                                // mode the command line is still given to ProcessCommands, whose
                                // result becomes the returned value.
                                if (!Program.MainForm.InConsoleMode)
                                {
                                    result = ProcessCommands(args);
                                }
                            }
                            break;
                    }
                }
                ShutdownHook.Output(result);
            }
            catch (Exception exception)
            {
                // Any exception from the steps above ends the run with ReturnError instead of
                // propagating. The enum value is returned as an int.
                Logger.Error(exception);
                result = Commands.CommandResult.ReturnError;
            }
            return (int)result;
        }

        /// <summary>
        /// Process command line commands.
        /// </summary>
        /// <param name="args">The arguments for the commands.</param>
        /// <returns>The result code of the command.</returns>
        public Commands.CommandResult ProcessCommands(string[] args)
        {
            // Commands are tried in array order, and only the first that matches runs. When none
            // matches, the result stays ReturnSuccess.
            Commands.Command[] commands =
                {
                    CommandCheckUpdates.Instance,
                };

            Commands.CommandResult result = Commands.CommandResult.ReturnSuccess;
            foreach (Commands.Command command in commands)
            {
                if (command.Match(args))
                {
                    result = command.Process(args);
                    break;
                }
            }
            return result;
        }

        public Commands.CommandResult ProcessSelfUpdate(string[] args, string updaterPackageFile,
            string updaterInstallPath)
        {
            Logger.Info("Preparing to update DalnoNo from package :" + updaterPackageFile);
            Logger.Info("Preparing to update DalnoNo to path : " + updaterInstallPath);

            UpdateSelfUpdateProgress(SelfUpdateStep.Extracting);

            // extract the updater to the installed directory
            UpdatePackageSpec.OpenPackage(updaterPackageFile, updaterInstallPath);

            // By this point the package has been extracted over the install folder, so this path
            // names the updated executable. It is launched with cleanuptransition followed by the
            // folder this transition copy runs from.
            string nextPath = Path.Combine(updaterInstallPath, "DalnoNo.exe");

            // check for test harness injection
            bool isPhase1 = CommandPhaseThreeTest.Instance.Match();
            // The test and selfupdate tokens are stripped from Command.CommandLineArgs before
            // relaunching, so the new process does not repeat them; any remaining original
            // arguments are passed along. When the phase-three test command is present, isPhase1
            // makes ExecuteTransitionCopy write through its hook instead of starting a process.
            CommandPhaseThreeTest.Instance.Remove();
            CommandProcessSelfUpdate.Instance.Remove();

            ExecuteTransitionCopy(isPhase1, nextPath, "cleanuptransition",
                FileUtilities.GetExecutingDirectory());

            // The launched process is not waited for; the downloaded package is deleted and this
            // process reports success.
            FileUtilities.SafeDeleteFile(updaterPackageFile);
            return Commands.CommandResult.ReturnSuccess;
        }

        void SelfUpdateDownloadProgressUpdate(long totalBytes, long currentBytes)
        {
            UpdateSelfUpdateProgress(SelfUpdateStep.PackageDownloadUpdate, totalBytes, currentBytes);
        }

        /// <summary>
        /// Update the updater.
        /// </summary>
        /// <param name="updateVersion">The update version.</param>
        /// <returns>Result of command</returns>
        private Commands.CommandResult BeginSelfUpdateProcess(Version updateVersion)
        {
            if (updateVersion == null)
            {
                throw new ArgumentNullException("updateVersion");
            }

            Logger.Info("Preparing transition copy for self-update process");

            UpdateSelfUpdateProgress(SelfUpdateStep.Preparing);

            string archiveFileName = GetUpdatePackageFileName(updateVersion);
            string archivefilePath = Path.Combine(Path.GetTempPath(), archiveFileName);

            // A stale package file in the temporary folder is removed first. If it cannot be
            // deleted, the self-update stops with an error before downloading.
            if (!FileUtilities.SafeDeleteFile(archivefilePath))
            {
                Logger.Error("Unable to safe-delete temporary transition path:" + archivefilePath);
                return Commands.CommandResult.ReturnError;
            }

            Uri packageUri = GetUpdatePackageURI(updateVersion);

            Logger.Info("Downloading Self Update Package from " + packageUri.ToString());

            // The hook is called before and after StreamUtilities.DownloadFile, with true and then
            // false. Download progress is relayed as PackageDownloadUpdate events.
            DownloadSelfUpdateHook.Output(true, archivefilePath, packageUri);

            // download the package
            StreamUtilities.DownloadFile(packageUri, archivefilePath,
               new DownloadProgressUpdate(SelfUpdateDownloadProgressUpdate));

            DownloadSelfUpdateHook.Output(false, archivefilePath, packageUri);

            string filePath = FileUtilities.GetExecutingFilePath();
            string currentDirectory = Path.GetDirectoryName(filePath);
            string exeName = Path.GetFileName(filePath);

            TransitionCopyHook.Output(currentDirectory);
            // The whole executing folder is copied to a temporary transition folder and the update
            // continues from there, because CommandProcessSelfUpdate refuses to run from the
            // registered updater install path.
            string transitionDirectory = CreateTransitionCopy(currentDirectory);
            TransitionCopyHook.Output(currentDirectory, transitionDirectory);

            string temporaryPath = Path.Combine(transitionDirectory, exeName);
            bool isPhase1 = CommandPhaseOneTest.Instance.Match();
            CommandPhaseOneTest.Instance.Remove();

            // The transition copy is started with selfupdate and the quoted package path, followed
            // by the saved original arguments. This process returns success without waiting for
            // it.
            ExecuteTransitionCopy(isPhase1, temporaryPath,
                                  new string[] { string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "{0} \"{1}\"", "selfupdate", archivefilePath)
                                  });
            return Commands.CommandResult.ReturnSuccess;
        }


        /// <summary>
        /// Builds the argument line in two parts. First, each entry of args is appended as given,
        /// followed by a space. Then every Command.CommandLineArgs entry is appended wrapped in
        /// double quotes. For example, args [selfupdate "C:\t\p.zip"] with saved arguments [a, b c]
        /// gives selfupdate "C:\t\p.zip" "a" "b c" plus a trailing space. With isPhase1, the line
        /// goes to a test hook and null is returned instead of a started process.
        /// </summary>
        static Process ExecuteTransitionCopy(bool isPhase1, string temporaryPath, params string[] args)
        {
            StringBuilder builder = new StringBuilder();

            foreach (string arg in args)
            {
                builder.AppendFormat("{0} ", arg);
            }

            if (Command.CommandLineArgs != null)
            {
                foreach (string arg in Command.CommandLineArgs)
                {
                    builder.AppendFormat("\"{0}\" ", arg);
                }
            }

            if (isPhase1)
            {
                ExecuteTransitionCopyHook.Output(temporaryPath, builder.ToString());
                return null;
            }

            return ExecuteTransitionCopyInternal(temporaryPath, builder.ToString());
        }

        /// <summary>
        /// Relaunches with only the saved arguments, each one quoted.
        /// </summary>
        static Process ExecuteTransitionCopy(string temporaryPath)
        {
            StringBuilder builder = new StringBuilder();

            if (Command.CommandLineArgs != null)
            {
                foreach (string arg in Command.CommandLineArgs)
                {
                    builder.AppendFormat("\"{0}\" ", arg);
                }
            }
            return ExecuteTransitionCopyInternal(temporaryPath, builder.ToString());
        }

        /// <summary>
        /// Starts the executable hidden, with no window, no error dialog and no shell, using its
        /// own folder as the working directory. The Process is returned already started.
        /// </summary>
        static Process ExecuteTransitionCopyInternal(string temporaryPath, string argLine)
        {
            Logger.Info("Executing transition copy : " + temporaryPath);

            Process p = new Process();
            p.StartInfo = new ProcessStartInfo(temporaryPath, argLine);
            p.StartInfo.ErrorDialog = false;
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo.WorkingDirectory = Path.GetDirectoryName(temporaryPath);
            p.StartInfo.UseShellExecute = false;
            p.Start();

            return p;
        }

        public static string GetTransitionDirectory()
        {
            // GetTempFileName returns an absolute path, so Path.Combine yields it unchanged.
            // Deleting the empty file it created frees that unique name for use as a directory.
            string path = Path.Combine(Path.GetTempPath(), Path.GetTempFileName());
            FileUtilities.SafeDeleteFile(path);
            return path;
        }

        /// <summary>
        /// Create a transition copy of the updater executable folders in a temporary directory.
        /// </summary>
        /// <param name="sourceDirectory">Source directory to copy.</param>
        /// <returns>Path to transition copy.</returns>
        private static string CreateTransitionCopy(string sourceDirectory)
        {
            Logger.Info("Creating transition copy from source path :" + sourceDirectory);
            string updaterDirectory = null;

            // Under the phase-one test command, the test supplies the transition folder. Otherwise
            // a fresh unique name is made, and SafeEmptyDirectory finds nothing there to clear.
            if (CommandPhaseOneTest.Instance.Match())
            {
                CommandPhaseOneTest.Instance.Process();
                updaterDirectory = CommandPhaseOneTest.Instance.TransitionDirectory;
            }
            else
            {
                updaterDirectory = GetTransitionDirectory();
                FileUtilities.SafeEmptyDirectory(updaterDirectory);
            }

            Logger.Info("Creating transition copy to destination path :" + updaterDirectory);
            FileUtilities.SafeCreateDirectory(updaterDirectory);

            // Only top-level files are copied. File.Copy without overwrite throws if a file of the
            // same name is already in the destination.
            string[] fileNames = Directory.GetFiles(sourceDirectory, "*.*");

            foreach (string filePath in fileNames)
            {
                string fileName = Path.GetFileName(filePath);
                File.Copy(filePath, Path.Combine(updaterDirectory, fileName));
            }

            return updaterDirectory;
        }

        private void UpdateTaskScheduler()
        {
            ScheduledTasks tasks = new ScheduledTasks();
            // A task is only created when none exists under the updater's name; an existing task
            // is left as it is.
            Task updaterTask = tasks.OpenTask(ApplicationName);
            if (updaterTask == null)
            {
                // CodeBase is URI-form, so the directory and the DalnoNo.exe path are built from
                // it and then passed through Tools.StripUriLeader.
                string entryAssemblyPath = Assembly.GetExecutingAssembly().CodeBase;
                entryAssemblyPath = Path.GetDirectoryName(entryAssemblyPath);
                string updaterFileName = Tools.StripUriLeader(Path.Combine(entryAssemblyPath, "DalnoNo.exe"));

                updaterTask = tasks.CreateTask(ApplicationName);

                updaterTask.ApplicationName = updaterFileName;
                updaterTask.Comment = "Periodically check for updated versions of MeltaZo.";
                updaterTask.Creator = Environment.UserName;
                updaterTask.Flags = TaskFlags.RunOnlyIfLoggedOn;
                // The task runs as the current user, with null passed as the password.
                updaterTask.SetAccountInformation(Environment.UserName, null);
                updaterTask.WorkingDirectory = Tools.StripUriLeader(entryAssemblyPath);

                WeeklyTrigger wt = new WeeklyTrigger(12, 30, DaysOfTheWeek.Friday);
                updaterTask.Triggers.Add(wt);

                updaterTask.Save();
            }
        }

        private void SelfRegisterUpdater()
        {
            TaldarenApplicationRegistry registry = TaldarenApplicationRegistry.Instance;

            string localPath = FileUtilities.GetExecutingFilePath();
            string localDirectory = FileUtilities.GetExecutingDirectory();
            Version version = FileUtilities.GetCurrentVersion();
            string name = TaldarenUpdateEngine.ApplicationName;
            TaldarenRegisteredApplication app = registry.GetUpdaterApplication();
            // The updater is registered on first run. It is re-registered whenever the stored
            // record differs from the running copy in install path, version (as judged by
            // Tools.CompareVersions with 3) or name. Path and name are compared
            // case-insensitively.
            if (app == null)
            {
                Logger.Info("Registering DalnoNo : {0}.{1}", name, version.ToString());
                app = registry.RegisterApplication(name, version, localDirectory);
            }
            else
            {
                if (string.Compare(localPath, app.InstallPath, true,
                    System.Globalization.CultureInfo.InvariantCulture) != 0 ||
                    !Tools.CompareVersions(version, app.Version,3) ||
                    string.Compare(name, app.Name, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                {
                    Logger.Info("Updating Registered DalnoNo : {0}.{1}", name, version.ToString());
                    app = registry.RegisterApplication(name, version, localDirectory);
                }
            }
        }
    }

    /// <summary>
    /// Carries a self-update step and, for download updates, the total and received byte counts.
    /// Both counts are zero for steps raised without them.
    /// </summary>
    public class SelfUpdateProgressEventArgs : EventArgs
    {
        private SelfUpdateStep _step;
        private long _totalBytes;
        private long _currentBytes;

        public SelfUpdateStep Step
        {
            get { return _step; }
        }

        public long TotalBytes
        {
            get { return _totalBytes; }
        }

        public long CurrentBytes
        {
            get { return _currentBytes; }
        }

        public SelfUpdateProgressEventArgs(SelfUpdateStep step)
        {
            _step = step;
        }

        public SelfUpdateProgressEventArgs(SelfUpdateStep step, long totalBytes, long currentBytes)
        {
            _step = step;
            _totalBytes = totalBytes;
            _currentBytes = currentBytes;
        }
    }
}
