// Stand-in for CmApi.CodeMeterWrapper, the licence runtime's API wrapper, which can't be had here.
// It reports the runtime that the CodeMeterRuntime.exe stand-in (stubs/StandIn) records in the
// registry, where the program also reads IsNetworkServer.
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace CmApi
{
    public static class CodeMeterWrapper
    {
        public const string RuntimeKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\WIBU-SYSTEMS\CodeMeter\Server\CurrentVersion";

        /// <summary>
        /// The owner window of the proxy credentials dialog.
        /// </summary>
        public static IWin32Window proxyDialogParentWindow;

        /// <summary>
        /// False, with versionChecked false, where no runtime is recorded.
        /// </summary>
        public static bool GetRunningCodemeterVersion(string server, out int major, out int minor, out int build, out int subBuild, out bool versionChecked)
        {
            major = minor = build = subBuild = 0;
            versionChecked = false;
            Version version;
            if (!Version.TryParse(Registry.GetValue(RuntimeKey, "Version", null) as string, out version))
                return false;

            major = version.Major;
            minor = version.Minor;
            build = Math.Max(0, version.Build);
            subBuild = Math.Max(0, version.Revision);
            versionChecked = true;
            return true;
        }

        public static bool IsVersion1GreaterOrEqualVersion2(int major1, int minor1, int build1, int subBuild1, int major2, int minor2, int build2, int subBuild2)
        {
            return new Version(major1, minor1, build1, subBuild1) >= new Version(major2, minor2, build2, subBuild2);
        }
    }
}
