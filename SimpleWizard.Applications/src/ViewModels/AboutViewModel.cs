using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Management;

using System.Waf.Applications;

using Lorsalix.App.UI.WPF.Common;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Applications.ViewModels
{
    [Export]
    public class AboutViewModel : AppViewModel<IAboutView>
    {
        #region Fields

        /// <summary>
        /// These attribute instances are cached by InitialiseProperties, and the string properties
        /// below read from them on every get.
        /// </summary>
        private AssemblyTitleAttribute _Title;
        private AssemblyCopyrightAttribute _Copyright;
        private AssemblyCompanyAttribute _Company;
        private AssemblyProductAttribute _Product;
        private string _Version;

        private ICommand _CloseWindowCommand;

        #endregion


        #region Constructors

        [ImportingConstructor]
        public AboutViewModel(IAboutView view)
            : base(view)
        {
            // Runs inside the constructor, so the attribute values and version text stay fixed for
            // the life of this view model.
            InitialiseProperties();
        }


        #endregion


        #region Data Properties

        public string Title
        {
            // The title is read from the main view model each time, not from an assembly
            // attribute.
            get { return ViewModelFactory.DefaultInstance.MainViewModelInstance.Title; }
        }

        public string Copyright
        {
            get { return _Copyright.Copyright; }
        }

        public string Company
        {
            get { return _Company.Company; }
        }

        public string Product
        {
            get { return _Product.Product; }
        }

        public string Version
        {
            get { return "Version " + _Version; }
        }

        public string WindowsName
        {
            // Every read runs a new WMI query, so each binding refresh of this property repeats
            // the whole lookup.
            get { return GetWindowsInfo(); } 
        }

        public string WindowsVersion
        {
            get { return Environment.OSVersion.Version.ToString(); }
        }

        public string WindowsServicePack
        {
            get { return Environment.OSVersion.ServicePack; }
        }

        public string SimpleWizardApplicationsVersion
        {
            // The file name is appended to AppDomain.CurrentDomain.BaseDirectory with no separator
            // added, so the DLL is looked up in the application's base folder.
            get { return GetAssemblyVersion("SimpleWizard.Applications.dll"); }    
        }

        public string SimpleWizardPresentationsVersion
        {
            get { return GetAssemblyVersion("SimpleWizard.Presentations.dll"); }
        }

        public string LorsalixAppVersion
        {
            get { return GetAssemblyVersion("Lorsalix.App.dll"); }
        }

        public string Mode3SerialVersion
        {
            get { return GetAssemblyVersion("Mode3serial.dll"); }
        }
        #endregion

        #region Commands

        public ICommand CloseWindowCommand
        {
            get { return _CloseWindowCommand; }
            set { if (_CloseWindowCommand != value) { _CloseWindowCommand = value; RaisePropertyChanged(() => CloseWindowCommand); } }
        }

        #endregion


        private void InitialiseProperties()
        {
            Assembly assembly = Assembly.GetEntryAssembly();

            // Element [0] is taken from each lookup, so the entry assembly must carry all four
            // attributes; if one is missing, the indexing throws.
            _Title = (AssemblyTitleAttribute)assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0];
            _Copyright = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0];
            _Company = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0];
            _Product = (AssemblyProductAttribute)assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0];
            Version version = assembly.GetName().Version;
            // All four parts are formatted explicitly as Major.Minor.Build.Revision, for example
            // 2.1.0.7.
            _Version = string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
        }

        public void Show()
        {
            // Both casts need the view and the factory's MainView to be WPF Windows. Owner is set
            // before ShowDialog so the modal About window is tied to the main window.
            System.Windows.Window aboutWindow = ((System.Windows.Window)View);
            System.Windows.Window mainWindow = ((System.Windows.Window)ViewModelFactory.DefaultInstance.MainView);

            aboutWindow.Owner = mainWindow;

            aboutWindow.ShowDialog();
        }

        public void Close()
        {
            ViewCore.Close();
        }

        protected override void WireCommands()
        {
            // CanCloseWindow returns true, so the command is always enabled.
            _CloseWindowCommand = new DelegateCommand(CloseWindow, CanCloseWindow);
        }

        #region Command handlers

        public void CloseWindow(object param)
        {
            // The command parameter is expected to be the window itself, and any other value is
            // ignored. Hiding instead of closing keeps the window instance usable for a later
            // Show.
            System.Windows.Window window = param as System.Windows.Window;
            if (window != null)
            {
                window.Hide();
            }
        }

        protected bool CanCloseWindow(object param)
        {
            return true;
        }
        #endregion

        private string GetAssemblyVersion(string AssemblyName)
        {
            // GetVersionInfo needs the file to exist. ProductVersion comes from the file's version
            // resource.
            return System.Diagnostics.FileVersionInfo.GetVersionInfo(AppDomain.CurrentDomain.BaseDirectory + AssemblyName).ProductVersion;
        }

        private string GetWindowsInfo()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM  Win32_OperatingSystem");

            string OSString = "";
            // Zero means "not yet known" and makes the legacy architecture lookup run below.
            int OSArchitecture = 0;

            ManagementObjectCollection results = null;
            // Any WMI failure is caught here. OSString and OSArchitecture then keep their
            // defaults, and the fallbacks after the finally block fill them in.
            try
            {
                results = searcher.Get();
                // If more than one object is returned, the values read from the last one win.
                foreach (ManagementObject os in results)
                {
                    object val = os.GetPropertyValue("Caption");
                    if (val != null)
                    {
                        // Only letters, digits and spaces are kept. For example, "Microsoft®
                        // Windows Server® 2008" becomes "Microsoft Windows Server 2008". The
                        // prefix strip then gives " Windows Server 2008", and the Trim gives
                        // "Windows Server 2008".
                        string tmpCaption = Regex.Replace(val.ToString(), "[^A-Za-z0-9 ]", "");

                        // may need to strip off Microsoft which seems to appear at front of string
                        if (tmpCaption.StartsWith(Utilities.MicrosoftStr))
                        {
                            // Cutting off the prefix leaves a leading space, which the Trim below
                            // removes.
                            tmpCaption = tmpCaption.Substring(Utilities.MicrosoftStr.Length);
                        }

                        OSString = tmpCaption.Trim();

                        // below will fail with an exception under Windows 2003 Server and XP
                        object archObj = null;

                        try
                        {
                            // This has its own try, so a failure here leaves OSArchitecture at 0
                            // but keeps the caption already stored in OSString.
                            archObj = os.GetPropertyValue(Utilities.OSArchitectureStr);

                            if (archObj != null)
                            {
                                string archStr = archObj.ToString();
                                // Any value containing "64", such as "64-bit", gives 64; every
                                // other value gives 32.
                                OSArchitecture = archStr.Contains(Utilities.X64) ? Utilities.X64Bits : Utilities.X32Bits;
                            }
                        }
                        catch (Exception) { }
                    }
                    // Each WMI object is disposed as soon as it has been read.
                    os.Dispose();
                }
            }
            catch (Exception) { }
            finally
            {
                // The WMI handles are released now, not at finalization.
                if (results != null)
                {
                    results.Dispose();
                }
                searcher.Dispose();
            }

            // failed to read from WMI so will just have to guess
            if (OSString == "")
            {
                // The fallback from Environment.OSVersion can itself return an empty string, which
                // leaves the name part of the result blank.
                OSString = GetOSLegacy();
            }

            if (OSArchitecture == 0)
            {
                OSArchitecture = GetOSArchitectureLegacy();
            }

            // For example, this produces "Windows 7 Professional (64-bit)".
            return OSString + " (" + OSArchitecture.ToString() + "-bit)";
        }

        /// <summary>
        /// Maps the platform and the major and minor version numbers to a short name from
        /// Utilities. Other platforms and unmatched numbers give an empty string.
        /// </summary>
        private string GetOSLegacy()
        {
            OperatingSystem version = Environment.OSVersion;       // To get the operating system version   
            string operatingSystem = "";

            if (version.Platform == PlatformID.Win32Windows)
            {
                switch (version.Version.Minor)
                {
                    case 0:
                        operatingSystem = Utilities.Win95;
                        break;
                    case 10:
                        // The revision number's text is compared with Utilities.BuildNumeric to
                        // choose between 98SE and 98.
                        if (version.Version.Revision.ToString() == Utilities.BuildNumeric)
                        {
                            operatingSystem = Utilities.Win98SE;
                        }
                        else
                        {
                            operatingSystem = Utilities.Win98;
                        }
                        break;
                    case 90:
                        operatingSystem = Utilities.WinMe;
                        break;
                    default:
                        break;
                }

            }
            else if (version.Platform == PlatformID.Win32NT)
            {
                // Major 3 maps to NT 3.51, 4 to NT 4.0, and 5 to 2000 for minor 0 or to XP for any
                // other minor.
                switch (version.Version.Major)
                {
                    case 3:
                        operatingSystem = Utilities.WinNT35;
                        break;
                    case 4:
                        operatingSystem = Utilities.WinNT4;
                        break;
                    case 5:
                        if (version.Version.Minor == 0)
                        {
                            operatingSystem = Utilities.Win2000;
                        }
                        else
                        {
                            operatingSystem = Utilities.WinXP;
                        }
                        break;
                    // Minor 0, 1 and 2 map to Vista, 7 and 8; every other minor maps to 8.1.
                    case 6:
                        if (version.Version.Minor == 0)
                        {
                            operatingSystem = Utilities.WinVista;
                        }
                        else if (version.Version.Minor == 1)
                        {
                            operatingSystem = Utilities.Win7;
                        }
                        else if (version.Version.Minor == 2)
                        {
                            operatingSystem = Utilities.Win8;
                        }
                        else
                        {
                            operatingSystem = Utilities.Win81;
                        }
                        break;
                    default:
                        break;
                }
            }

            return operatingSystem;
        }

        private int GetOSArchitectureLegacy()
        {
            // The first three characters are compared case-insensitively with "x86". "AMD64" gives
            // 64, while "x86", "X86", an unset variable or an empty one gives 32.
            string PROCESSOR_ARCHITECTURE = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");

            if (!String.IsNullOrEmpty(PROCESSOR_ARCHITECTURE) && String.Compare(PROCESSOR_ARCHITECTURE, 0, "x86", 0, 3, true) != 0)
            {
                return Utilities.X64Bits;
            }

            return Utilities.X32Bits;
        }
    }

    /// <summary>
    /// Constants shared by the lookups above: the strings matched in the WMI caption and
    /// architecture, the bit counts returned, and the short names GetOSLegacy returns.
    /// </summary>
    static class Utilities
    {
        public readonly static string MicrosoftStr = "Microsoft";
        public readonly static string OSArchitectureStr = "OSArchitecture";
        public readonly static string X64 = "64";
        public readonly static string BuildNumeric = "2222A";

        public readonly static int X64Bits = 64;
        public readonly static int X32Bits = 32;

        public readonly static string WinNT35 = "NT 3.51";
        public readonly static string WinNT4 = "NT 4.0";
        public readonly static string WinMe = "Me";
        public readonly static string Win95 = "95";
        public readonly static string Win98 = "98";
        public readonly static string Win98SE = "98SE";
        public readonly static string Win2000 = "2000";
        public readonly static string WinXP = "XP";
        public readonly static string WinVista = "Vista";
        public readonly static string Win7 = "7";
        public readonly static string Win8 = "8";
        public readonly static string Win81 = "8.1";

    }
}
