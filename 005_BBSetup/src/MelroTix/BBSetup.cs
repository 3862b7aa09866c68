using System.Threading;
using Microsoft.VisualC;
using System;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using MelroTix;

internal class Module
{
  [DllImport("wininet.dll", CharSet = CharSet.Auto)]
  public static extern int InternetGetConnectedState(IntPtr lpdwFlags, uint dwReserved);

  [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
  public static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, System.Text.StringBuilder lpReturnedString, uint uSize, System.Text.StringBuilder lpFileName);

  [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
  public static extern void exit(int p0);

  [STAThread]
  public static unsafe int Main()
  {
    return wWinMain(null, null, null, 1);
  }

  public static unsafe int wWinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, ushort* lpCmdLine, int nCmdShow)
  {
    // Main's [STAThread] has made it STA; Mono refuses the setter on a running thread even then.
    if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
    Thread.CurrentThread.ApartmentState = ApartmentState.STA;
    Application.Run(new BBSetup.Form1());
    return 0;
  }
}

// The native type that wWinMain's instance handles point to (windef.h).
internal struct HINSTANCE__
{
  public int unused;
}

#if BBSETUP_OWN_SHFILEINFO	// MelroTix builds it (README).
namespace MelroTix
{
  [MiscellaneousBits(1)]
  internal struct SHFILEINFO
  {
    public IntPtr hIcon;
    public int iIcon;
    public uint dwAttributes;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string szDisplayName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
    public string szTypeName;
  }
}
#endif

internal class CStrings
{
  public string szInstall;
  public string szUpdate;
  public string szHelp;
  public string szExit;
  public string szRestart;
  public string szConnect;
  public string szApp;

  public CStrings(int nLangID, int nAppLevel)
  {
    switch (nLangID - 7)
    {
        case 0:
            this.Install = "Installieren";
            this.Update = "WEB Site";
            this.Help = "Hilfe";
            this.Exit = "Beenden";
            this.szRestart = "Mit dem Setupvorgang fortfahren?";
            this.szApp = "BounceBack-Setup";
            return;

        case 3:
            this.Install = "Instalar";
            this.Update = "WEB Site";
            this.Help = "Ayuda";
            this.Exit = "Salir";
            this.szRestart = "¿Desea continuar con el proceso de instalación?";
            this.szApp = "Configuración de BounceBack";
            return;

        case 5:
            this.Install = "Installez";
            this.Update = "Site WEB";
            this.Help = "Aide";
            this.Exit = "Quitter";
            this.szRestart = "Souhaitez-vous poursuivre le processus de configuration ?";
            this.szApp = "Configuration de BounceBack";
            return;

        case 9:
            this.Install = "Installa";
            this.Update = "WEB Site";
            this.Help = "Guida";
            this.Exit = "Esci";
            this.szRestart = "Continuare la procedura di installazione?";
            this.szApp = "BounceBack Setup";
            return;

        case 10:
            this.Install = "";
            this.Update = "アップデート";
            this.Help = "ヘルプ";
            this.Exit = "終了";
            this.szRestart = "セットアップを続けますか?";
            if (nAppLevel == 2)
            {
                this.szApp = "ファイナルハードディスク入れ替え2006 セットアップ";
                return;
            }
            this.szApp = "ファイナルBackUp セットアップ";
            return;

        case 12:
            this.Install = "Installeren";
            this.Update = "De Website";
            this.Help = "Help";
            this.Exit = "Afsluiten";
            this.szRestart = "Wilt u het installatieproces voortzetten?";
            this.szApp = "BounceBack-installatie";
            return;
    }
    this.Install = "Install";
    this.Update = "Contoso Web";
    this.Help = "Help";
    this.Exit = "Exit";
    this.szRestart = "Continue with the setup process?";
    this.szApp = "BounceBack Setup";
  }

  public string Install
  {
    get => this.szInstall;
    set => this.szInstall = value;
  }

  public string Update
  {
    get => this.szUpdate;
    set => this.szUpdate = value;
  }

  public string Help
  {
    get => this.szHelp;
    set => this.szHelp = value;
  }

  public string Exit
  {
    get => this.szExit;
    set => this.szExit = value;
  }
}
