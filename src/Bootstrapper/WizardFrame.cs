/*
 * Drives a setup bootstrapper. The constructor reads an embedded settings.xml, builds the
 * translation table from the languages it lists, parses the command line and probes MSI and
 * registry state for an existing installation and default directories. It then either runs the
 * whole install unattended through RunSilentSetup or builds the window. On Load the form takes a
 * named mutex, creates every wizard page and links them into a previous/next chain (a fixed
 * default chain or one read from the settings' pages element), then collects '~'-prefixed control
 * texts so ChangeLanguage can retranslate them. Nearly all state lives in public static fields
 * that the pages and the static install and attribute-server helpers read and write, so the
 * constructor's order of steps matters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using EvsaZa;
using FTCrypt;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Threading;
using System.Reflection;
using FTProxyCredentials;
using CmApi;

namespace Bootstrapper
{
    /// <summary>
    /// This class is both the form and the shared state. The static frame field points at the one
    /// instance so static helpers can use its Text as a message box caption, and the static page
    /// fields are filled in WizardFrame_Load.
    /// </summary>
    public class WizardFrame : Form
    {
        #region static values
        // dialog result = Yes or No
        // OK (ok) or Cancel if wizard is closed by dialog cancel method (e.g. click on cross close button or ESC key)
        public static ProxyDialogTexts proxyDialogTexts = new ProxyDialogTexts();
        /// <summary>
        /// When false, the next FormClosing closes without asking and sets this back to true;
        /// WizardFrame_Load clears it before closing when another copy holds the mutex.
        /// </summary>
        public static bool showCancelDialog = true;
        /// <summary>
        /// The constructor sets this for any OS version below 6.2 (6.1 and 5.1 keep it true, while
        /// 6.2 and 10.0 clear it). CheckCodemeterInstallation then accepts any readable runtime of
        /// major version 7 or above as up to date.
        /// </summary>
        public static bool windows7detected = false;

        public static Version versionForRemoveFirst = new Version(0, 0, 0, 0);  // always remove first

        /// <summary>
        /// Read from the running executable's product version in the constructor. It is null if
        /// that fails, and GetTitleText then drops the version suffix.
        /// </summary>
        public static Version productVersion = null;
        /// <summary>
        /// Parsed from the MSI version string of the installed product. It stays null when the
        /// product is absent, the property can't be read or parsing fails, and RunSilentSetup
        /// resets it to null after a successful uninstall.
        /// </summary>
        public static Version installedProductVersion = null;

        /// <summary>
        /// Stored with braces added around the settings' mutex-guid text; it stays empty when that
        /// element is absent.
        /// </summary>
        public static string productMutexGuid = "";
        /// <summary>
        /// The file name without extension of the settings' version-file path, e.g. 'bin\App.exe'
        /// gives 'App'.
        /// </summary>
        public static string productProcessName = "";

        // command line parameters
        public static string logFile = Path.GetTempPath() + "msi_as.log";
        /// <summary>
        /// Starts true. The exact command-line token 'allusers=' clears it, and
        /// DetermineInstallationTypeOfInstalledProduct overwrites it from the installed product's
        /// MSI assignment type.
        /// </summary>
        public static bool allUsersInstallation = true;
        /// <summary>
        /// Set by ReadSettings from a case-insensitive substring test on the product name.
        /// </summary>
        public static bool isFluidsimInstallation = false;
        /// <summary>
        /// These three flags start true. ReadSettings then sets each to whether its cab-file list
        /// is non-empty, and the novideos_hyd, novideos_pneu and nopresentations arguments can
        /// override them, because ParseCommandLine runs after ReadSettings.
        /// </summary>
        public static bool installHydVideos = true;
        public static bool installPneuVideos = true;
        public static bool installPresentations = true;
        public static bool downloadCabFiles = false;

        /// <summary>
        /// Set to true only when WizardFrame_Load falls back to the built-in page sequence.
        /// </summary>
        public static bool codeMeterNeeded = false;

        public enum LicenseType
        {
            TicketFullVersion = 0,
            OnlineLicense = 1,
            Undefined = 2
        };
        /// <summary>
        /// Defaults to the ticket-based full version.
        /// </summary>
        public static LicenseType licenseType = LicenseType.TicketFullVersion;
        public static string ticket = "";
        public static string onlineGroup = "";
        public static string onlineUser = "";

        public static bool startFromStick = false;

        public static bool uninstallProduct = false;
        public static bool deletePreviewHandler = false;

        /// <summary>
        /// Raw value of the licserver= argument, keeping its original case; during a silent install
        /// AddCodemeterServers splits it into codemeterServers.
        /// </summary>
        public static string licenseServersString = "";

        /// <summary>
        /// Set by the constructor when the driver's uninstall entry has an UninstallString longer
        /// than five characters, and by InstallEasyPortDriver after its installer exits.
        /// </summary>
        public static bool easyPortDriverInstalled = false;
        /// <summary>
        /// Refreshed from the registry by CheckOpcDiscoveryServerInstallation.
        /// </summary>
        public static bool opcDiscoveryServerInstalled = false;

        /// <summary>
        /// True when setup_help_de.pdf is embedded and longer than 100 bytes; only then does the
        /// form show its help button.
        /// </summary>
        public static bool isHelpPdfEmbedded = false;

        /// <summary>
        /// These are filled from the command line by ParseCommandLine. cl_install is switched on at
        /// the start of every parse and off again by /x or /uninstall.
        /// </summary>
        public static bool cl_install = false;
        public static bool cl_uninstall = false;
        public static bool cl_silent = false;
        public static bool cl_basic_ui = false;
        /// <summary>
        /// Also set by the constructor when the installed version is below versionForRemoveFirst;
        /// RunSilentSetup then uninstalls before installing.
        /// </summary>
        public static bool cl_remove_first = false;
        /// <summary>
        /// Set by nocodemeter=1, or by ReadSettings when settings.xml has no codemeter element.
        /// While it is set, RunSilentSetup skips the runtime check, the runtime install and adding
        /// license servers.
        /// </summary>
        public static bool cl_no_codemeter_runtime = false;
        public static string cl_auto_updates = null;
        /// <summary>
        /// Stored without trailing slashes or backslashes, so GetTempPathAS can append exactly one
        /// backslash.
        /// </summary>
        public static string cl_tmp_dir = null;
        public static string cl_proxy = null;

        /// <summary>
        /// Relative path, under an install directory, of the file whose product version identifies
        /// the installed product.
        /// </summary>
        public static string versionFileRelPath = "";
        /// <summary>
        /// Filled from the check-date-files attribute, split on single spaces.
        /// </summary>
        public static List<string> checkDateFiles = new List<string>();

        /// <summary>
        /// These placeholder values remain when settings.xml lacks a product name or guid.
        /// productGuid is stored with braces, the form MSI.IsProductAlreadyInstalled receives it
        /// in.
        /// </summary>
        public static string productName = "Product ?";
        public static string productGuid = "Guid ?";
        public static string uninstallGuid = ""; // guid with {}
        /// <summary>
        /// Taken from settings only when positive. When it is above zero, RunSilentSetup writes a
        /// hardware fingerprint before installing.
        /// </summary>
        public static int hardwareFingerprintVersion = 0;
        public static bool useActivationWizard = false;

        /// <summary>
        /// Cleared by the msi attribute dont-check-consisty="true"; the attribute name must be
        /// written exactly that way in settings.xml.
        /// </summary>
        public static bool checkConsistency = true;
        /// <summary>
        /// Replaced only by a positive num-of-logfile-lines value.
        /// </summary>
        public static int numOfMsiLogfileLines = 100;

        /// <summary>
        /// The file attribute of msi/output; it stays null when that element or attribute is
        /// absent.
        /// </summary>
        public static string msiFile = null;
        public static string msiInstallDir = "";
        /// <summary>
        /// Key path without a hive, plus the value name from regentry-installdir.
        /// DetermineDefaultInstallDirectories prefixes HKEY_CURRENT_USER and HKEY_LOCAL_MACHINE to
        /// the key.
        /// </summary>
        public static string regentryInstalldirKey = "";
        public static string regentryInstalldirValueName = "";
        /// <summary>
        /// Holds one entry per msi/package element with a non-blank language attribute, in document
        /// order.
        /// </summary>
        public static List<string> msiLanguages = new List<string>();

        /// <summary>
        /// Cleared only when ReadSettings reaches the end of the bootstrapper section and finds no
        /// codemeter element.
        /// </summary>
        public static bool installLicenseServerTaskAvailable = true;

        // minimum required version
        public static int codemeterRuntime_major_min = 100000;
        /// <summary>
        /// The defaults of 100000 for major and minor are replaced only when settings give
        /// version-min. Parsing stops at the first part that is not positive; for example, '6.80.3'
        /// gives 6, 80 and 3 and leaves the revision at 0.
        /// </summary>
        public static int codemeterRuntime_minor_min = 100000;
        public static int codemeterRuntime_build_min = 0;
        public static int codemeterRuntime_revision_min = 0;

        /// <summary>
        /// Cab file names, split on spaces, commas and semicolons from the msi attributes; an empty
        /// array means nothing of that kind is offered.
        /// </summary>
        public static string[] videoCabFilesHyd = new string[0];
        public static string[] videoCabFilesPneu = new string[0];
        public static string[] presentationCabFiles = new string[0];

        // command line or embedded ini file
        public static string startLang = null; // German, English, ...

        /// <summary>
        /// Called with a language code and a help id; WizardFrame_Load assigns HelpCallbackFn,
        /// which opens the PDF for that language.
        /// </summary>
        public delegate void HelpDelegateType(string lang, string helpId);

        public static HelpDelegateType helpDelegate = null;

        // translated controls
        static Dictionary< Control, string> controlToTildetextHT = new Dictionary<Control, string>(); 
        /// <summary>
        /// Key passed to Encryptor both for the ticket sent to the attribute server and for
        /// decrypting its responses.
        /// </summary>
        public static string epw = "<ENCRYPTION_PASSWORD>";

        /// <summary>
        /// Created in the constructor before ParseCommandLine, which needs it for the language=
        /// argument; until then GetTranslation returns keys unchanged.
        /// </summary>
        public static TranslationTable translationTable = null;
          
        /// <summary>
        /// Direction of the last page change: false after Back, true after Next.
        /// </summary>
        public static bool isNavigationDirNext = true; // back ==> false    , next ==> true
        /// <summary>
        /// While this is false, WizardFrame_FormClosing cancels every close attempt, including one
        /// from the title-bar cross.
        /// </summary>
        public static bool isQuitButtonEnabled = true; // during installation and other cannot be disabled

        /// <summary>
        /// installation directory. If lastInstalldirPerUser or lastInstalldirAlluser is empty, installdir has a default value in WizardPages Load event of DestinationFolderPage and in case of AllUsers change in event AllUsersCheckBox_CheckedChanged or AllUsersRadioButton_DirChanged in SelectDestinationFolderPage when saving last directory value in lastInstalldirAlluser or lastInstalldirPerUser.
        /// </summary>
        public static string installdir = ""; // command line or ini file value of value from earlier installation

        /// <summary>
        /// Last installation directory for AllUsers Installation (last used or default)
        /// </summary>
        public static string lastInstalldirAlluser = "";
        /// <summary>
        /// Last installation directory for Installation for current User only (last used or default)
        /// </summary>
        public static string lastInstalldirPerUser = "";

        /// <summary>
        /// Installation dir if Product was already installed
        /// </summary>
        public static string dirOfInstalledProduct = "";

        /// <summary>
        /// default install dir for AllUsers installation (e.g. C:\\Program Files(x86)\\ProductX)
        /// </summary>
        public static string defaultInstallDirAlluser = "";
        /// <summary>
        /// default install dir for AllUsers installation (e.g. C:\\Users\\user1\\AppData\\Local\\ProductX)
        /// </summary>
        public static string defaultInstallDirPerUser = "";

        /// <summary>
        /// if HKEY_LOCAL_MACHINE\Software\<Hersteller>\<Product>\InstallPath or HKEY_LOCAL_MACHINE\Software\Wow6432Node\<Hersteller>\<Product>\InstallPath is set, we try to install at this directory (value e.g. C:\\ProductX)
        /// </summary>
        public static string defaultInstalldirRegLocalMachine = "";
        /// <summary>
        /// Install dirs read from the registry, trimmed of trailing slashes. When non-empty they
        /// take precedence over the computed defaults in InitInstallDirs, and
        /// DetermineInstallationTypeOfInstalledProduct looks for the installed product there.
        /// </summary>
        public static string defaultInstalldirRegCurrentUser = "";

        
        /// <summary>
        /// Result of CheckCodemeterInstallation, NA until that runs; InstallCodemeterRuntime sets
        /// UpToDate after a successful install.
        /// </summary>
        public enum CodeMeterInstallationState {NA, MinimumVersionNotInstalled, EmbeddedVersionIsOlder, UpToDate, EmbeddedVersionIsNewer}
        public static CodeMeterInstallationState codemeterInstallationState = CodeMeterInstallationState.NA;

        /// <summary>
        /// Distinct server names collected by AddCodemeterServers, compared case-sensitively.
        /// </summary>
        public static List<string> codemeterServers = new List<string>();

        /// <summary>
        /// Set from MSI.IsProductAlreadyInstalled in the constructor and cleared by RunSilentSetup
        /// after uninstalling.
        /// </summary>
        public static bool productInstalled = false;
        public static bool fullInstallation = true;
        public static bool startAppAfterInstallation = true;

        #endregion

        /// <summary>
        /// Hard-coded version 8.40.7154.505, which CheckCodemeterInstallation compares with the
        /// running runtime after clamping each part to at least zero.
        /// </summary>
        public static void GetEmbeddedCodemeterVersion(out int major, out int minor, out int build, out int subBuild)
        {
            major = 8;
            minor = 40;
            build = 7154;
            subBuild = 505;
        }

        /// <summary>
        /// Write-only bridge to the static helpDelegate, so it can be set through an instance.
        /// </summary>
        public HelpDelegateType HelpDelegate
        {
            set { helpDelegate = value; }
        }


        public string StartLang
        {
            set { startLang = value; }
        }

        #region static helper

       
        /// <summary>
        /// Keys start with '~', the convention FillControlToTildetextHT relies on. A null key gives
        /// a visible marker instead of throwing, and without a table the key itself is shown. Every
        /// '|' in a translation becomes a line break, so 'First|Second' renders on two lines.
        /// </summary>
        public static string GetTranslation(string tildeText)
        {
            if (tildeText == null)
                return "* Missing tildetext *";

            if (translationTable == null)
                return tildeText;

            return translationTable.GetTranslation(tildeText).Replace("|", Environment.NewLine);
        }


        /// <summary>
        /// The result always ends with a separator so callers can append a file name.
        /// tmpdir=D:\Setup\ yields 'd:\setup\', lower-cased by ParseCommandLine; otherwise the
        /// system temp path is used, which already ends in one.
        /// </summary>
        public static string GetTempPathAS()
        {
            if (string.IsNullOrWhiteSpace(cl_tmp_dir))
                return System.IO.Path.GetTempPath();
            return cl_tmp_dir + "\\";
        }

        /// <summary>
        /// Matches by suffix because manifest resource names carry a namespace and folder prefix.
        /// The first name ending in resourceName wins, so 'settings.xml' would also match
        /// 'othersettings.xml'. Returns null for a blank name, no match or any exception, and the
        /// caller must dispose the stream.
        /// </summary>
        public static Stream GetEmbeddedFileStream(string resourceName)
        {
            if (string.IsNullOrWhiteSpace(resourceName))
                return null;

            try
            {
                Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();

                string[] names = thisExe.GetManifestResourceNames();

                foreach (string name in names)
                {
                    if (name.EndsWith(resourceName))
                    {
                        return thisExe.GetManifestResourceStream(name);
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Arguments are compared lower-cased, and key=value arguments are split on '='. A value
        /// containing another '=' gives more than two parts, and the argument is ignored. Only
        /// licserver and installdir take their value from the original-case argument, so paths keep
        /// their case while tmpdir, proxy and autoupdates values are lower-cased. Unknown arguments
        /// are ignored.
        /// </summary>
        private static void ParseCommandLine(string[] args)
        {
            if (args == null)
                return;
            int count = args.Length;
            int i = 0;
            // Install is the default action; a later /x or /uninstall turns it off.
            cl_install = true; // default
            for (; i < count; i++)
            {
                string arg = args[i];
                string param = arg.ToLowerInvariant();

                if (param == "/x" || param == "/uninstall")
                {
                    cl_uninstall = true;
                    cl_install = false;
                    
                }
                else if (param == "/q" || param == "/qn" || param == "/qb" || param == "/quiet")
                {
                    cl_silent = true;
                    // All four forms are silent; only /qb additionally selects the progress-only
                    // MSI mode in RunSilentSetup.
                    if (param == "/qb")
                        cl_basic_ui = true;
                }
                else if (param.StartsWith("/l") && i + 1 < count)
                { // msi log file
                    if (!string.IsNullOrWhiteSpace(args[i + 1]))
                    {
                        i++;
                        logFile = args[i].Trim();
                    }
                }
                else if (param.StartsWith("remove_first"))
                {
                    // Only the exact value '1' turns the flag on; any other non-blank value, such
                    // as 'remove_first=0', turns it off.
                    string[] pair = param.Split(new char[] { '=' });

                    if (pair != null && pair.Length == 2 && pair[0].Trim() == "remove_first" && !string.IsNullOrWhiteSpace(pair[1]))
                    {
                        cl_remove_first = pair[1].Trim() == "1";
                    }
                }

                else if (param.StartsWith("licserver"))
                { // license server
                    // The value is taken from the original argument so that server names keep
                    // their case.
                    string[] pair = arg.Split(new char[] { '=' });
                    string[] pair_lower = param.Split(new char[] { '=' });

                    if (pair_lower == null || pair_lower.Length != 2 || pair_lower[0].Trim() != "licserver" || string.IsNullOrWhiteSpace(pair_lower[1]))
                        continue;

                    licenseServersString = pair[1].Trim();

                }


                else if (param == "allusers=")
                { // AllUsers
                    allUsersInstallation = false;
                }
                else if (param.StartsWith("installdir"))
                { // installdir
                    string[] pair = arg.Split(new char[] { '=' });
                    string[] pair_lower = param.Split(new char[] { '=' });

                    if (pair_lower == null || pair_lower.Length != 2 || pair_lower[0].Trim() != "installdir" || string.IsNullOrWhiteSpace(pair_lower[1]))
                        continue;

                    installdir = pair[1].Trim();
                }
                else if (param.StartsWith("language"))
                { // language
                    string[] pair = param.Split(new char[] { '=' });

                    if (pair == null || pair.Length != 2 || pair[0].Trim() != "language" || string.IsNullOrWhiteSpace(pair[1]))
                        continue;

                    // The language code is upper-cased before lookup, e.g. language=de-de becomes
                    // 'DE-DE'.
                    translationTable.SetCurrentLanguage(pair[1].Trim().ToUpperInvariant());
                }
                else if (param.StartsWith("novideos_hyd"))
                { // only activated in fluidsim installation
                    string[] pair = param.Split(new char[] { '=' });

                    if (pair == null || pair.Length != 2 || pair[0].Trim() != "novideos_hyd" || string.IsNullOrWhiteSpace(pair[1]))
                        continue;

                    // Any value other than '1' re-enables the videos, overriding what ReadSettings
                    // derived from the cab-file list.
                    installHydVideos = pair[1].Trim() != "1";
                }
                else if (param.StartsWith("novideos_pneu"))
                { // only activated in fluidsim installation
                    string[] pair = param.Split(new char[] { '=' });

                    if (pair == null || pair.Length != 2 || pair[0].Trim() != "novideos_pneu" || string.IsNullOrWhiteSpace(pair[1]))
                        continue;

                    installPneuVideos = pair[1].Trim() != "1";
                }
                else if (param.StartsWith("nopresentations"))
                { // only activated in fluidsim installation
                    string[] pair = param.Split(new char[] { '=' });

                    if (pair == null || pair.Length != 2 || pair[0].Trim() != "nopresentations" || string.IsNullOrWhiteSpace(pair[1]))
                        continue;

                    installPresentations = pair[1].Trim() != "1";
                }
                else if (param.StartsWith("nocodemeter"))
                { // for a Zallevia-Product-Family-Installation the first product install codemeter and sets the "nocodemeter"-Flag to disable further codemeter installations for the next products of the product family
                    string[] pair = param.Split(new char[] { '=' });

                    if (pair == null || pair.Length != 2 || pair[0].Trim() != "nocodemeter" || string.IsNullOrWhiteSpace(pair[1]))
                        continue;

                    cl_no_codemeter_runtime = pair[1].Trim() == "1";
                }
                else if (param.StartsWith("autoupdates"))
                { // instead of dialog page (if this is not set as command line argument)
                    string[] pair = param.Split(new char[] { '=' });

                    if (pair == null || pair.Length != 2 || pair[0].Trim() != "autoupdates" || string.IsNullOrWhiteSpace(pair[1]))
                        continue;

                    cl_auto_updates = pair[1].Trim();
                }
                else if (param.StartsWith("proxy"))
                {
                    string[] pair = param.Split(new char[] { '=' });

                    if (pair == null || pair.Length != 2 || pair[0].Trim() != "proxy" || string.IsNullOrWhiteSpace(pair[1]))
                        continue;

                    cl_proxy = pair[1].Trim();
                }
                else if (param.StartsWith("tmpdir"))
                { // tmpdir
                    string[] pair = param.Split(new char[] { '=' });

                    if (pair == null || pair.Length != 2 || pair[0].Trim() != "tmpdir" || string.IsNullOrWhiteSpace(pair[1]))
                        continue;

                    // Trailing '\' and '/' are removed so GetTempPathAS can add exactly one.
                    cl_tmp_dir = pair[1].Trim().TrimEnd(new char[] { '\\', '/' });
                }
            }
            // The default log path was built from the system temp folder before the arguments were
            // known. If /l did not replace it, it is rebuilt so that a tmpdir argument also moves
            // the log; an explicit /l path is never changed.
            if (logFile == Path.GetTempPath()+ "msi_as.log")
                logFile = GetTempPathAS() + "msi_as.log";
        }

        /// <summary>
        /// Reads the embedded settings into static fields in one pass whose sections depend on each
        /// other. A missing product, name, guid, msi, msi/output, bootstrapper, regentry-installdir
        /// or languages element returns early and leaves every later field at its default. Any XML
        /// or parsing error is swallowed, so a malformed file behaves like a partly read one. The
        /// codemeter element is read twice: first to decide cl_no_codemeter_runtime, and at the end
        /// for the minimum runtime version.
        /// </summary>
        void ReadSettings(Stream xmlStream)
        {
            if (xmlStream == null)
                return;

            System.Xml.XmlDocument xmlfile = new System.Xml.XmlDocument();

            try
            {
                // An unreadable stream is treated like a missing one.
                xmlfile.Load(xmlStream);
            }
            catch
            {
                xmlfile = null;
            }

            if (xmlfile == null)
                return;

            try
            {
                System.Xml.XmlElement rootElement = xmlfile.DocumentElement;

                // Only a root element named exactly 'installer' is accepted; anything else leaves
                // all defaults.
                if (rootElement.Name != "installer")
                    return;

                string value = rootElement.GetAttribute("version-file");
                versionFileRelPath = value;
                productProcessName = System.IO.Path.GetFileNameWithoutExtension(versionFileRelPath);

                value = rootElement.GetAttribute("check-date-files");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    value = value.Trim();

                    string[] files = value.Split(new char[] { ' ' });

                    if (files != null)
                    {
                        foreach (string file in files)
                        {
                            checkDateFiles.Add(file);
                        }
                    }
                }
                System.Xml.XmlElement productElement = (System.Xml.XmlElement)rootElement.SelectSingleNode("product"); // compares names case sensitiv
                if (productElement == null)
                    return;

                System.Xml.XmlElement nameElement = (System.Xml.XmlElement)productElement.SelectSingleNode("name");
                if (nameElement == null)
                    return;
                productName = nameElement.InnerText.Trim();
                if (productName.ToLower().Contains("fluidsim"))
                    isFluidsimInstallation = true;


                nameElement = (System.Xml.XmlElement)productElement.SelectSingleNode("mutex-guid");
                // Braces are added here, so the settings file gives the GUID without them. The
                // same holds for guid below, while uninstall-guid is kept as written.
                if (nameElement != null)
                    productMutexGuid = "{" + nameElement.InnerText.Trim() + "}";

                nameElement = (System.Xml.XmlElement)productElement.SelectSingleNode("guid");
                if (nameElement == null)
                    return;
                productGuid = "{" + nameElement.InnerText.Trim() + "}";

                nameElement = (System.Xml.XmlElement)productElement.SelectSingleNode("uninstall-guid");
                if (nameElement != null)
                    uninstallGuid = nameElement.InnerText.Trim();

                nameElement = (System.Xml.XmlElement)productElement.SelectSingleNode("delete-pre-preview-handler");
                if (nameElement != null)
                    deletePreviewHandler = nameElement.InnerText.Trim().ToLower() == "true";

                nameElement = (System.Xml.XmlElement)productElement.SelectSingleNode("uninstall-first-if-version-less-than");
                // An invalid version string throws here and ends ReadSettings through the outer
                // catch, leaving all later settings at their defaults.
                if (nameElement != null)
                    versionForRemoveFirst = new Version(nameElement.InnerText.Trim());


                System.Xml.XmlElement codemeterElement = (System.Xml.XmlElement)rootElement.SelectSingleNode("codemeter");
                if (codemeterElement == null)
                    cl_no_codemeter_runtime = true; //-->no Codemeter installation and usage

                System.Xml.XmlElement msiElement = (System.Xml.XmlElement)rootElement.SelectSingleNode("msi");
                if (msiElement == null)
                    return;

                value = msiElement.GetAttribute("num-of-logfile-lines");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    int lines = EvsaZa.Tools.String2Int(value);

                    if (lines > 0)
                        numOfMsiLogfileLines = lines;
                }

                value = msiElement.GetAttribute("dont-check-consisty");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    if (value.ToLower() == "true")
                        checkConsistency = false;
                }

                value = msiElement.GetAttribute("video-cab-files-hyd");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Each separator splits on its own, so 'a.cab, b.cab' gives 'a.cab', an empty
                    // entry and 'b.cab'.
                    videoCabFilesHyd = value.Split(new char[] { ' ', ',', ';' });
                }
                // This is evaluated after each attribute is read, so an absent attribute leaves
                // the empty default array and turns the item off.
                installHydVideos = videoCabFilesHyd.Length != 0;

                value = msiElement.GetAttribute("video-cab-files-pneu");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    videoCabFilesPneu = value.Split(new char[] { ' ', ',', ';' });
                }
                installPneuVideos = videoCabFilesPneu.Length != 0;

                value = msiElement.GetAttribute("presentation-cab-files");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    presentationCabFiles = value.Split(new char[] { ' ', ',', ';' });
                }
                installPresentations = presentationCabFiles.Length != 0;

                System.Xml.XmlNodeList childNodes = msiElement.ChildNodes;
                // Only direct children named package contribute their language attribute; other
                // nodes fail the name test.
                foreach (System.Xml.XmlNode node in childNodes)
                {
                    if (node.Name == "package")
                    {
                        System.Xml.XmlElement packageElement = (System.Xml.XmlElement)node;
                        value = packageElement.GetAttribute("language");
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            msiLanguages.Add(value);
                        }
                    }
                }

                value = msiElement.GetAttribute("install-dir");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    msiInstallDir = value;
                }

                System.Xml.XmlElement outputElement = (System.Xml.XmlElement)msiElement.SelectSingleNode("output");
                if (outputElement == null)
                    return;

                value = outputElement.GetAttribute("file");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    msiFile = value;
                }

                System.Xml.XmlElement bootstrapperElement = (System.Xml.XmlElement)rootElement.SelectSingleNode("bootstrapper");
                if (bootstrapperElement == null)
                    return;

                value = bootstrapperElement.GetAttribute("hardware-fingerprint-version");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    int fingerprintVersion = EvsaZa.Tools.String2Int(value);
                    if (fingerprintVersion > 0)
                    {
                        hardwareFingerprintVersion = fingerprintVersion;
                    }
                }

                value = bootstrapperElement.GetAttribute("use-activation-wizard");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    if (value.ToLower() == "true")
                        useActivationWizard = true;
                }
               


                System.Xml.XmlElement registryInstalldirElement = (System.Xml.XmlElement)bootstrapperElement.SelectSingleNode("regentry-installdir");
                if (registryInstalldirElement == null)
                    return;

                value = registryInstalldirElement.GetAttribute("key");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    regentryInstalldirKey = value;
                }

                value = registryInstalldirElement.GetAttribute("value-name");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    regentryInstalldirValueName = value;
                }

                System.Xml.XmlElement pagesElement = (System.Xml.XmlElement)bootstrapperElement.SelectSingleNode("pages");
                if (pagesElement != null)
                {
                    // Kept as a node list. WizardFrame_Load builds the page chain from it, and
                    // falls back to the built-in sequence when it stays null.
                    pageNodes = pagesElement.ChildNodes;
                }

                System.Xml.XmlElement languagesElement = (System.Xml.XmlElement)bootstrapperElement.SelectSingleNode("languages");
                if (languagesElement == null)
                    return;
                dialogLanguageNodes = languagesElement.ChildNodes;

                // Reached only when every required element above exists. A missing codemeter
                // element here also turns off the license-server install task.
                codemeterElement = (System.Xml.XmlElement)rootElement.SelectSingleNode("codemeter");
                if (codemeterElement == null)
                {
                    installLicenseServerTaskAvailable = false;
                    return;
                }
                value = codemeterElement.GetAttribute("version-min");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Needs at least major.minor; each further level is applied only if all
                    // earlier levels were positive.
                    string[] levels = value.Split(new char[] { '.' });
                    if (levels != null && levels.Length >= 2)
                    {
                        int number = EvsaZa.Tools.String2Int(levels[0]);

                        if (number > 0)
                        {
                            codemeterRuntime_major_min = number;

                            number = EvsaZa.Tools.String2Int(levels[1]);

                            if (number > 0)
                            {
                                codemeterRuntime_minor_min = number;

                                number = levels.Length >= 3 ? EvsaZa.Tools.String2Int(levels[2]) : -1;

                                if (number > 0)
                                {
                                    codemeterRuntime_build_min = number;

                                    number = levels.Length >= 4 ? EvsaZa.Tools.String2Int(levels[3]) : -1;

                                    if (number > 0)
                                    {
                                        codemeterRuntime_revision_min = number;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }



        /// <summary>
        /// The caller passes a lower-case culture code such as 'de-de', and each element's trimmed
        /// text is lower-cased before comparing, so 'DE-de' in the settings also matches. Without a
        /// languages section no language is supported.
        /// </summary>
        bool DoesDialogSupportLanguage(string language)
        {
            if (dialogLanguageNodes == null)
                return false;

            foreach (System.Xml.XmlElement languageElement in dialogLanguageNodes)
            {
                string innerText = languageElement.InnerText.Trim();

                if (innerText.ToLower() == language)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For an empty installdir, the registry value for each mode is preferred over the computed
        /// default. For example, with installdir empty, an HKLM entry 'D:\Tools\App' and
        /// allUsersInstallation true, installdir becomes 'D:\Tools\App'. A given installdir is used
        /// for both modes. This must run after DetermineDefaultInstallDirectories and after
        /// allUsersInstallation is final.
        /// </summary>
        public static void InitInstallDirs()
        {
            lastInstalldirAlluser = lastInstalldirPerUser = installdir;

            if (string.IsNullOrWhiteSpace(installdir)) // set only here if installdir is empty because of command line or ini-file and if it was no last installdir
            {
                lastInstalldirAlluser = string.IsNullOrWhiteSpace(defaultInstalldirRegLocalMachine) ? defaultInstallDirAlluser : defaultInstalldirRegLocalMachine;
                lastInstalldirPerUser = string.IsNullOrWhiteSpace(defaultInstalldirRegCurrentUser) ? defaultInstallDirPerUser : defaultInstalldirRegCurrentUser;

                if (allUsersInstallation)
                    installdir = lastInstalldirAlluser;
                else
                    installdir = lastInstalldirPerUser;
            }
        }


        /// <summary>
        /// Looks up a fixed per-machine MSI product entry and counts a ProductName longer than five
        /// characters as installed; a missing key or value gives null and clears the flag.
        /// </summary>
        public static void CheckOpcDiscoveryServerInstallation()
        {
            string productName = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes\\Installer\\Products\\1041107ABE9FED84595B1427C03E03ED",
                       "ProductName",
                       null);
            opcDiscoveryServerInstalled = !string.IsNullOrWhiteSpace(productName) && productName.Length > 5;
        }

        /// <summary>
        /// Order matters. Settings come first (languages, product guid, registry key names), then
        /// the translation table, then the command line, which needs the table. The MSI and
        /// registry probes follow; they read the guid and key names and may override
        /// allUsersInstallation. Only then does InitInstallDirs run. In silent mode the whole
        /// install runs inside the constructor and InitializeComponent is never called, so none of
        /// the form's event handlers are attached.
        /// </summary>
        public WizardFrame( string[] args)
        {
            // locate the settings.xml file: an embedded resource
            using (Stream strm = GetEmbeddedFileStream("settings.xml"))
            {
                // A missing settings.xml gives a null stream, which ReadSettings ignores, leaving
                // all defaults.
                ReadSettings(strm);
            }

            try
            {
                // The USB driver counts as installed when its uninstall entry has an
                // UninstallString longer than five characters; registry errors leave the flag
                // unset.
                string productName = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Zallevia USB Driver 2.12",
                           "UninstallString",
                           null);
                if (!string.IsNullOrWhiteSpace(productName) && productName.Length > 5)
                {
                    easyPortDriverInstalled = true;
                }
            }
            catch
            {
            }

            System.Version windowsVersion = Environment.OSVersion.Version;

            windows7detected = true;

            // Version 6.2 and later, or any major version above 7, counts as newer than Windows 7.
            if (windowsVersion.Major > 7 || (windowsVersion.Major >= 6 && windowsVersion.Minor >= 2))
            {
                windows7detected = false;
            }


            List<Language> availableLanguages = new List<Language>();

            // Only languages listed in the settings' languages section are offered, and they are
            // added in this fixed order.
            if (DoesDialogSupportLanguage("de-de"))
                availableLanguages.Add(new Language("Deutsch", "German", "de", "de-de", "DE"));
            if (DoesDialogSupportLanguage("en-us"))
                availableLanguages.Add(new Language("English", "English", "en", "en-us", "ENUS"));
            if (DoesDialogSupportLanguage("es-es"))
                availableLanguages.Add(new Language("Español", "Spanish", "es", "es-es", "ES"));
            if (DoesDialogSupportLanguage("fr-fr"))
                availableLanguages.Add(new Language("Français", "French", "fr", "fr-fr", "FR"));
            if (DoesDialogSupportLanguage("it-it"))
                availableLanguages.Add(new Language("Italiano", "Italian", "it", "it-it", "IT"));
            if (DoesDialogSupportLanguage("cs-cz"))
                availableLanguages.Add(new Language("česky", "Czech", "cs", "cs-cz", "CS"));
            if (DoesDialogSupportLanguage("pl-pl"))
                availableLanguages.Add(new Language("Polski", "Polish", "pl", "pl-pl", "PL"));
            if (DoesDialogSupportLanguage("zh-cn"))
                availableLanguages.Add(new Language("中文 (GB)", "Chinese (GB)", "zh", "zh-cn", "ZHCN"));

            translationTable = new TranslationTable(availableLanguages.ToArray());

            using (Stream strm = GetEmbeddedFileStream("stripped_lang.xml"))
            {
                translationTable.InitTranslations(strm);
            }

            // init allUsersInstallation, installdir
            ParseCommandLine(args);

               productInstalled = MSI.IsProductAlreadyInstalled(productGuid);

            DetermineDefaultInstallDirectories();

            // For an installed product, the MSI assignment type and the installed version decide
            // allUsersInstallation, dirOfInstalledProduct and whether an older version must be
            // removed first. Without an installed product there is nothing to uninstall, so /x is
            // dropped.
            if (productInstalled)
            {
                DetermineInstallationTypeOfInstalledProduct();
                if (installedProductVersion != null && installedProductVersion < versionForRemoveFirst)
                    cl_remove_first = true;
            }
            else
                cl_uninstall = false;

            InitInstallDirs();

            try
            {
                // All four parts of the product version are kept, but GetTitleText displays at
                // most three.
                FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                productVersion = new Version(fileInfo.ProductMajorPart, fileInfo.ProductMinorPart, fileInfo.ProductBuildPart, fileInfo.ProductPrivatePart);

            }
            catch
            {
                productVersion = null;
            }

            // Set before RunSilentSetup, whose message boxes read frame.Text.
            frame = this;

            if (cl_silent)
            {
                RunSilentSetup();
            }
            else
            {
                InitializeComponent();
            }
        }

        #endregion

        #region private methods (Hilfsfunktionen)

        string GetTitleText()
        {
            string translatedProdName = GetTranslation(productName);

            if (productVersion == null)
                return translatedProdName + " Setup";
            else
            {
                string version = productVersion.Major.ToString() + "." + productVersion.Minor.ToString() ;
                if (productVersion.Build > 0)
                    version += "." + productVersion.Build.ToString();

                return translatedProdName + " Setup (V " + version + ")";
            }
        }

        /// <summary>
        /// TopLevel must be false first, because Windows Forms refuses to add a top-level form to
        /// another control's Controls. Both links are overwritten, so calling this twice for one
        /// page keeps only the last call's links.
        /// </summary>
        void AddPage(WizardPage page, WizardPage previousPage, WizardPage nextPage)
        {
            page.TopLevel = false;
            this.Controls.Add(page);
            page.previousPage = previousPage;
            page.nextPage = nextPage;
        }

        /// <summary>
        /// Names are matched exactly and case-sensitively against those used in settings.xml. Any
        /// other name throws, which aborts WizardFrame_Load.
        /// </summary>
        WizardPage StringToPage(string pageName)
        {
            if (pageName == "welcomePage")
                return welcomePage;
            else if (pageName == "licenseAgreementPage")
                return licenseAgreementPage;
            else if (pageName == "codeMeterInstallationPage")
                return codeMeterInstallationPage;
            else if (pageName == "codeMeterAsServerInstallationPage")
                return codeMeterAsServerInstallationPage;
            else if (pageName == "codeMeterForActivationInstallationPage")
                return codeMeterForActivationInstallationPage;
            else if (pageName == "fullInstallOrLinkPage")
                return fullInstallOrLinkPage;
            else if (pageName == "specifyLicenseServerPage")
                return specifyLicenseServerPage;
            else if (pageName == "selectUserGroupPage")
                return selectUserGroupPage;
            else if (pageName == "selectDestinationFolderPage")
                return selectDestinationFolderPage;
            else if (pageName == "installPage")
                return installPage;
            else if (pageName == "installLicenseServerPage")
                return installLicenseServerPage;
            else if (pageName == "selectInstalledProductFolderPage")
                return selectInstalledProductFolderPage;
            else if (pageName == "installEasyPortDriverPage")
                return installEasyPortDriverPage;
            else if (pageName == "installOpcDiscoveryServerPage")
                return installOpcDiscoveryServerPage;
            else if (pageName == "selectLicenseTypePage")
                return selectLicenseTypePage;
            else if (pageName == "installVideos_HP_Page")
                return installVideos_HP_Page;
            else if (pageName == "installPresentationsPage")
                return installPresentationsPage;
            else if (pageName == "downloadFilesPage")
                return downloadFilesPage;
            else if (pageName == "openCodemeterActivationWizardPage")
                return openCodemeterActivationWizardPage;
            else if (pageName == "codemeterActivationWizardDialog")
                return codemeterActivationWizardDialog;
            else
                throw new Exception("Unknown page '" + pageName + "'");
        }

        // Held as long as the wizard runs, so that a second setup finds it taken.
        static Mutex mutex;

        // sender can be null
        private void WizardFrame_Load(object sender, EventArgs e)
        {
            // wizard should only be run one time
            // this is controlled by a named mutex
            bool createdNew;

            // The mutex is owned from creation under a fixed name that does not depend on
            // productGuid, so any second copy of this setup gets createdNew false while the first
            // one runs.
            mutex = new Mutex(true, "{E3580F1A-642A-4477-ACA2-8C8E5F62DEAA}", out createdNew);


            // The second copy closes without the cancel question, because showCancelDialog=false
            // makes FormClosing skip it.
            if (!createdNew)
            {
                MessageBox.Show(GetTranslation("~MessageSetupCannotRunMoreThanOnce"),
                    GetTranslation(productName) + " Setup",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);

                showCancelDialog = false;
                frame.Close();
                return;
            }


            // now create the wizard page flow

            // first check if the help pdf is embedded 
            // if not then we don't show the help button and don't assign a helpDelegate to the help button of this form
            using (Stream embeddedStream = GetEmbeddedFileStream("setup_help_de.pdf"))
            {
                // The German file alone decides whether help is offered; HelpCallbackFn falls back
                // to the English file for languages without their own PDF.
                isHelpPdfEmbedded = embeddedStream != null && embeddedStream.Length > 100;

                if (isHelpPdfEmbedded) // if there is a help file in the embedded ressources, we activate the HelpButton
                {
                    this.HelpButton = true;
                    helpDelegate = new HelpDelegateType(HelpCallbackFn);
                }
            }

            // create all available pages
            // most of the page are ever needed (Welcome, LicenseAgreement, ...)
            welcomePage = new WelcomePage();
            // Every page is created even when the chosen sequence does not use it, because
            // StringToPage returns these static fields for any known name.
            licenseAgreementPage = new LicenseAgreementPage();
            codeMeterInstallationPage = new CodeMeterInstallationPage();
            codeMeterAsServerInstallationPage = new CodeMeterAsServerInstallationPage();
            codeMeterForActivationInstallationPage = new CodeMeterForActivationInstallationPage();
            fullInstallOrLinkPage = new FullInstallOrLinkPage();
            specifyLicenseServerPage = new SpecifyLicenseServerPage();
            selectUserGroupPage = new SelectUserGroupPage();
            selectDestinationFolderPage = new SelectDestinationFolderPage();
            installPage = new InstallPage();
            installLicenseServerPage = new InstallLicenseServerPage();
            selectInstalledProductFolderPage = new SelectInstalledProductFolderPage();
            installEasyPortDriverPage = new InstallEasyPortDriverPage();
            installOpcDiscoveryServerPage = new InstallOpcDiscoveryServerPage();
            selectLicenseTypePage = new SelectLicenseTypePage();
            installVideos_HP_Page = new InstallVideos_HP_Page();
            installPresentationsPage = new InstallPresentationsPage();
            downloadFilesPage = new DownloadFilesPage();
            openCodemeterActivationWizardPage = new OpenCodemeterActivationWizardPage();
            codemeterActivationWizardDialog = new CodemeterActivationWizardDialog();


            // if the setting.xml file does not contain the pages tag
            // then we take the sequence of pages like it was with the first versions of the tool
            if (pageNodes == null)
            {
                // use the default behaviour
                codeMeterNeeded = true;
                // The built-in chain runs welcome, license, CodeMeter, full install or link,
                // license server, user group, destination and install. The install page is its own
                // next page, as is the license-server install page. The license-server and
                // activation chains name the welcome page as their previous page, and the
                // activation dialog leads back to it.
                AddPage(welcomePage, null, licenseAgreementPage);                               // 1
                AddPage(licenseAgreementPage, welcomePage, codeMeterInstallationPage);          // 2
                AddPage(codeMeterInstallationPage, licenseAgreementPage, fullInstallOrLinkPage);
                // if codemeter - full version is selected, then normal ticket installation
                AddPage(fullInstallOrLinkPage, codeMeterInstallationPage, specifyLicenseServerPage);
                AddPage(specifyLicenseServerPage, fullInstallOrLinkPage, selectUserGroupPage);
                AddPage(selectUserGroupPage, specifyLicenseServerPage, selectDestinationFolderPage);
                AddPage(selectDestinationFolderPage, selectUserGroupPage, installPage);
                AddPage(installPage, selectDestinationFolderPage, installPage);
                AddPage(codeMeterAsServerInstallationPage, welcomePage, installLicenseServerPage);
                AddPage(installLicenseServerPage, codeMeterAsServerInstallationPage, installLicenseServerPage);
                AddPage(selectInstalledProductFolderPage, fullInstallOrLinkPage, specifyLicenseServerPage);
                AddPage(codeMeterForActivationInstallationPage, welcomePage, codemeterActivationWizardDialog);
                AddPage(codemeterActivationWizardDialog, codeMeterForActivationInstallationPage, welcomePage);
            }
            else
            { // sequence of pages is defined in the setting.xml file
                // Each page element names a page in its text, with optional pre and next
                // attributes. Without pre, the previous element's page becomes the previous page,
                // and a page without next is given the following element's page as its next.
                // Example: <page>welcomePage</page><page
                // next="installPage">licenseAgreementPage</page> links welcome to license, license
                // back to welcome and license to install.
                WizardPage previousPage = null;
                WizardPage nextPage = null;
                WizardPage page = null;

                foreach (System.Xml.XmlNode node in pageNodes)
                {
                    // Comment nodes are skipped, and elements with any name other than page are
                    // ignored below.
                    if (node.NodeType == XmlNodeType.Comment)
                        continue;

                    XmlElement pageElement = (System.Xml.XmlElement)node;
                    if (pageElement.Name != "page")
                        continue;

                    string currentPageName = pageElement.InnerText.Trim(); // gets the "harddriveActivationPage" in the following example (<page pre="welcomePage" next="selectLicenseTypePage">harddriveActivationPage</page>)
                    // gets wizardPage of the pageName defined by string
                    page = StringToPage(currentPageName);

                    // Fills in a forward link the previous element left open; a page with its own
                    // next attribute keeps it.
                    if (previousPage != null && previousPage.nextPage == null)
                    { // the next page for the previous page is now declared
                        previousPage.nextPage = page;
                    }

                    string attributePageName = pageElement.GetAttribute("pre");
                    if (!string.IsNullOrWhiteSpace(attributePageName))
                    { // gets the pageName in attribute "pre" from example above "welcomePage"
                        previousPage = StringToPage(attributePageName);
                    }

                    attributePageName = pageElement.GetAttribute("next");
                    if (!string.IsNullOrWhiteSpace(attributePageName))
                    { // gets the pageName in attribute "next" from example above "selectLicenseTypePage"
                        nextPage = StringToPage(attributePageName);
                    }
                    else
                        nextPage = null;
                      
                    AddPage(page, previousPage, nextPage);
                    // The page just added becomes the default previous page for the next element.
                    previousPage = page;
                    page = null;
                }
            }

            // Walks the whole control tree after all pages were added, so their '~' texts are
            // captured too.
            FillControlToTildetextHT(this);

            // now show the first page
            welcomePage.Show();
        }

        /// <summary>
        /// Uses the stored '~' keys rather than the current Text, because the first translation
        /// overwrites Text; this lets the language be switched any number of times.
        /// </summary>
        public void ChangeLanguage()
        {

            this.Text = GetTitleText();
            foreach (KeyValuePair<Control, string> pair in controlToTildetextHT)
            {
                pair.Key.Text = WizardFrame.GetTranslation(pair.Value);
            }
        }

        /// <summary>
        /// Retranslates every time the form becomes visible.
        /// </summary>
        private void WizardFrame_VisibleChanged(object sender, EventArgs e)
        {
            Form form = sender as Form;

            if (form != null && form.Visible)
                ChangeLanguage();
        }
        // sender can be null
        private void WizardFrame_FormClosing(object sender, FormClosingEventArgs e)
        {
            // cancel when quit Button is disabled
            if (!isQuitButtonEnabled)
            {
                // Closing is refused without asking while the quit button is disabled, for example
                // during installation.
                e.Cancel = true;
                return;
            }

            // The question is asked once per close attempt: Yes closes with DialogResult.OK, and
            // No cancels the close.
            if (showCancelDialog)
            {
                string translatedProdName = GetTranslation(productName);
                string captionText = translatedProdName + " Setup";

                // The translated question contains the placeholder ProductX, which is replaced
                // with the translated product name; No is the default button, so pressing Enter
                // keeps the setup running.
                if (MessageBox.Show(GetTranslation("~QuestionCancelSetup").Replace("ProductX", translatedProdName), captionText, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    try // prevent crash if called recursively
                    {
                        frame.DialogResult = DialogResult.OK; // cannot show retryMessage in MessageBox because there was an crash because of W7 and this Message for each dialog page after the error message.
                    }
                    catch
                    {
                    }
                }
                else // we don't want to cancel the setup
                {
                    e.Cancel = true;
                    return;
                }
            }
            else // cancel dialog is not shown
            {
                // The suppression lasts for one close only; setting the flag back makes the next
                // close ask again.
                showCancelDialog = true;
                frame.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Routes the title-bar help button to the help of the first visible WizardPage among the
        /// form's direct controls. Setting e.Cancel stops Windows Forms from entering its
        /// context-help cursor mode, and errors are swallowed.
        /// </summary>
        private void WizardFrame_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // use the previously assigned helpDelegate
            try
            {
                e.Cancel = true;

                WizardPage page = null;
                foreach (object c in this.Controls)
                {
                    page = c as WizardPage;

                    if (page != null && page.Visible)
                    {
                        page.ButtonHelp_Click(sender, null);
                        return;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recursively records every control whose Text starts with '~', keyed by the control. It
        /// must run before the first ChangeLanguage replaces those texts with translations.
        /// </summary>
        private void FillControlToTildetextHT(Control c)
        {
            if (c.Text.StartsWith("~"))
            {
                controlToTildetextHT[c] = c.Text;
            }

            foreach (Control ctrl in c.Controls)
            {
                FillControlToTildetextHT(ctrl);
            }
        }



        /// <summary>
        /// Shows and returns a translated message only for negative codes from
        /// InstallCodemeterRuntime. -2 gets the disk-space text with CodeMeter.exe as the file; any
        /// other negative code gets the generic text with #ErrorCode# replaced, e.g. by '-4'. Zero
        /// or positive codes return an empty string and show nothing, and frame must be set for the
        /// caption.
        /// </summary>
        public string ShowCodemeterRuntimeInstallationErrorMessage(int errorCode)
        {
            string errorMessage = "";

            if (errorCode < 0)
            {
                errorMessage = GetTranslation("~CodeMeterInstallationFailed").Replace("#ErrorCode#", errorCode.ToString());

                if (errorCode == -2)
                    errorMessage = GetTranslation("~MessageNotEnoughDiskSpace").Replace("FileX", "CodeMeter.exe");

                MessageBox.Show(errorMessage, frame.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return errorMessage;
        }

        /// <returns>
        /// zero or positive number: Success
        /// -1: Exception was thrown: CmRuntime not existing. Restart need.
        /// -2: Setup cannot be written on disk. Maybe full
        /// -3: Wrong setup size
        /// -4: wrong Codemeter version after the codemeter installation
        /// -5: the elevation prompt was cancelled by the user
        /// </returns>
        public static int InstallCodemeterRuntime(bool enableNetworkServer, bool remoteWebadmin)
        {
            // Keeps an existing network-server setting across a reinstall by reading it from the
            // registry when the caller did not request it.
            if (!enableNetworkServer)
                enableNetworkServer = IsCodemeterRunAsServerSet();

            try
            {
                string fileName = Path.GetFullPath(WizardFrame.GetTempPathAS() + "CodeMeterRuntime.exe");

                // Removes a leftover file, clearing its attributes first, so File.Create starts
                // fresh.
                WizardFrame.DeleteFile(fileName); // delete an existing file from an earlier unsuccessful run


                // if the HD has not enough disk space                
                long neededDiskSpace = 10000000; // we need approximately 2x of the filesize
                // Free space is read for the drive letter at the start of the full target path.
                long localDriveTotalFreeSpace = EvsaZa.Tools.GetLocalDriveTotalFreeSpace(fileName.Substring(0, 1));


                long embeddedFileLength = -1;
                using (Stream embeddedStream = WizardFrame.GetEmbeddedFileStream("CodeMeterRuntime.exe"))
                {
                    // A missing embedded installer gives a null stream; the Length access then
                    // throws and the method returns -1.
                    embeddedFileLength = embeddedStream.Length;

                    // Requires twice the installer size plus 10,000,000 bytes; for example, a
                    // 40,000,000-byte installer needs 90,000,000 bytes free.
                    if (2 * embeddedFileLength + neededDiskSpace > localDriveTotalFreeSpace)
                    {
                        return -2;
                    }

                    using (FileStream fileStm = System.IO.File.Create(fileName, (int)embeddedFileLength))
                    {
                        embeddedStream.Seek(0, SeekOrigin.Begin);
                        embeddedStream.CopyTo(fileStm);
                    }
                }

                // A short write leaves a file of a different size and returns -3 before anything
                // is run.
                if (new FileInfo(fileName).Length != embeddedFileLength) // wrong filesize
                {
                    return -3;
                }

                ProcessStartInfo pInfo = new ProcessStartInfo();

                pInfo.CreateNoWindow = true;
                // ShellExecute lets Windows show the elevation prompt; declining it throws a
                // Win32Exception, which the catch below maps to -5.
                pInfo.UseShellExecute = true;
                pInfo.FileName = fileName;
                // The feature list is passed on as ADDLOCAL inside one quoted value. The two
                // optional features are appended inside it, and the closing quote is added last.
                pInfo.Arguments = "/q /ComponentArgs \"*\":\"/qn ADDLOCAL=Complete,DotNET_Modules,AutomaticServerSearch,WibuShellExtension,User_Help";
                if (enableNetworkServer) 
                    pInfo.Arguments += ",EnableNetworkServer";
                if (remoteWebadmin)
                    pInfo.Arguments += ",AccessToWebAdmin";

                pInfo.Arguments += "\"";

                using (Process proc = System.Diagnostics.Process.Start(pInfo))
                {
                    // Blocks the calling thread until the installer exits. Its exit code is not
                    // read; success is judged by the version check below.
                    proc.WaitForExit();
                }

                try
                {
                    WizardFrame.DeleteFile(fileName);
                }
                catch { }

                int major, minor, build, subBuild;
                bool versionChecked;
                // Success requires that a running runtime was found, that its version was read and
                // that it meets the configured minimum; otherwise the result is -4 even though the
                // installer ran.
                if (CmApi.CodeMeterWrapper.GetRunningCodemeterVersion(null, out major, out minor, out build, out subBuild, out versionChecked) && versionChecked && CmApi.CodeMeterWrapper.IsVersion1GreaterOrEqualVersion2(major, minor, build, subBuild, codemeterRuntime_major_min, codemeterRuntime_minor_min, codemeterRuntime_build_min, codemeterRuntime_revision_min))
                    codemeterInstallationState = CodeMeterInstallationState.UpToDate;
                else
                    return -4;
            }
            catch (System.Exception ex)
            {
                System.ComponentModel.Win32Exception realException = ex as System.ComponentModel.Win32Exception;
                if (realException != null)
                {
                    if (realException.NativeErrorCode == 1223)
                        return -5;
                    return -1;
                }
                else
                 return -1;
            }
           
            return 0;
        }

        /// <summary>
        /// Follows the same extract, check and run steps as InstallCodemeterRuntime, with the same
        /// -1, -2 and -3 codes, for setup_usb.exe. easyPortDriverInstalled is set once the
        /// installer process exits.
        /// </summary>
        public static int InstallEasyPortDriver()
        {
            try
            {
                string fileName = Path.GetFullPath(WizardFrame.GetTempPathAS() + "setup_usb.exe");

                // if the HD has not enough disk space                
                long neededDiskSpace = 10000000; // we need approximately 2x of the filesize
                long localDriveTotalFreeSpace = EvsaZa.Tools.GetLocalDriveTotalFreeSpace(fileName.Substring(0, 1));

                long embeddedFileLength = -1;
                using (Stream embeddedStream = WizardFrame.GetEmbeddedFileStream("setup_usb.exe"))
                {
                    embeddedFileLength = embeddedStream.Length;

                    // Same disk rule as for the runtime: twice the file size plus 10,000,000
                    // bytes.
                    if (2 * embeddedFileLength + neededDiskSpace > localDriveTotalFreeSpace)
                    {
                        return -2;
                    }

                    using (FileStream fileStm = System.IO.File.Create(fileName, (int)embeddedFileLength))
                    {
                        embeddedStream.Seek(0, SeekOrigin.Begin);
                        embeddedStream.CopyTo(fileStm);
                    }
                }

                if (new FileInfo(fileName).Length != embeddedFileLength) // wrong filesize
                {
                    return -3;
                }

                // start driver installation
                ProcessStartInfo pInfo = new ProcessStartInfo();

                pInfo.CreateNoWindow = true;
                pInfo.UseShellExecute = true;
                pInfo.FileName = fileName;
                pInfo.Arguments = "";
                using (Process proc = System.Diagnostics.Process.Start(pInfo))
                {
                    proc.WaitForExit();
                }

                try
                {
                    System.IO.File.Delete(fileName);
                }
                catch { }
                easyPortDriverInstalled = true;
            }
            catch
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Follows the same steps for the OPC discovery server installer; afterwards the flag is
        /// re-read from the registry instead of being set directly.
        /// </summary>
        public static int InstallOpcDiscoveryServer()
        {
            try
            {
                string fileName = Path.GetFullPath(WizardFrame.GetTempPathAS() + "OPC UA Local Discovery Server.exe");

                // if the HD has not enough disk space                
                long neededDiskSpace = 10000000; // we need approximately 2x of the filesize
                long localDriveTotalFreeSpace = EvsaZa.Tools.GetLocalDriveTotalFreeSpace(fileName.Substring(0, 1));

                long embeddedFileLength = -1;
                using (Stream embeddedStream = WizardFrame.GetEmbeddedFileStream("OPC UA Local Discovery Server.exe"))
                {
                    embeddedFileLength = embeddedStream.Length;

                    if (2 * embeddedFileLength + neededDiskSpace > localDriveTotalFreeSpace)
                    {
                        return -2;
                    }

                    using (FileStream fileStm = System.IO.File.Create(fileName, (int)embeddedFileLength))
                    {
                        embeddedStream.Seek(0, SeekOrigin.Begin);
                        embeddedStream.CopyTo(fileStm);
                    }
                }

                if (new FileInfo(fileName).Length != embeddedFileLength) // wrong filesize
                {
                    return -3;
                }

                // start server installation
                ProcessStartInfo pInfo = new ProcessStartInfo();

                pInfo.CreateNoWindow = true;
                pInfo.UseShellExecute = true;
                pInfo.FileName = fileName;
                pInfo.Arguments = "";
                
                using (Process proc = System.Diagnostics.Process.Start(pInfo))
                {
                    proc.WaitForExit();
                }

                try
                {
                    System.IO.File.Delete(fileName);
                }
                catch { }
                
                CheckOpcDiscoveryServerInstallation();
            }
            catch
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Splits on space, semicolon, comma, pipe and tab, and appends names not already present.
        /// For example, 'srvA; srvB,srvA' adds srvA and srvB once each; the comparison is
        /// case-sensitive, so 'SrvA' would be added separately.
        /// </summary>
        public static void AddCodemeterServers(string servers)
        {
            if (string.IsNullOrWhiteSpace(servers))
                return;

            string[] delimeters = new string[] { " ", ";", ",", "|", "\t" };

            string[] newCodemeterServers = servers.Split(delimeters, StringSplitOptions.RemoveEmptyEntries);

            if (servers != null)
            {
                foreach (string server in newCodemeterServers)
                {
                    string srv = server.Trim();
                    if (!string.IsNullOrWhiteSpace(srv) && !codemeterServers.Contains(srv))
                        codemeterServers.Add(srv);
                }
            }
        }

        static void DetermineDefaultInstallDirectories()
        {
            string dir = "";
            // regentryInstalldirKey has no hive in settings.xml, so the same key is tried under
            // the current user and under the local machine.
            string regentryInstalldirPath = @"HKEY_CURRENT_USER\" + regentryInstalldirKey;
            try
            {
                // A missing key gives null, and a missing value gives the default ''; both leave
                // the field unchanged, and registry exceptions are swallowed.
                dir = (string)Registry.GetValue(regentryInstalldirPath, regentryInstalldirValueName, "");
            }
            catch
            {
            }
            if (!string.IsNullOrWhiteSpace(dir))
                defaultInstalldirRegCurrentUser = dir.TrimEnd(new char[] { '\\', '/' });

            dir = "";
            regentryInstalldirPath = @"HKEY_LOCAL_MACHINE\" + regentryInstalldirKey;
            try
            {
                dir = (string)Registry.GetValue(regentryInstalldirPath, regentryInstalldirValueName, "");
            }
            catch
            {
            }
            if (!string.IsNullOrWhiteSpace(dir))
                defaultInstalldirRegLocalMachine = dir.TrimEnd(new char[] { '\\', '/' });

            // default with msiInstallDir
            // remark: msiInstallDir came also from setting.xml

            string translatedProdName = GetTranslation(productName);

            dir = "";
            try
            {
                // ProgramFiles resolves according to the process bitness, so a 32-bit bootstrapper
                // on 64-bit Windows gets the x86 folder.
                dir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\" + msiInstallDir;
            }
            catch
            {
            }

            // The fallback of 'c:\' plus the product name applies only when building the path
            // threw, since the concatenation is otherwise never blank.
            defaultInstallDirAlluser = string.IsNullOrWhiteSpace(dir) ? "c:\\" + translatedProdName : dir;

            dir = "";
            try
            {
                dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + msiInstallDir;
            }
            catch
            {
            }

            defaultInstallDirPerUser = string.IsNullOrWhiteSpace(dir) ? "c:\\" + translatedProdName : dir;
        }

        static void DetermineInstallationTypeOfInstalledProduct()
        {
            bool assignmentTypeRead = false;
            string assignmentType;
            if (MSI.MsiGetProductInfo(productGuid, MSI.INSTALLPROPERTY_ASSIGNMENTTYPE, out assignmentType) == MSI.ERROR_CODE.ERROR_SUCCESS)
            {
                assignmentTypeRead = true;
                allUsersInstallation = assignmentType != "0";
            }

            string version;
            if (MSI.MsiGetProductInfo(productGuid, MSI.INSTALLPROPERTY_VERSIONSTRING, out version) != MSI.ERROR_CODE.ERROR_SUCCESS)
                return;

            try
            {
                installedProductVersion = Version.Parse(version);
            }
            catch
            {
                installedProductVersion = null;
            }

            if (!string.IsNullOrWhiteSpace(defaultInstalldirRegCurrentUser))
            {
                string exePath = defaultInstalldirRegCurrentUser + "\\" + versionFileRelPath;
                if (File.Exists(exePath))
                {
                    try
                    {
                        FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(exePath);

                        if (fileInfo != null && version == fileInfo.ProductVersion)
                        {
                            // Finding the product in the per-user dir decides per-user only if MSI
                            // did not report the assignment type.
                            if (!assignmentTypeRead)
                                allUsersInstallation = false;
                            dirOfInstalledProduct = defaultInstalldirRegCurrentUser;
                            return;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Reached only when the per-user dir did not match.
            if (!string.IsNullOrWhiteSpace(defaultInstalldirRegLocalMachine))
            {
                string exePath = defaultInstalldirRegLocalMachine + "\\" + versionFileRelPath;
                if (File.Exists(exePath))
                {
                    try
                    {
                        FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(exePath);

                        if (fileInfo != null && version == fileInfo.ProductVersion)
                        {
                            dirOfInstalledProduct = defaultInstalldirRegLocalMachine;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        public static void CheckCodemeterInstallation()
        {          
            int embeddedMajor, embeddedMinor, embeddedbuild, embeddedSubbuild;
            GetEmbeddedCodemeterVersion(out embeddedMajor, out embeddedMinor, out embeddedbuild, out embeddedSubbuild);
            embeddedMajor = Math.Max(0, embeddedMajor);
            embeddedMinor = Math.Max(0, embeddedMinor);
            embeddedbuild = Math.Max(0, embeddedbuild);
            embeddedSubbuild = Math.Max(0, embeddedSubbuild);

            int installedMajor, installedMinor, installedbuild, installedSubbuild;
            bool versionChecked;
            CmApi.CodeMeterWrapper.GetRunningCodemeterVersion(null, out installedMajor, out installedMinor, out installedbuild, out installedSubbuild, out versionChecked);

            // This Windows 7 shortcut ignores the configured minimum.
            if (versionChecked && windows7detected && installedMajor >= 7)
            {
                codemeterInstallationState = CodeMeterInstallationState.UpToDate;
            }
            else if (!versionChecked || !CmApi.CodeMeterWrapper.IsVersion1GreaterOrEqualVersion2(installedMajor, installedMinor, installedbuild, installedSubbuild, codemeterRuntime_major_min, codemeterRuntime_minor_min, codemeterRuntime_build_min, codemeterRuntime_revision_min))
            {
                codemeterInstallationState = CodeMeterInstallationState.MinimumVersionNotInstalled;
            }
            else if (CmApi.CodeMeterWrapper.IsVersion1GreaterOrEqualVersion2(installedMajor, installedMinor, installedbuild, installedSubbuild, embeddedMajor, embeddedMinor, embeddedbuild, embeddedSubbuild))
            {
                // Being both greater-or-equal and less-or-equal means the two versions are equal.
                if (CmApi.CodeMeterWrapper.IsVersion1GreaterOrEqualVersion2(embeddedMajor, embeddedMinor, embeddedbuild, embeddedSubbuild, installedMajor, installedMinor, installedbuild, installedSubbuild))
                {
                    codemeterInstallationState = CodeMeterInstallationState.UpToDate;
                }
                else
                {
                    codemeterInstallationState = CodeMeterInstallationState.EmbeddedVersionIsOlder;
                }
            }
            else
            {
                codemeterInstallationState = CodeMeterInstallationState.EmbeddedVersionIsNewer;
            }
        }

        /// <summary>
        /// Picks an attribute name from the current language's XML code and asks the attribute
        /// server with a 3000 ms timeout. It falls back to the runtime vendor's home page when no
        /// value comes back, and needs translationTable and its current language to be set.
        /// </summary>
        public static string FindCodemeterRuntimeUrl()
        {
            string attribute;
            if (translationTable.currentLanguage.langXmlCode == "DE")
                attribute = "CodemeterRuntimeUrl_DE";
            else if (translationTable.currentLanguage.langXmlCode == "ES")
                attribute = "CodemeterRuntimeUrl_ES";
            else if (translationTable.currentLanguage.langXmlCode == "FR")
                attribute = "CodemeterRuntimeUrl_FR";
            else
                attribute = "CodemeterRuntimeUrl_US";

            string value;
            GetAttributeValueFromAS_Server(attribute, 3000, null, out value);

            if (string.IsNullOrEmpty(value))
                value = "https://www.wibu.com";

            return value;
        }

        /// <summary>
        /// Runs the uninstall, the CodeMeter runtime install and the product install without wizard
        /// pages. Each failure is reported in a message box and as a line in logFile, and then the
        /// run stops; the old log is deleted first so the file holds only this run.
        /// </summary>
        static void RunSilentSetup()
        {
            try // delete old logfile
            {
                if (File.Exists(logFile))
                    File.Delete(logFile);
            }
            catch { }

            int msiErrorCode = -1;

            if (productInstalled)
            {
                // /x alone stops after uninstalling, while remove_first continues with the
                // install. A per-machine uninstall needs admin rights and stops with a message
                // otherwise.
                if (cl_uninstall || cl_remove_first)
                {
                    if (allUsersInstallation && !Tools.IsUserAdmin())
                    {
                        string messageNoAdminPrivileges = GetTranslation("~MessageUninstallNeedsAministrativePrivileges").Replace("FluidDraw", GetTranslation(productName));
                        MessageBox.Show(messageNoAdminPrivileges, frame.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        LogLine(logFile, messageNoAdminPrivileges);
                        return;
                    }

                    // The state is reset only when UninstallProduct returns 0; otherwise the
                    // product still counts as installed for the steps below.
                    if (InstallPage.UninstallProduct(cl_basic_ui ? MSI.MODE.ONLY_PROGRESS : MSI.MODE.SILENT) == 0)
                    {
                        productInstalled = false;
                        installedProductVersion = null;
                    }

                    if (cl_uninstall && !cl_remove_first)
                        return;
                }
            }

            if (!cl_no_codemeter_runtime)
            {
                CheckCodemeterInstallation();
            }

            if (!cl_no_codemeter_runtime)
            {
                // The runtime is installed only when it is missing or below the minimum.
                // Installing needs admin rights; the network-server feature follows the registry,
                // and remote WebAdmin access is always requested.
                if (cl_install && codemeterInstallationState == CodeMeterInstallationState.MinimumVersionNotInstalled)
                { // we nee admin-privileges to install the software
                    if (!Tools.IsUserAdmin())
                    {
                        string message = GetTranslation("~MessageProductNeedsAministrativePrivileges").Replace("ProductX", "CodeMeter");
                        MessageBox.Show(message, frame.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        LogLine(logFile, message);
                        return;
                    }

                    int installErrorCode = WizardFrame.InstallCodemeterRuntime(false, true);

                    if (installErrorCode < 0)
                    {
                        string message = frame.ShowCodemeterRuntimeInstallationErrorMessage(installErrorCode);

                        LogLine(logFile, message);
                        return;
                    }
                }
            }

            if (cl_install)
            {
                if (allUsersInstallation && !Tools.IsUserAdmin())
                {
                    string message = GetTranslation("~AdministrativePrivilegesAreRequired");
                    MessageBox.Show(message, frame.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    LogLine(logFile, message);
                    return;
                }

                if (hardwareFingerprintVersion > 0)
                {
                    InstallPage.WriteFluidDrawP6HardwareFingerprint();
                }
                // A per-user install into a given directory, over an installed product of known
                // version, removes that product first.
                if (!allUsersInstallation && !string.IsNullOrWhiteSpace(installdir) && productInstalled && installedProductVersion != null)
                { // need to uninstall allusers installation
                    InstallPage.UninstallProduct(cl_basic_ui ? MSI.MODE.ONLY_PROGRESS : MSI.MODE.SILENT);
                    productInstalled = false;
                }

                if (!cl_no_codemeter_runtime)
                {
                    AddCodemeterServers(licenseServersString);
                }

                // Cab files are copied before InstallProduct and deleted on every exit path below.
                InstallPage.CopyCabFiles();

                // Both the InstallPage result and the MSI error code must indicate success.
                if (InstallPage.InstallProduct(cl_basic_ui ? MSI.MODE.ONLY_PROGRESS : MSI.MODE.SILENT, out msiErrorCode) != InstallPage.InstallationResult.SUCCESSFUL || msiErrorCode != 0)
                {
                    string installFailedMessage = GetTranslation("~MSI_InstallationFailed");
                    MessageBox.Show(installFailedMessage, frame.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    LogLine(logFile, installFailedMessage);

                    InstallPage.DeleteSetupMsiAndCabFiles();
                    return;
                }

                // Consistent files end the run. Otherwise the product is uninstalled and installed
                // once more, without a second consistency check.
                if (InstallPage.CheckInstalledFilesConsistency())
                {
                    InstallPage.DeleteSetupMsiAndCabFiles();
                    return;
                }

                // files were corrupted --> reinstall

                // first uninstall
                InstallPage.UninstallProduct(cl_basic_ui ? MSI.MODE.ONLY_PROGRESS : MSI.MODE.SILENT);
                productInstalled = false;

                // now again install
                if (InstallPage.InstallProduct(cl_basic_ui ? MSI.MODE.ONLY_PROGRESS : MSI.MODE.SILENT, out msiErrorCode) != InstallPage.InstallationResult.SUCCESSFUL || msiErrorCode != 0)
                {
                    string installFailedMessage = GetTranslation("~MSI_InstallationFailed");
                    MessageBox.Show(installFailedMessage, frame.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    LogLine(logFile, installFailedMessage);

                    InstallPage.DeleteSetupMsiAndCabFiles();
                    return;
                }

                InstallPage.DeleteSetupMsiAndCabFiles();
            }
        }


        /// <summary>
        /// Extracts setup_help_&lt;lang&gt;.pdf with lang lower-cased, so 'DE' gives
        /// setup_help_de.pdf. It falls back to setup_help_enus.pdf when that file is missing or 100
        /// bytes or smaller. The PDF is always written to setup.pdf in the temp dir and opened
        /// through the shell, and every error, including a missing English file, is swallowed.
        /// </summary>
        public static void HelpCallbackFn(string lang, string helpId)
        {
            // read embeded pdf file and write on disk
            // then add this help file to the parameter in processStartinfo and start process                    
            try // prevent crash on error
            {
                string fileName = "setup_help_" + lang.ToLower() + ".pdf";

                string pdfFilePath = Path.GetFullPath(WizardFrame.GetTempPathAS() + "setup.pdf");

                using (Stream embeddedStream = GetEmbeddedFileStream(fileName))
                {
                    if (embeddedStream != null && embeddedStream.Length > 100)
                    {
                        using (FileStream fileStm = System.IO.File.Create(pdfFilePath, (int)embeddedStream.Length))
                        {
                            embeddedStream.Seek(0, SeekOrigin.Begin);
                            embeddedStream.CopyTo(fileStm);
                        }
                    }
                    else // use default help en-us
                    {
                        using (Stream englishHelpStream = GetEmbeddedFileStream("setup_help_enus.pdf"))
                        {
                            using (FileStream fileStm = System.IO.File.Create(pdfFilePath, (int)englishHelpStream.Length))
                            {
                                englishHelpStream.Seek(0, SeekOrigin.Begin);
                                englishHelpStream.CopyTo(fileStm);
                            }
                        }
                    }
                }

                ProcessStartInfo pInfo = new ProcessStartInfo();
                pInfo.CreateNoWindow = true;
                pInfo.UseShellExecute = true;
                pInfo.FileName = pdfFilePath;
                pInfo.Arguments = "";

                // The process is not waited for; disposing only releases the handle.
                using (Process proc = System.Diagnostics.Process.Start(pInfo))
                {
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears the attributes first, because File.Delete throws for read-only files; a missing
        /// file is a no-op.
        /// </summary>
        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
        }

        // timeout in milliseconds
        public static int QueryAS_Server(string url, string query, int timeout_ms, out string response)
        {
            response = ""; // @out
            FTProxyAwareHttpWebRequest webRequest;
            // Returns 0 with the decrypted response, -1 when no request object was created, or -2
            // on any network, HTTP or decryption error; response stays '' on failure.
            try
            {
                // The proxy-aware wrapper is given a registry path and the proxy dialog texts; a
                // null result is reported as -1.
                webRequest = FTProxyAwareHttpWebRequest.Create(url, "Software\\ValdeVan\\CmLicenseManager", proxyDialogTexts);
                if (webRequest == null)
                    return -1;

                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.Timeout = timeout_ms; // milliseconds
                webRequest.ParentForm = CodeMeterWrapper.proxyDialogParentWindow;

                // The body is only stored here; the wrapper writes it during GetResponse, so it
                // must be set before that call.
                webRequest.RequestBody = query;  // stream content will be writen in GetResponse()

                // Get response   
                using (System.Net.WebResponse webResponse = webRequest.GetResponse())
                using (StreamReader streamReader = new StreamReader(webResponse.GetResponseStream()))
                {
                    response = streamReader.ReadToEnd();
                }

                // A blank body is returned as is; anything else is trimmed and decrypted with epw.
                if (!string.IsNullOrWhiteSpace(response))
                    response = Encryptor.DecryptText(response.Trim(), epw);
            }
            catch
            {
                return -2;
            }

            return 0;
        }

        // ticket needed for confidential data
        public static int GetAttributeValueFromAS_Server(string attribute, int timeout_ms, string ticket, out string value)
        {
            // A ticket is encrypted with epw and appended as a tid parameter, making the query
            // 'name=<attribute>&tid=<encrypted ticket>'. The US server is asked only if the first
            // query fails, and -1 means both failed. On success value may still be empty, which
            // FindCodemeterRuntimeUrl treats as no answer.
            value = null;
            if (!string.IsNullOrWhiteSpace(ticket))
            {
                ticket = Encryptor.EncryptText(ticket.Trim(), epw);
                attribute = attribute + "&tid=" + ticket;
            }

            string response;

            if (QueryAS_Server(Properties.Settings.Default.AttributeServerUrl, "name=" + attribute, timeout_ms, out response) < 0
                 && QueryAS_Server(Properties.Settings.Default.AttributeServerUrlUS, "name=" + attribute, timeout_ms, out response) < 0)
                return -1;

            value = response;
            return 0;
        }

        // must execute cmu32.exe because the sending of the product ticket to task engine service requires admin privileges and has to be executed by an administrator
        public static void AddCodeMeterServersToRuntime(List<string> codemeterServers)
        {
            if (codemeterServers == null || codemeterServers.Count == 0)
                return;

            try
            {
                // cmu32.exe is looked for in the x86 Program Files folder first and then in
                // Program Files; if neither exists, nothing is done.
                string codemeterRuntimeUtility = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\CodeMeter\\Runtime\\bin\\cmu32.exe"; // find in 64 bit OS
                if (!System.IO.File.Exists(codemeterRuntimeUtility))
                {
                    codemeterRuntimeUtility = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\CodeMeter\\Runtime\\bin\\cmu32.exe"; // find in 32 bit OS
                    if (!System.IO.File.Exists(codemeterRuntimeUtility))
                        return;
                }

                foreach (string server in codemeterServers)
                {
                    // Entries that Uri.CheckHostName cannot classify as a DNS name or IP address
                    // are skipped. Each valid one is added with its own --add-server call, one
                    // after another.
                    if (string.IsNullOrWhiteSpace(server) || Uri.CheckHostName(server.Trim()) == UriHostNameType.Unknown)
                        continue;

                    string opt = "--add-server " + server.Trim();
                    Tools.StartExeInCmd(codemeterRuntimeUtility, opt, 60000);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the 64-bit registry view explicitly, so a 32-bit process reads the runtime's own
        /// key rather than the WOW64-redirected one. A missing key makes OpenSubKey return null and
        /// the GetValue call throw, and a non-integer value fails the cast; both give false.
        /// </summary>
        public static bool IsCodemeterRunAsServerSet()
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (RegistryKey runtimeKey = baseKey.OpenSubKey("SOFTWARE\\WIBU-SYSTEMS\\CodeMeter\\Server\\CurrentVersion", RegistryKeyPermissionCheck.ReadSubTree))
                    {
                        object val = runtimeKey.GetValue("IsNetworkServer", null);
                        return val != null && (int)val != 0;
                    }
                }

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Appends one line, creating the file if needed. A blank path does nothing, and I/O errors
        /// propagate to the caller.
        /// </summary>
        public static void LogLine(string logFilePath, string text, bool append = true)
        {
            if (string.IsNullOrWhiteSpace(logFilePath))
                return;

            using (System.IO.TextWriter textWriter = File.AppendText(logFilePath))
            {
                textWriter.WriteLine(text);
            }
        }

        /// <summary>
        /// Works like LogLine but writes no line break.
        /// </summary>
        public static void LogString(string logFilePath, string text, bool append = true)
        {
            if (string.IsNullOrWhiteSpace(logFilePath))
                return;

            using (System.IO.TextWriter textWriter = File.AppendText(logFilePath))
            {
                textWriter.Write(text);
            }
        }

        #endregion

        #region protected, public voids (über Alt+Shift+f aufzurufen)
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region public vars
        // Das InitializeComponent darf nicht entfernt werden !!!
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardFrame));

            this.SuspendLayout();
            // 
            // WizardFrame
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(484, 331);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardFrame";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.HelpButtonClicked += new CancelEventHandler(this.WizardFrame_HelpButtonClicked);
            this.FormClosing += new FormClosingEventHandler(this.WizardFrame_FormClosing);
            this.Load += new System.EventHandler(this.WizardFrame_Load);
            this.VisibleChanged += new System.EventHandler(this.WizardFrame_VisibleChanged);
            this.ResumeLayout(false);
        }


        #endregion

        /// <summary>
        /// Filled once in WizardFrame_Load and shared with the pages; they stay null in silent
        /// mode, where Load never runs.
        /// </summary>
        public static WelcomePage welcomePage;
        public static LicenseAgreementPage licenseAgreementPage;
        public static CodeMeterInstallationPage codeMeterInstallationPage;
        public static CodeMeterAsServerInstallationPage codeMeterAsServerInstallationPage;
        public static CodeMeterForActivationInstallationPage codeMeterForActivationInstallationPage;
        /// <summary>
        /// Declared with the type TwoOptionsPage, while WizardFrame_Load stores a
        /// FullInstallOrLinkPage in it.
        /// </summary>
        public static TwoOptionsPage fullInstallOrLinkPage;
        public static SpecifyLicenseServerPage specifyLicenseServerPage;
        public static SelectUserGroupPage selectUserGroupPage;
        public static SelectDestinationFolderPage selectDestinationFolderPage;
        public static InstallPage installPage;
        public static InstallLicenseServerPage installLicenseServerPage;
        public static SelectInstalledProductFolderPage selectInstalledProductFolderPage;
        public static InstallEasyPortDriverPage installEasyPortDriverPage;
        public static InstallOpcDiscoveryServerPage installOpcDiscoveryServerPage;
        public static SelectLicenseTypePage selectLicenseTypePage;
        public static InstallVideos_HP_Page installVideos_HP_Page;
        public static InstallPresentationsPage installPresentationsPage;
        public static DownloadFilesPage downloadFilesPage;
        public static OpenCodemeterActivationWizardPage openCodemeterActivationWizardPage;
        public static CodemeterActivationWizardDialog codemeterActivationWizardDialog;

        /// <summary>
        /// Assigned in the constructor before the silent setup or the UI is created; static helpers
        /// use it for message box captions.
        /// </summary>
        public static WizardFrame frame; // static reference to this form object (in WizardFrame as constructor can be used, instance initialisation cannot be accessed)
        private IContainer components;

        /// <summary>
        /// Both lists stay null when settings.xml lacks the pages or languages element, or when
        /// ReadSettings returned before reaching them.
        /// </summary>
        public XmlNodeList pageNodes;
        public XmlNodeList dialogLanguageNodes;
    }
}
