// Stand-in for the installers and tools that the setup starts and this machine lacks. One program
// serves every name; it tells its role by its own file name (StandIn.exe takes it as the first
// argument):
//   msiexec                        Windows Installer (Msiexec.cs)
//   CodeMeterRuntime               installs the licence runtime stand-in
//   CodeMeter, cmu32               the runtime's service and command-line utility
//   setup_usb                      the USB driver installer
//   OPC UA Local Discovery Server  the discovery server installer
//   SampleProduct                  the sample product inside the stand-in setup.msi
//   serve                          the download and attribute server (Server.cs)
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace StandIn
{
    public static class Program
    {
        // The key where the program and CmApi.CodeMeterWrapper read the runtime.
        const string RuntimeKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\WIBU-SYSTEMS\CodeMeter\Server\CurrentVersion";
        // Must equal WizardFrame.GetEmbeddedCodemeterVersion.
        const string RuntimeVersion = "8.40.7154.505";

        [STAThread]
        public static int Main(string[] args)
        {
            string self = Assembly.GetEntryAssembly().Location;
            string role = Path.GetFileNameWithoutExtension(self).ToLowerInvariant();
            if (role == "standin" && args.Length > 0)
            {
                role = args[0].ToLowerInvariant();
                args = args.Skip(1).ToArray();
            }

            switch (role)
            {
                case "msiexec":
                    return Msiexec.Run(args);
                case "serve":
                    return Server.Run(args);
                case "codemeterruntime":
                    return InstallRuntime(self, args);
                case "codemeter":
                    return RunRuntimeService(args);
                case "cmu32":
                    return AddServer(args);
                case "setup_usb":
                    Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Zallevia USB Driver 2.12",
                        "UninstallString", "setup_usb.exe /uninstall");
                    return 0;
                case "opc ua local discovery server":
                    Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Installer\Products\1041107ABE9FED84595B1427C03E03ED",
                        "ProductName", "OPC UA Local Discovery Server");
                    return 0;
                case "sampleproduct":
                    ShowSampleProduct();
                    return 0;
                default:
                    Console.Error.WriteLine("unknown stand-in role '" + role + "'");
                    return 1;
            }
        }

        /// <summary>
        /// The folder the program computes: "&lt;ProgramFiles&gt;\CodeMeter\Runtime\bin" (Mono's
        /// ProgramFiles is empty, which makes it /CodeMeter/Runtime/bin).
        /// </summary>
        static string RuntimeBinFolder()
        {
            return (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\CodeMeter\Runtime\bin").Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// CodeMeterRuntime.exe /q /ComponentArgs "*":"/qn ADDLOCAL=...[,EnableNetworkServer]"
        /// </summary>
        static int InstallRuntime(string self, string[] args)
        {
            string folder = RuntimeBinFolder();
            Directory.CreateDirectory(folder);
            File.Copy(self, Path.Combine(folder, "CodeMeter.exe"), true);
            File.Copy(self, Path.Combine(folder, "cmu32.exe"), true);

            Registry.SetValue(RuntimeKey, "Version", RuntimeVersion);
            if (string.Join(" ", args).Contains("EnableNetworkServer"))
                Registry.SetValue(RuntimeKey, "IsNetworkServer", 1, RegistryValueKind.DWord);
            else if (Registry.GetValue(RuntimeKey, "IsNetworkServer", null) == null)
                Registry.SetValue(RuntimeKey, "IsNetworkServer", 0, RegistryValueKind.DWord);
            return 0;
        }

        /// <summary>
        /// CodeMeter.exe /s (start) and /i /n+ (run as network server).
        /// </summary>
        static int RunRuntimeService(string[] args)
        {
            if (Registry.GetValue(RuntimeKey, "Version", null) == null)
                return 1;
            if (args.Contains("/n+"))
                Registry.SetValue(RuntimeKey, "IsNetworkServer", 1, RegistryValueKind.DWord);
            return 0;
        }

        /// <summary>
        /// cmu32.exe --add-server host
        /// </summary>
        static int AddServer(string[] args)
        {
            int index = Array.IndexOf(args, "--add-server");
            if (index < 0 || index + 1 >= args.Length)
                return 1;
            Registry.SetValue(RuntimeKey + @"\ServerSearchList", args[index + 1], "");
            return 0;
        }

        static void ShowSampleProduct()
        {
            string version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            Form form = new Form { Text = "Sample Product " + version, ClientSize = new Size(320, 80) };
            form.Controls.Add(new Label { Text = "Sample Product " + version + " is running.", AutoSize = true, Location = new Point(12, 30) });
            Application.Run(form);
        }
    }
}
