/*
 * Provides the public entry points that let a host process drive a backup engine held in one
 * shared ChangedExtract instance. Extension exclusions, logging, service start and stop, registry
 * key access, volume space queries and certificate-service handling are mostly thin pass-throughs
 * to that instance. Some entry points take raw string pointers as ints and convert them to managed
 * strings before forwarding. Throttling keeps its own static state: a CPU counter sampled by a
 * background thread, plus the idle time since the last user input, which decide how long
 * ScanlessThrottle sleeps between backup steps. The constructor must run before any other member,
 * since every method reads the shared dataBase.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32;

/* this is the interface side of the dll */

namespace BBScanless
{
   /// <summary>
   /// Every instance shares the static dataBase and throttle state, so a call made through one
   /// instance affects all the others.
   /// </summary>
   public class ExtractAccess
   {
      /// <summary>
      /// Cached processor count, filled in on the first throttled call by ScanlessThrottle, with 1
      /// as the fallback when the query throws.
      /// </summary>
      static int processors;

	  /// <summary>
	  /// Managed mirror of the Win32 LASTINPUTINFO structure; sequential layout keeps the two
	  /// 32-bit fields in the order GetLastInputInfo expects.
	  /// </summary>
	  [StructLayout(LayoutKind.Sequential)]
      internal struct LASTINPUTINFO
      {
         /// <summary>
         /// Must hold the structure size (8 bytes) before the call, or GetLastInputInfo fails.
         /// </summary>
         public uint cbSize;
         /// <summary>
         /// Receives the system tick count at the moment of the last keyboard or mouse input.
         /// </summary>
         public uint dwTime;
      }

      [DllImport("user32.dll")]
      static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

      /// <summary>
      /// Latest CPU usage percentage written by the sampler thread or by ScanlessEnableThrottle; it
      /// is 0 when throttling is disabled or no counter exists.
      /// </summary>
      static int theCPU = 0;
      /// <summary>
      /// Adaptive sleep in milliseconds used when automatic CPU throttling is on; 0 means it has
      /// not yet been seeded from the configured backup sleep.
      /// </summary>
      static int autoSleep = 0;
      /// <summary>
      /// Shared "% Processor Time" counter for the _Total instance; null whenever it could not be
      /// created.
      /// </summary>
      static PerformanceCounter performance = null;
      /// <summary>
      /// Background sampler that runs CPUThread; it is replaced only when it is null or has already
      /// exited.
      /// </summary>
      static Thread cpuThread;
      /// <summary>
      /// The single engine instance behind every call, created by the first constructor and
      /// replaced only by ScanlessUpdate.
      /// </summary>
      static ChangedExtract dataBase;

      /* exclusions */

      /* this is fast, not accessing disk */

      public bool ExclusionsFindExtension( int set, int item, int path, int file, long kilobytes )
      {
         // The cheap checks run first, so most calls return before any pointer is read.
         if ( ! dataBase.extensionsOn ) return false;
         if ( ! dataBase.mobile ) return false;
         if ( dataBase.extensionsSetNumber != set ) return false;
         if ( path == 0 ) return false;
         if ( file == 0 ) return false;
         bool retval = false;
         // Both pointers are read as ANSI first; a UTF-16 string of ASCII text reads as one
         // character because the second byte is zero, so a length of 1 triggers a reread as a
         // platform string.
         IntPtr unmanagedString = (IntPtr) path;
         String thePath = Marshal.PtrToStringAnsi( unmanagedString );
         if ( thePath.Length == 1 ) thePath = Marshal.PtrToStringAuto( unmanagedString );
         IntPtr unmanagedString1 = (IntPtr) file;
         String theFile = Marshal.PtrToStringAnsi( unmanagedString1 );
         if ( theFile.Length == 1 ) theFile = Marshal.PtrToStringAuto( unmanagedString1 );
         retval = ExclusionsFindExtensionString( set, item, thePath, theFile, kilobytes );
         return retval;
      }

      /* this is the implementation to avoid marshalling */

      public bool ExclusionsFindExtensionString( int set, int item, String path, String file, long kilobytes )
      {
         // A true result means the extension is already listed and the file is excluded; every
         // gate below returns false, so the file is kept.
         if ( ! dataBase.extensionsOn ) return false;
         if ( ! dataBase.mobile ) return false;
         if ( dataBase.extensionsSetNumber != set ) return false;
         if ( path == null ) return false;
         if ( file == null ) return false;
         // The volume is the first character of the path, so "C:\Users\a.doc" gives "C".
         String volume = path.Substring( 0, 1 );
         // Only volumes belonging to the system set take part in extension exclusion.
         if ( ! dataBase.SystemSetVolume( volume ) ) return false;
         String extension = dataBase.GetExtension( file );
         if ( extension == null ) return false;
		 String systemdrive = dataBase.SystemDriveLetter();
		 // On the system drive only user files are considered; other system-drive files are never
		 // excluded here.
		 if ( volume == systemdrive )
		 {
		    bool userfile = dataBase.UserFile( path );
		    if ( ! userfile ) return false;
		 }
         bool found = dataBase.CheckExtension( extension, volume );
         if ( found ) return true;
         // A miss records the extension with its size in kilobytes via AddExtension, yet still
         // returns false for this file.
         dataBase.AddExtension( extension, kilobytes, volume );
         return false;
      }

      /* exclusions, mostly user facing */

      /* this is fast, only counts on cache */

      public int ExclusionsAddExtension( String extension, long kilobytes, String volume )
      {
         return dataBase.AddExtension( extension, kilobytes, volume );
      }

      /* this is fast, only counts on cache */

      public int ExclusionsAddExtension( String extension, long kilobytes )
      {
		 // Unlike the other volume-less overloads, which pass null, this one fills in the system
		 // drive letter.
		 String systemdrive = dataBase.SystemDriveLetter();
        return dataBase.AddExtension( extension, kilobytes, systemdrive );
      }

	  /* stop or allow a system set extension */

      public int ExclusionsControlExtension( String extension, String volume, bool control )
      {
         // The final false selects system-set extensions; the Other variants pass true.
         return dataBase.ControlExtension( extension, volume, control, false );
      }
	  public int ExclusionsControlExtension( String extension, bool control )
      {
         return dataBase.ControlExtension( extension, null, control, false );
      }

	  /* stop or allow a non-system set extension */

      public int ExclusionsControlOtherExtension( String extension, String volume, bool control )
      {
         return dataBase.ControlExtension( extension, volume, control, true );
      }
	  public int ExclusionsControlOtherExtension( String extension, bool control )
      {
         return dataBase.ControlExtension( extension, null, control, true );
      }

	  public int ExclusionsNumOtherExtensions( String volume )
      {
         return dataBase.NumOtherExtensions( volume );
      }
	  public String ExclusionsGetOtherExtension( String volume, int index )
      {
         return dataBase.GetOtherExtension( volume, index );
      }

      public int ExclusionsReleaseExtension( String extension, String volume )
      {
         return dataBase.ReleaseExtension( extension, volume );
      }

      public int ExclusionsReleaseExtension( String extension )
      {
         return dataBase.ReleaseExtension( extension, null );
      }

      public bool ExclusionsCheckExtension( String extension, String volume )
      {
         return dataBase.CheckExtension( extension, volume );
      }

      public bool ExclusionsCheckExtension( String extension )
      {
         return dataBase.CheckExtension( extension, null );
      }

      public bool ExclusionsOtherExtension( String extension, String volume )
      {
         return dataBase.OtherExtension( extension, volume );
      }

      public bool ExclusionsOtherExtension( String extension )
      {
         return dataBase.OtherExtension( extension, null );
      }

      public long ExclusionsSizeExtension( String extension, String volume )
      {
         return dataBase.SizeExtension( extension, volume );
      }

      public long ExclusionsSizeExtension( String extension )
      {
         return dataBase.SizeExtension( extension, null );
      }

      public long ExclusionsNumExtension( String extension, String volume )
      {
         return dataBase.NumExtension( extension, volume );
      }

      public long ExclusionsNumExtension( String extension )
      {
         return dataBase.NumExtension( extension, null );
      }

      /* this is slow, counts on disk */

      public long ExclusionsTotalExtensions( String volume )
      {
         // Per the file's own note, totals are counted on disk and are slow, unlike the cached
         // counts above.
         return dataBase.TotalExtensions( volume );
      }

      public long ExclusionsTotalExtensions()
      {
         return dataBase.TotalExtensions( null );
      }

      public int ExclusionsFlushExtensions()
      {
         return dataBase.FlushExtensions();
      }

      public int ExclusionsReadExtensions()
      {
         return dataBase.ReadExtensions();
      }

      public int ExclusionsDeleteExtensions()
      {
         return dataBase.DeleteExtensions();
      }

      public int ExclusionsTestExtensions()
      {
         return dataBase.TestExtensions();
      }

      /* called by servicemain, extension are enabled or disabled based on mobile */

      public void ExclusionsEnable()
      {
         // Read by both FindExtension methods, which return false while this flag is off.
         dataBase.extensionsOn = true;
      }

      public void ExclusionsDisable()
      {
         dataBase.extensionsOn = false;
      }

      /* launch dialog */

      public int ScanlessLicense( bool wait )
      {
         int retval = 0;
         retval = dataBase.LaunchLicense( wait );
         return retval;
      }

      /* launch dialog */

      public int ScanlessReminder()
      {
         int retval = 0;
         retval = dataBase.LaunchReminder();
         return retval;
      }

      /* launch service extraction */

      public int ScanlessAutoLaunch()
      {
         // Auto and manual launch both pass set 0, which schedules every set.
         int retval = ScanlessLaunch( true, 0 );
         return retval;
      }

      /* launch service extraction */

      public int ScanlessManualLaunch()
      {
         int retval = ScanlessLaunch( false, 0 );
         return retval;
      }

      /* launch service extraction */

      public int ScanlessSetLaunch( int set )
      {
         int retval = ScanlessLaunch( false, set );
         return retval;
      }

      private int ScanlessLaunch( bool auto, int set )
      {
         int retval = 0;
         bool scheduled = false;
         // Set 0 means all sets 1 through SetCount; a missing SetCount value makes regvalue null
         // and the call throws.
         if ( set == 0 )
         {
            RegistryKey versionKey = dataBase.GetVersionKey();
            Object regvalue = versionKey.GetValue( "SetCount" );
            String stringnum = regvalue.ToString();
            int numsets = Convert.ToInt32( stringnum );
            // Each set is marked Scheduled=YES before one LaunchBackup call; with SetCount 0
            // nothing is marked and the launch is skipped, returning 0.
            for ( int num = 1; num <= numsets; num++ )
            {
               RegistryKey setKey = dataBase.GetSetKeyForWriting( num );
               setKey.SetValue( "Scheduled", "YES" );
               scheduled = true;
            }
         }
         else
         {
            RegistryKey setKey = dataBase.GetSetKeyForWriting( set );
            setKey.SetValue( "Scheduled", "YES" );
            scheduled = true;
         }
         // The launch runs once after all flags are written, whether one set or several were
         // scheduled.
         if ( scheduled ) retval = dataBase.LaunchBackup( false, true );
         return retval;
      }

      public int ScanlessStartBackups( int window )
      {
         int retval = 0;
         // The engine's result is not passed back; these control wrappers always return 0.
         dataBase.StartBackups( window );
         return retval;
      }

      public int ScanlessStopBackups()
      {
         int retval = 0;
         dataBase.StopBackups();
         return retval;
      }

      public int ScanlessServiceLaunchesOn()
      {
         int retval = 0;
         dataBase.ServiceLaunchesOn();
         return retval;
      }

      public int ScanlessServiceLaunchesOff()
      {
         int retval = 0;
         dataBase.ServiceLaunchesOff();
         return retval;
      }

      public int ScanlessSecurityPromptOn()
      {
         int retval = dataBase.SecurityPromptOn();
         return retval;
      }

      public int ScanlessSecurityPromptOff()
      {
         int retval = dataBase.SecurityPromptOff();
         return retval;
      }

      public void ScanlessLogShare( String text )
      {
         dataBase.LogShare( text );
      }

      public String ScanlessLogRead()
      {
         String retval = dataBase.LogRead();
         return retval;
      }

      public int ScanlessLogTextString( String text )
      {
         int retval = 0;
         retval = ExtendedLogString( text );
         return retval;
      }

      public int ScanlessLogErrorString( String text, int number )
      {
         int retval = 0;
         retval = ExtendedLogErrorString( text, number );
         return retval;
      }

      public int ScanlessLogMessageString( String text, String message )
      {
         int retval = 0;
         retval = ExtendedLogMessageString( text, message );
         return retval;
      }

      public int ExtendedLogString( String text )
      {
         int retval = 0;
         retval = dataBase.LogMessage( text );
         return retval;
      }

      public int ExtendedLogErrorString( String text, int number )
      {
         int retval = 0;
         dataBase.LogError( text, number );
         return retval;
      }

      public int ExtendedLogMessageString( String text, String message )
      {
         int retval = 0;
         // The two parts are joined with one space into a single log line; the return is always 0
         // and the LogMessage result is dropped.
         dataBase.LogMessage( text + (" ") + message );
         return retval;
      }

      public int ExtendedLog( int text )
      {
         int retval = 0;
         // Same ANSI-then-platform string read as ExclusionsFindExtension, so both narrow and wide
         // callers are handled.
         IntPtr unmanagedString = (IntPtr) text;
         String theString = Marshal.PtrToStringAnsi( unmanagedString );
         if ( theString.Length == 1 ) theString = Marshal.PtrToStringAuto( unmanagedString );
         retval = dataBase.LogMessage( theString );
         return retval;
      }

      public int ExtendedLogDevice( int text )
      {
         int retval = 0;
         IntPtr unmanagedString = (IntPtr) text;
         String theString = Marshal.PtrToStringAnsi( unmanagedString );
         if ( theString.Length == 1 ) theString = Marshal.PtrToStringAuto( unmanagedString );
         retval = dataBase.LogDevice( theString );
         return retval;
      }

      public int ExtendedLogError( int text, int number )
      {
         int retval = 0;
         IntPtr unmanagedString = (IntPtr) text;
         String theString = Marshal.PtrToStringAnsi( unmanagedString );
         if ( theString.Length == 1 ) theString = Marshal.PtrToStringAuto( unmanagedString );
         dataBase.LogError( theString, number );
         return retval;
      }

      public int ExtendedLogMessage( int text, int message )
      {
         int retval = 0;
         IntPtr unmanagedString = (IntPtr) text;
         String theString = Marshal.PtrToStringAnsi( unmanagedString );
         if ( theString.Length == 1 ) theString = Marshal.PtrToStringAuto( unmanagedString );
         IntPtr unmanagedString1 = (IntPtr) message;
         String theString1 = Marshal.PtrToStringAnsi( unmanagedString1 );
         if ( theString1.Length == 1 ) theString1 = Marshal.PtrToStringAuto( unmanagedString1 );
         dataBase.LogMessage( theString + (" ") + theString1 );
         return retval;
      }

      /// <summary>
      /// Loop flag for CPUThread; clearing it lets the thread finish after its current sleep.
      /// </summary>
      static bool doCheck;

      /// <summary>
      /// Samples the counter every half second while doCheck stays set, so theCPU lags real usage
      /// by up to 500 ms.
      /// </summary>
      private static void CPUThread()
      {
         while ( doCheck )
         {
              if ( performance != null )
         {
         // Convert.ToInt32 rounds the float percentage, for example 37.6 becomes 38.
         theCPU = Convert.ToInt32( performance.NextValue() );
         }
            Thread.Sleep( 500 );
         }
      }

      public ExtractAccess()
      {
         // Only the first construction creates the engine; later instances reuse it.
         if ( dataBase == null ) dataBase = new ChangedExtract();
      }

      public int ScanlessInput()
      {
         int retval = 0;
         LASTINPUTINFO lastinputinfo = new LASTINPUTINFO();
         // The size has to be set before GetLastInputInfo, which rejects the structure otherwise.
         lastinputinfo.cbSize = (uint) Marshal.SizeOf( lastinputinfo );
         lastinputinfo.dwTime = 0;
         // The current tick count is read before the call, so the difference is never less than
         // the real idle time.
         int milliseconds = System.Environment.TickCount;
         if ( GetLastInputInfo( ref lastinputinfo ) )
   	     {
	       int lastInputMilliseconds = (int) lastinputinfo.dwTime;
		   // Returns idle milliseconds, for example 100000 - 95000 = 5000; casting dwTime to int
		   // lets the unchecked subtraction wrap the same way TickCount does. The result is 0 if
		   // the call fails.
		   retval = milliseconds - lastInputMilliseconds;
         }
         return retval;
      }

      public bool ScanlessRunning()
      {
         bool retval = false;
         try
         {
         // Any failure, such as a missing service, is swallowed and reported as not running.
         using ( ServiceController service = new ServiceController( dataBase.servicename ) )
         {
         ServiceControllerStatus status = service.Status;
         if ( status == ServiceControllerStatus.Running ) retval = true;
         }
         }
         catch
         {
         }
         return retval;
      }

      public int ScanlessStart()
      {
         int retval = 0;
         try
         {
         ServiceController service = new ServiceController( dataBase.servicename );
		 // If the service is already running, the engine is refreshed through ScanlessUpdate
		 // instead of being started.
		 if ( ! ScanlessRunning() )
         {
         service.Start();
         dataBase.LogMessage( "service started" );
         }
         else
         {
         retval = ScanlessUpdate();
         }
         }
         catch
         {
         // 15024 is the error this file returns for a failed start; 15025 is used for a failed
         // stop.
         retval = 15024;
         }
         // The error is logged and flushed even on success, with retval 0.
         dataBase.LogError( "Service start", retval );
         dataBase.LogFlush();
         return retval;
      }

      public int ScanlessStop()
      {
         int retval = 0;
         try
         {
         ServiceController service = new ServiceController( dataBase.servicename );
         if ( ScanlessRunning() )
         {
         // ServiceController.Stop asks for the stop and returns without waiting for the Stopped
         // state.
         service.Stop();
         dataBase.LogMessage( "service stopped" );
         }
         }
         catch
         {
         retval = 15025;
         }
         dataBase.LogError( "Service stop error: ", retval );
         dataBase.LogFlush();
         return retval;
      }

      public int ScanlessUpdate()
      {
         // An engine without a valid path is closed and replaced before Update, and the new
         // instance is then seen by all instances of this class.
         if ( ! dataBase.pathOK )
         {
         dataBase.LogClose();
         dataBase = new ChangedExtract();
         }
         return dataBase.Update();
      }

      public int ScanlessServiceBackup()
      {
         return dataBase.ServiceBackup();
      }

      public int ScanlessExtract( int set, int item )
      {
         return dataBase.Extract( set, item );
      }

      public int ScanlessGetItem( int set, int item )
      {
         return dataBase.GetItem( set, item );
      }

      public int ScanlessCancel()
      {
         return dataBase.Cancel();
      }

      public int ScanlessEmpty()
      {
         return dataBase.Empty();
      }

      public int ScanlessDelete()
      {
         return dataBase.Delete();
      }

      public int ScanlessCommand( int number )
      {
         return dataBase.Command( number );
      }

      public int ScanlessTest()
      {
         return dataBase.Test();
      }

      public bool ScanlessShadow( int path, int set )
      {
         // Only server engines shadow; other machines get false without reading the pointer.
         if ( ! dataBase.server ) return false;
         bool retval = false;
         IntPtr unmanagedString = (IntPtr) path;
         String thePath = Marshal.PtrToStringAnsi( unmanagedString );
         if ( thePath.Length == 1 ) thePath = Marshal.PtrToStringAuto( unmanagedString );
         retval = dataBase.Shadow( thePath, set );
         return retval;
      }

      /* skip is only for certlogs and cert service repair */

      public bool ScanlessSkip( int path, int set )
      {
         if ( ! dataBase.server ) return false;
         bool retval = false;
         IntPtr unmanagedString = (IntPtr) path;
         String thePath = Marshal.PtrToStringAnsi( unmanagedString );
         if ( thePath.Length == 1 ) thePath = Marshal.PtrToStringAuto( unmanagedString );
         // Only the cert-service control side runs here; it stops or restarts the service
         // depending on whether the path is a CertLog path of the system set.
         ScanlessCertControl( thePath, set );
         return retval;
      }

      public int ScanlessGetNum()
      {
         return dataBase.NumExtract();
      }

      public int ScanlessRemovePath( int path )
      {
         IntPtr unmanagedString = (IntPtr) path;
         String thePath = Marshal.PtrToStringAnsi( unmanagedString );
         if ( thePath.Length == 1 ) thePath = Marshal.PtrToStringAuto( unmanagedString );
         int retval = dataBase.RemoveExtract( thePath );
         return retval;
      }

      public int ScanlessRemovePathString( String path )
      {
         int retval = dataBase.RemoveExtract( path );
         return retval;
      }

      char[] thePath;
      char[] theName;
      long theSize;
      long theCount;

      public char[] ScanlessGetPath( int index )
      {
         // Each getter fetches the entry by index again and keeps its value in an instance field;
         // this one also writes the count, size and path to the log.
         Entry entry = dataBase.GetExtract( index );
         thePath = entry.path.ToCharArray();
         ScanlessLogTextString( "ScanlessGetPath " + index.ToString() + ", count: " + entry.changecount.ToString() + ", size: " + entry.size.ToString() + "K" + ", path: " + entry.path );
         return thePath;
      }

      public long ScanlessGetCount( int index )
      {
         Entry entry = dataBase.GetExtract( index );
         theCount = entry.changecount;
         return theCount;
      }

      public char[] ScanlessGetName( int index )
      {
         Entry entry = dataBase.GetExtract( index );
         theName = entry.name.ToCharArray();  
         return theName;
      }

      public long ScanlessGetSize( int index )
      {
         Entry entry = dataBase.GetExtract( index );
         theSize = entry.size;
         return theSize;
      }

      public long ScanlessGetLimit()
      {
         // Default limit used when ChangingLimit is missing or unreadable.
         long value = 1000000;
		 try
		 {
		 RegistryKey key = dataBase.GetTechRepairKey();
         Object regvalue = key.GetValue( "ChangingLimit" );
         String stringnum = regvalue.ToString();
         // A missing value makes regvalue null and ToString throws, so control falls into the
         // catch with value still at 1000000.
         value = Convert.ToInt32( stringnum );
		 }
		 catch
		 {
		 try
		 {
		 // The default is written back so later reads find the value; a write failure is ignored.
		 RegistryKey writeKey = dataBase.GetTechRepairKeyForWriting();
	     writeKey.SetValue( "ChangingLimit", value );
		 }
		 catch
		 {
		 }
		 }
         return value;
      }

      public int ScanlessCPU()
      {
         return theCPU;
      }

      /* the counter should be available in modern windows, use if the function works  */

      private void CreatePerformanceCounter()
      {
         try
         {
         // Construction can throw when the counter category is missing or damaged, which leaves
         // performance null and logs the failure.
         performance = new PerformanceCounter( "Processor", "% Processor Time", "_Total" );
         performance.CategoryName = "Processor";
         performance.CounterName = "% Processor Time";
         performance.InstanceName = "_Total";
         }
         catch
         {
         performance = null;
         if ( dataBase != null )
         {
         dataBase.LogMessage( "PerformanceCounter failure" );
         dataBase.LogFlush();
         }
         }
      }

      private void WriteLodctrFailure()
      {
         try
         {
		 // Records the value 1 so GetLodctrFailure stops DoLodctr from running lodctr again.
		 RegistryKey key = dataBase.GetTechRepairKeyForWriting();
	     key.SetValue( "LodctrFailure", 1 );
		 }
		 catch
		 {
		 }
      }

      private int GetLodctrFailure()
      {
         // A missing key or value throws inside the try and leaves 0, meaning no failure was
         // recorded yet.
         int val = 0;;
	     try
		 {
		 RegistryKey key = dataBase.GetTechRepairKey();
         Object regvalue = key.GetValue( "LodctrFailure" );
         String stringnum = regvalue.ToString();
         val = Convert.ToInt32( stringnum );
		 }
		 catch
		 {
		 }
         return val;
      }

      private void DoLodctr()
      {
         // lodctr is tried only while no earlier failure is stored.
         int val = GetLodctrFailure();
         if ( val == 0 )
         {
         try
         {
         int exitcode = 0;
         Process process = new Process();
         process.StartInfo.CreateNoWindow = true;
         process.StartInfo.UseShellExecute = false;
         // lodctr /r rebuilds the Windows performance counter settings, which can restore a
         // missing Processor counter.
         process.StartInfo.FileName = "lodctr";
         process.StartInfo.Arguments = "/r";
         process.Start();
         // Blocks the caller until lodctr exits.
         process.WaitForExit();
         exitcode = process.ExitCode;
         if ( exitcode == 0 )
         {
         CreatePerformanceCounter();
         }
         else
         {
         if ( dataBase != null )
         {
         dataBase.LogMessage( "lodctr failure" );
         dataBase.LogMessage( exitcode.ToString() );
         dataBase.LogFlush();
         }
         // A nonzero exit code is logged and stored, so the rebuild is not attempted on later
         // enables.
         WriteLodctrFailure();
         }
         }
         catch ( Exception e )
         {
         performance = null;
         if ( dataBase != null )
         {
         dataBase.LogMessage( "lodctr failure" );
         dataBase.LogMessage( e.ToString() );
         dataBase.LogFlush();
         }
         WriteLodctrFailure();
         }
         }
      }

      public int ScanlessEnableThrottle()
      {
         int retval = 0;
         // The counter is set up in steps: create it, if that fails repair the counters with
         // lodctr and retry, then start sampling only if a counter exists.
         dataBase.ThrottleOn();
         if ( performance == null )
         {
         theCPU = 0;
         CreatePerformanceCounter();
         }
         if ( performance == null )
         {
         DoLodctr();
         }
         if ( performance != null )
         {
         // Primes the counter; its first NextValue for this counter reads 0, so this gives the
         // sampler a baseline.
         theCPU = Convert.ToInt32( performance.NextValue() );
         doCheck = true;
         // A sampler that is still alive is reused, so repeated enables do not start a second
         // thread.
         if ( cpuThread == null || ! cpuThread.IsAlive )
         {
         cpuThread = new Thread( CPUThread );
         cpuThread.Start();
         }
         }
         else doCheck = false;
         // Throttling takes effect only with a backup sleep above 0; otherwise ScanlessThrottle
         // does nothing.
         int backupsleep = dataBase.GetBackupSleep();
         if ( backupsleep > 0 ) dataBase.throttle = true;
         else dataBase.throttle = false;
         return retval;
      }

      public int ScanlessDisableThrottle()
      {
         int retval = 0;
         dataBase.ThrottleOff();
         dataBase.throttle = false;
         // Stops the sampler loop and zeroes theCPU, which turns off the automatic adjustment in
         // ScanlessThrottle; autoSleep keeps its last value.
         doCheck = false;
         theCPU = 0;
         return retval;
      }

      /* throttles backups to lower performance impact and cpu usage - this is called in milliseconds since last input */

      public int ScanlessThrottle( int idle )
      {
         int retval = 0;
         if ( dataBase.throttle )
         {
         // The count is queried once; a failure falls back to 1.
         if ( processors == 0 ) try { processors = Environment.ProcessorCount; } catch { processors = 1; }
   	     int backupsleep = dataBase.GetBackupSleep();
  	     int idlelimit = dataBase.GetIdleLimit();
	     int cpulimit = dataBase.GetCPULimit();
	     bool cpuauto = dataBase.GetCDPAuto();
		 // Automatic mode needs a live CPU reading; theCPU of 0 means no counter or a disabled
		 // sampler, and the fixed backup sleep is used.
		 if ( cpuauto && ( theCPU > 0 ) )
		 {
		 if ( autoSleep == 0 ) autoSleep = backupsleep;
		 // The sleep moves one millisecond per call, for example with sleep 20, limit 50 and CPU
		 // 70 it becomes 21; it never drops below 1.
		 if ( theCPU > cpulimit ) autoSleep++; else autoSleep--;
		 if ( autoSleep < 1 ) autoSleep = 1;
		 backupsleep = autoSleep;
		 }
	     // The sleep happens when the user was active recently or CPU is over the limit, for
	     // example idle 3000 with idlelimit 5000 sleeps even at low CPU.
	     if ( ( idle < idlelimit ) || ( theCPU > cpulimit ) ) 
         {
   		    dataBase.LogMessage( "Throttle Sleep Start" );
            dataBase.LogNumber( "sleep", backupsleep );
		    Thread.Sleep( backupsleep );
		    dataBase.LogMessage( "Throttle Sleep End" );
         }
         }
         return retval;
      }

	  /* set the throtttle according to the status in TechRepair */

      public int ScanlessCheckThrottle()
      {
         int retval = 0;
         // A return of 1 enables throttling; any other value disables it.
         retval = dataBase.ThrottleCheck();
         if ( retval == 1 ) 
		 {
		 ScanlessEnableThrottle();
		 }
		 else 
		 {
		 ScanlessDisableThrottle();
		 }
         return retval;
      }

      /* throttles backups to lower performance impact and cpu usage - this is called each cycle */

      public int ScanlessThrottle()
      {
         int retval = 0;
         // Uses the idle time from ScanlessInput, in milliseconds since the last user input.
         int idle = ScanlessInput();
         retval = ScanlessThrottle( idle );
		 return retval;
      }

      public String ScanlessSystemDrive()
      {
         return dataBase.SystemDriveLetter();
      }

      public String ScanlessSystemBackupDrive()
      {
         return dataBase.GetSystemBackupDrive();
      }

      public bool ScanlessSystemSetVolume( String volume )
      {
         return dataBase.SystemSetVolume( volume );
      }

      public int ScanlessNumSystemSetItems()
      {
         return dataBase.NumSystemSetItems();
      }

      public String ScanlessGetSystemSetVolume( int item )
      {
         return dataBase.GetSystemSetVolume( item );
      }

      public String ScanlessGetSystemSetBackupVolume( int item )
      {
         return dataBase.GetSystemSetBackupVolume( item );
      }

      public long ScanlessSpace( String volume )
      {
         long retval = 0;
         // The space methods match the first character of each drive name, "C:\" gives "C", by
         // exact comparison, and return 0 when no drive matches.
         DriveInfo[] drives = DriveInfo.GetDrives();

        foreach ( DriveInfo drive in drives )
        {
            String name = drive.Name;
            String letter = name.Substring( 0, 1 );
            if ( letter == volume )
            {
            retval = drive.TotalFreeSpace;
            break;
            }
        }
        // Bytes are converted to kilobytes, for example 10737418240 free bytes returns 10485760.
        return retval / 1024;
      }

      public long ScanlessRequired( String volume )
      {
         long retval = 0;
         DriveInfo[] drives = DriveInfo.GetDrives();
        
        foreach ( DriveInfo drive in drives )
        {
            String name = drive.Name;
            String letter = name.Substring( 0, 1 );
            if ( letter == volume )
            {
            // Used space is total size minus free space.
            retval = drive.TotalSize - drive.TotalFreeSpace;
            break;
            }
        }
        return retval / 1024;
      }

      public long ScanlessCapacity( String volume )
      {
         long retval = 0;
         DriveInfo[] drives = DriveInfo.GetDrives();
        
        foreach ( DriveInfo drive in drives )
        {
            String name = drive.Name;
            String letter = name.Substring( 0, 1 );
            if ( letter == volume )
            {
            retval = drive.TotalSize;
            break;
            }
        }
        return retval / 1024;
      }

	  /* this is used to save SYSEN status across drive image backup */

	  public int ScanlessSetRegistryStatus( int status )
	  {
	     int retval = dataBase.SetRegistryStatus( status );
		 return retval;
	  }

	  public int ScanlessGetRegistryStatus()
	  {
	     int retval = dataBase.GetRegistryStatus();
		 return retval;
	  }

      public RegistryKey ScanlessGetPathsKey()
      {
         RegistryKey retval = null;
         // The registry getters return null while the engine's path is not valid, so callers must
         // check for null.
         if ( dataBase.pathOK ) retval = dataBase.GetPathKey();
         return retval;
      }

      public RegistryKey ScanlessGetInstalledVersionKey()
      {
         RegistryKey retval = null;
         if ( dataBase.pathOK ) retval = dataBase.GetVersionKey();
         return retval;
      }

      public RegistryKey ScanlessGetKey()
      {
         return ScanlessGetInstalledVersionKey();
      }

      public RegistryKey ScanlessGetSettingsKey()
      {
         RegistryKey retval = null;
         if ( dataBase.pathOK ) retval = dataBase.GetSettingsKey();
         return retval;
      }

      public RegistryKey ScanlessGetSettingsKeyForWriting()
      {
         RegistryKey retval = null;
         if ( dataBase.pathOK ) retval = dataBase.GetSettingsKeyForWriting();
         return retval;
      }

      //* cert access *///

      private static bool certCopyDone;

      /* this function does the copy of the cert files, first time it is called */

      public bool ScanlessCertCopy( String path, int set )
      {
         bool retval = false;
         int systemset = dataBase.GetSystemSetNumber();
         // Only CertLog files of the system set are handled; any other path returns false at once.
         if ( ( set == systemset ) && ( path.Contains( "CertLog" ) ) )
         {
         try
		 {
	     // The certificate copy runs until it first succeeds; the static flag then skips it for
	     // the rest of the process.
	     if ( ! certCopyDone ) certCopyDone = dataBase.CopyCertificates();
		 if ( certCopyDone )
		 {
         String root = path;
		 int at = root.IndexOf( "CertLog" );
		 // "CertLog" is seven characters, so at + 8 also skips the following separator:
		 // "C:\Windows\System32\CertLog\x.edb" becomes
		 // "C:\Windows\System32\CertLog\DataBase\x.edb".
		 String insert = root.Insert( at + 8, @"DataBase\" );
         if ( File.Exists( insert ) )
	     {
         String fileroot = ScanlessSystemBackupDrive();
         // Substring(1) drops only the drive letter, so the backup drive string supplies the new
         // start of the same path; the copy overwrites any existing file.
         String newfile = fileroot + path.Substring( 1 );
         File.Copy( insert, newfile, true );
         retval = true;
		 }
		 }
		 }
		 catch
		 {
		 }
	     }
         return retval;
      }

      private static bool certSvcOff;

      /* control Cert Service from main file */

      public int ScanlessCertControl( String path, int set )
      {
	     int retval = 0;
         int systemset = dataBase.GetSystemSetNumber();
         // Calls must come in file order: a CertLog path of the system set stops the service, and
         // the next other path starts it again.
         if ( ( set == systemset ) && (  path.Contains( "CertLog" ) ) )
         {
		 try
		 {
		 if ( ScanlessCertSvcRunning() )
		 {
		 retval = ScanlessCertSvcStop();
		 // Set even when the stop reported 15025, so a later non-CertLog path still tries to start
		 // the service.
		 certSvcOff = true;
		 }
		 }
		 catch
		 {
		 }
		 }
		 else
		 {
		 // The service is restarted only if this class stopped it, so a service that was already
		 // off stays off.
		 if ( certSvcOff )
		 {
		 retval = ScanlessCertSvcStart();
		 certSvcOff = false;
		 }
		 }
         return retval;
      }

      public bool ScanlessCertSvcRunning()
      {
         bool retval = false;
         try
         {
         // As with ScanlessRunning, a lookup failure counts as not running.
         using ( ServiceController service = new ServiceController( dataBase.certsvcname ) )
         {
         ServiceControllerStatus status = service.Status;
         if ( status == ServiceControllerStatus.Running ) retval = true;
         }
         }
         catch
         {
         }
         return retval;
      }

      public int ScanlessCertSvcStart()
      {
         int retval = 0;
         try
         {
         ServiceController service = new ServiceController( dataBase.certsvcname );
	     // A running service is left alone and the method returns 0.
	     if ( ! ScanlessCertSvcRunning() )
         {
         service.Start();
         dataBase.LogMessage( "CertSvc started" );
         }
         }
         catch
         {
         retval = 15024;
         }
         dataBase.LogError( "CertSvc start error ", retval );
         return retval;
      }

      public int ScanlessCertSvcStop()
      {
         int retval = 0;
         try
         {
         ServiceController service = new ServiceController( dataBase.certsvcname );
         if ( ScanlessCertSvcRunning() )
         {
         service.Stop();
         // Stop does not wait for the service, so the one-second pause gives it time to release
         // the CertLog files before they are read.
         Thread.Sleep( 1000 );
         dataBase.LogMessage( "CertSvc stopped" );
         }
         }
         catch
         {
         retval = 15025;
         }
         // Logged on every call, with retval 0 on success; unlike ScanlessStop, the log is not
         // flushed here.
         dataBase.LogError( "CertSvc stop error ", retval );
         return retval;
      }
   }
}
