// Stand-in for Windows Installer's msiexec.exe, for the command lines that MSI.RunMsiExecute
// builds: /i "package" or /x {ProductCode}, /passive, /quiet, /norestart, /lv "log" and
// NAME="value" properties. The package is the stand-in setup.msi, a zip whose package.ini names
// ProductCode, ProductVersion and the registry value that holds the install folder. The product
// is recorded in $HOME/.local/share/msi-standin/{ProductCode}, where libmsi.so (the msi.dll
// stand-in) reads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace StandIn
{
    public static class Msiexec
    {
        const int ERROR_INSTALL_FAILURE = 1603;
        const int ERROR_UNKNOWN_PRODUCT = 1605;
        const int ERROR_INVALID_COMMAND_LINE = 1639;

        static string logFile;

        public static string RecordFolder
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "", ".local/share/msi-standin"); }
        }

        /// <summary>
        /// /passive, /quiet and /norestart are skipped without effect, so unlike msiexec.exe this
        /// never shows a progress or any other window. A switch it does not know is ignored, where
        /// msiexec.exe answers with its help and 1639.
        /// </summary>
        public static int Run(string[] args)
        {
            string package = null, productCode = null;
            var properties = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                string lower = arg.ToLowerInvariant();
                if ((lower == "/i" || lower == "/x") && i + 1 < args.Length)
                {
                    if (lower == "/i")
                        package = Unquote(args[++i]);
                    else
                        productCode = Unquote(args[++i]);
                }
                else if (lower.StartsWith("/l") && i + 1 < args.Length)
                    logFile = Unquote(args[++i]);
                else if (arg.Contains("=") && !arg.StartsWith("/"))
                    properties[arg.Substring(0, arg.IndexOf('=')).ToUpperInvariant()] = Unquote(arg.Substring(arg.IndexOf('=') + 1));
            }

            Log("=== Verbose logging started: " + DateTime.Now + "  Command line: " + string.Join(" ", args) + " ===");
            foreach (var property in properties)
                Log("PROPERTY CHANGE: Adding " + property.Key + " property. Its value is '" + property.Value + "'.");

            int result;
            try
            {
                if (package != null)
                    result = Install(package, properties);
                else if (productCode != null)
                    result = Remove(productCode);
                else
                    result = ERROR_INVALID_COMMAND_LINE;
            }
            catch (Exception ex)
            {
                Log("Error: " + ex.Message);
                result = ERROR_INSTALL_FAILURE;
            }
            Log("=== Logging stopped: " + DateTime.Now + " === MainEngineThread is returning " + result);
            return result;
        }

        static int Install(string package, Dictionary<string, string> properties)
        {
            Dictionary<string, string> manifest;
            using (ZipArchive zip = ZipFile.OpenRead(package))
            {
                using (var reader = new StreamReader(zip.GetEntry("package.ini").Open()))
                    manifest = ReadPairs(reader.ReadToEnd());

                string productCode = manifest["ProductCode"];
                Dictionary<string, string> record = ReadRecord(productCode);
                string location;
                // An update or ADDLOCAL run keeps the recorded folder and install type.
                if (record != null)
                    location = record["InstallLocation"];
                else if (!properties.TryGetValue("INSTALLDIR", out location) || string.IsNullOrWhiteSpace(location))
                {
                    Log("Error: INSTALLDIR is not set.");
                    return ERROR_INSTALL_FAILURE;
                }
                string assignmentType = record != null ? record["AssignmentType"]
                    : properties.ContainsKey("ALLUSERS") && properties["ALLUSERS"] == "" ? "0" : "1";
                Log("Action: " + (record == null ? "Install" : "Reinstall") + " into " + location + (assignmentType == "0" ? " (per user)" : " (all users)"));

                string folder = LocalPath(location);
                var files = new List<string>();
                foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name != "" && e.FullName != "package.ini"))
                {
                    string target = Path.Combine(folder, entry.FullName.Replace('\\', '/'));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                    files.Add(entry.FullName);
                    Log("Installing file: " + target);
                }
                // the cab files that setup put beside the package
                foreach (string cab in Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(package)), "*.cab"))
                {
                    File.Copy(cab, Path.Combine(folder, Path.GetFileName(cab)), true);
                    files.Add(Path.GetFileName(cab));
                    Log("Installing file from cab: " + Path.GetFileName(cab));
                }

                if (record != null)
                    files.AddRange(record["File"].Split('|').Where(f => f != "" && !files.Contains(f)));
                string registryKey = RegistryRoot(assignmentType) + manifest["RegistryKey"].Replace('/', '\\');
                string recordText = "VersionString=" + manifest["ProductVersion"] + "\nAssignmentType=" + assignmentType
                    + "\nInstallLocation=" + location + "\nFile=" + string.Join("|", files)
                    + "\nRegistryKey=" + registryKey + "\nRegistryValue=" + manifest["RegistryValue"] + "\n";
                Directory.CreateDirectory(RecordFolder);
                File.WriteAllText(Path.Combine(RecordFolder, productCode), recordText);
                Registry.SetValue(registryKey, manifest["RegistryValue"], location);
                Log("Product: " + productCode + " -- Installation completed successfully. Version " + manifest["ProductVersion"]);
            }
            // Success is always 0 here, whereas msiexec.exe can return 3010 when a restart is
            // needed.
            return 0;
        }

        static int Remove(string productCode)
        {
            Dictionary<string, string> record = ReadRecord(productCode);
            if (record == null)
            {
                Log("Error 1605: This action is only valid for products that are currently installed.");
                return ERROR_UNKNOWN_PRODUCT;
            }
            string folder = LocalPath(record["InstallLocation"]);
            foreach (string file in record["File"].Split('|').Where(f => f != ""))
            {
                string path = Path.Combine(folder, file.Replace('\\', '/'));
                if (File.Exists(path))
                    File.Delete(path);
                Log("Removing file: " + path);
                // empty folders up to the install folder go too
                for (string dir = Path.GetDirectoryName(path); dir.Length >= folder.Length && Directory.Exists(dir) && !Directory.EnumerateFileSystemEntries(dir).Any(); dir = Path.GetDirectoryName(dir))
                    Directory.Delete(dir);
            }
            using (RegistryKey key = OpenKey(record["RegistryKey"]))
                key?.DeleteValue(record["RegistryValue"], false);
            File.Delete(Path.Combine(RecordFolder, productCode));
            Log("Product: " + productCode + " -- Removal completed successfully.");
            return 0;
        }

        static string RegistryRoot(string assignmentType)
        {
            return assignmentType == "0" ? @"HKEY_CURRENT_USER\" : @"HKEY_LOCAL_MACHINE\";
        }

        static RegistryKey OpenKey(string name)
        {
            RegistryKey root = name.StartsWith(@"HKEY_CURRENT_USER\") ? Registry.CurrentUser : Registry.LocalMachine;
            return root.OpenSubKey(name.Substring(name.IndexOf('\\') + 1), true);
        }

        static Dictionary<string, string> ReadRecord(string productCode)
        {
            string path = Path.Combine(RecordFolder, productCode);
            return File.Exists(path) ? ReadPairs(File.ReadAllText(path)) : null;
        }

        static Dictionary<string, string> ReadPairs(string text)
        {
            return text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(line => line.Contains("="))
                .ToDictionary(line => line.Substring(0, line.IndexOf('=')), line => line.Substring(line.IndexOf('=') + 1));
        }

        static string LocalPath(string path)
        {
            return path.TrimEnd('\\', '/').Replace('\\', Path.DirectorySeparatorChar);
        }

        static string Unquote(string value)
        {
            return value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\"") ? value.Substring(1, value.Length - 2) : value;
        }

        /// <summary>
        /// A line per step, paced so that the setup's progress (log lines counted) can be seen.
        /// </summary>
        static void Log(string line)
        {
            if (string.IsNullOrWhiteSpace(logFile))
                return;
            // The log is always appended to, whereas msiexec.exe starts a new log unless the /l
            // option carries a plus.
            File.AppendAllText(LocalPath(logFile), line + Environment.NewLine);
            Thread.Sleep(100);
        }
    }
}
