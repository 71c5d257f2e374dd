using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace EvsaZa
{
    public class MSI
    {
        #region Data

        /// <summary>
        /// The InstallState enumeration represents the installed state of the specified product.
        /// </summary>
        public enum INSTALLSTATE
        {
            INSTALLSTATE_NOTUSED = -7,  // component disabled
            INSTALLSTATE_BADCONFIG = -6,  // configuration data corrupt
            INSTALLSTATE_INCOMPLETE = -5,  // installation suspended or in progress
            INSTALLSTATE_SOURCEABSENT = -4,  // run from source, source is unavailable
            INSTALLSTATE_MOREDATA = -3,  // return buffer overflow
            INSTALLSTATE_INVALIDARG = -2,  // invalid function argument
            INSTALLSTATE_UNKNOWN = -1,  // unrecognized product or feature
            INSTALLSTATE_BROKEN = 0,  // broken
            INSTALLSTATE_ADVERTISED = 1,  // advertised feature
            /// <summary>
            /// Shares the value 1 with ADVERTISED, so the two cannot be told apart by value.
            /// </summary>
            INSTALLSTATE_REMOVED = 1,  // component being removed (action state, not settable)
            INSTALLSTATE_ABSENT = 2,  // uninstalled (or action state absent but clients remain)
            INSTALLSTATE_LOCAL = 3,  // installed on local drive
            INSTALLSTATE_SOURCE = 4,  // run from source, CD or net
            INSTALLSTATE_DEFAULT = 5,  // use default, local or source
        }

        /// <summary>
        /// The possible error codes returned by MSIGetProductInfo function.
        /// </summary>
        public enum ERROR_CODE
        {
            ERROR_ACCESS_DENIED = 0x5,          //Access is denied.
            ERROR_BAD_CONFIGURATION = 0x64A,    //The configuration data for this product is corrupt. Contact your support personnel.
            ERROR_INVALID_PARAMETER = 0x57,     //One of the parameters was invalid.
            ERROR_MORE_DATA = 0xEA,             //The buffer is too small to hold the requested data. The required buffer size is returned in *pcchValueBuf, not including the terminating null character.
            ERROR_SUCCESS = 0x0,                //The function succeeded, and *pcchValueBuf contains the number of characters that have been written to the buffer, not including the terminating null character.
            ERROR_UNKNOWN_PRODUCT = 0x645,      //The product is not registered.
            ERROR_UNKNOWN_PROPERTY = 0x648,     //The property is not registered for the given product.
            ERROR_FUNCTION_FAILED = 0x66B,      //The action failed for an unknown reason.
        }

        /// <summary>The type of installation job. </summary>
        public enum TASK
        {
            /// <summary>Installation task.</summary>
            INSTALL = 0,
            /// <summary>Update task.</summary>
            UPDATE = 1,
            /// <summary>Add feature task.</summary>
            ADD_FEATURE = 2,
            /// <summary>Remove feature task.</summary>
            REMOVE = 3
        }

        /// <summary>The UI mode of the installation task.</summary>
        public enum MODE
        {
            /// <summary>Show everything to the user.</summary>
            FULL = 0,
            /// <summary>Only progress done, no notification.</summary>
            ONLY_PROGRESS = 1,
            /// <summary>Work unseen.</summary>
            SILENT = 2
        };

        public static string INSTALLPROPERTY_INSTALLLOCATION = "InstallLocation";
        public static string INSTALLPROPERTY_PACKAGECODE = "PackageCode";
        public static string INSTALLPROPERTY_VERSION = "Version";
        public static string INSTALLPROPERTY_VERSIONSTRING = "VersionString";
        public static string INSTALLPROPERTY_REGCOMPANY = "RegCompany";
        public static string INSTALLPROPERTY_INSTALLEDPRODUCTNAME = "InstalledProductName";
        public static string INSTALLPROPERTY_ASSIGNMENTTYPE = "AssignmentType";
        #endregion Data


        #region WinApi
        [DllImport("msi.dll", EntryPoint = "MsiQueryProductState")]
        public static extern INSTALLSTATE MsiQueryProductState(string productGuid);

        /// <summary>
        /// The Unicode character set is needed so the StringBuilder is marshalled as a
        /// wide-character buffer.
        /// </summary>
        [DllImport("msi.dll", EntryPoint = "MsiGetProductInfo", CharSet = CharSet.Unicode)]
        private static extern int MsiGetProductInfoWinApi(
            [In] string productGuid,
            [In] string property,
            [Out] StringBuilder valueBuf, ref int len);

        /// <summary>
        /// The returned value is set only on ERROR_SUCCESS and is null for any other code,
        /// including ERROR_MORE_DATA when the value does not fit in the buffer.
        /// </summary>
        public static ERROR_CODE MsiGetProductInfo(string productGuid, string property, out string info)
        {
            info = null;

            // The length is passed by reference: it goes in as the buffer capacity in characters
            // and comes back as the written or required length.
            int size = 10000;
            StringBuilder stringBuilder = new StringBuilder(size);
            int error = MsiGetProductInfoWinApi(productGuid, property, stringBuilder, ref size);
            if (ERROR_CODE.ERROR_SUCCESS == (ERROR_CODE)error)
            {
                info = stringBuilder.ToString();
            }

            return (ERROR_CODE)error;
        }

        #endregion WinApi


        #region Methods

        /// <summary>
        /// Returns true only for INSTALLSTATE_DEFAULT. Every other state, and any failure to call
        /// into msi.dll, gives false.
        /// </summary>
        public static bool IsProductAlreadyInstalled(string productGuid)
        {
            try
            {
                var state = MsiQueryProductState(productGuid);

                if (state == INSTALLSTATE.INSTALLSTATE_ABSENT)
                {
                    return false;
                }
                else if (state == INSTALLSTATE.INSTALLSTATE_DEFAULT)
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>Executes the specified msi installation or update.</summary>
        /// <param name="msiFileOrProductGuid">The msi file or product uid.</param>
        /// <param name="logFile">The log file.</param>
        /// <param name="task">The task.</param>
        /// <param name="mode">The mode.</param>
        /// <returns>
        ///   The exit code of msiexec, or -1 if it could not be run.
        /// </returns>
        public static int RunMsiExecute(string msiFileOrProductGuid, string logFile, TASK task, MODE mode, Dictionary<string, string> properties)
        {
            try
            {
                if (properties == null)
                {
                    properties = new Dictionary<string, string>();
                }

                var args = (task == TASK.REMOVE ? "/x " : "/i ");

                if (task == TASK.REMOVE)
                {
                    // The product code used with /x is passed without quotes, while a package file
                    // path is quoted because it may contain spaces.
                    args += msiFileOrProductGuid + " ";
                }
                else
                {
                    args += "\"" + msiFileOrProductGuid + "\" ";
                }

                if (mode == MODE.ONLY_PROGRESS)
                {
                    args += "/passive ";
                }
                else if (mode == MODE.SILENT)
                {
                    args += "/quiet ";
                }

                // Always suppresses a restart. msiexec's exit code can still signal that a reboot
                // is needed.
                args += "/norestart ";

                if (!string.IsNullOrWhiteSpace(logFile))
                {
                    args += "/lv \"" + logFile + "\" ";
                }

                if (task == TASK.UPDATE)
                {
                    // An update reinstalls all features, and the mode "vamus" makes the installer
                    // re-cache the package and rewrite files and registry data.
                    properties["REINSTALL"] = "ALL";
                    properties["REINSTALLMODE"] = "vamus";
                }
                else if (task == TASK.ADD_FEATURE)
                {
                    properties["REINSTALLMODE"] = "vamus";
                    properties.Remove("REINSTALL");
                }
                else
                {
                    // Install and remove ignore any reinstall or feature-selection properties the
                    // caller supplied.
                    properties.Remove("REINSTALL");
                    properties.Remove("REINSTALLMODE");
                    properties.Remove("ADDLOCAL");
                }

                foreach (var property in properties)
                {
                    // Every value is quoted, with embedded quotes doubled. For example, a"b
                    // becomes "a""b". Keys are inserted as given, without quoting.
                    args += property.Key + "=\"" + (property.Value ?? string.Empty).Replace("\"", "\"\"") + "\" ";
                }

                ProcessStartInfo proc = new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    UseShellExecute = true,
                    FileName = "msiexec.exe",
                    Arguments = args
                };

                using (var msiexecProcess = Process.Start(proc))
                {
                    msiexecProcess.WaitForExit();
                    return msiexecProcess.ExitCode;
                }
            }
            catch
            {
            }

            return -1;
        }
        #endregion Methods
    }
}
