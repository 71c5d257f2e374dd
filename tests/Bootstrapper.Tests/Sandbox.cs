using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Bootstrapper.Tests
{
    /// <summary>
    /// A machine of its own for one test: HOME (HKCU registry, product records, desktop), the
    /// HKLM registry (MONO_REGISTRY_PATH), the temp folder and a copy of the built program (out/)
    /// with its stand-ins, started as the README starts it.
    /// </summary>
    public sealed class Sandbox : IDisposable
    {
        public const string ProductCode = "{0F2D5A7C-1B3E-4C5D-9E6F-7A8B9C0D1E2F}";
        // Where an install for all users writes the hardware fingerprint (InstallPage).
        public const string FingerprintKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\ValdeVan\FluidDraw";

        public static readonly string RepoRoot = FindRepoRoot();
        public readonly string Root, Home, Temp, App;
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

        public Sandbox(bool supportMsi = false)
        {
            Root = Path.Combine(Path.GetTempPath(), "bootstrapper-test-" + Guid.NewGuid().ToString("N"));
            Home = Path.Combine(Root, "home");
            Temp = Path.Combine(Root, "tmp");
            App = Path.Combine(Root, "app");
            Directory.CreateDirectory(Home);
            Directory.CreateDirectory(Temp);
            CopyFolder(Path.Combine(RepoRoot, "out"), App);
            if (supportMsi)
                CopyFolder(Path.Combine(RepoRoot, "stubs", "cabs"), Path.Combine(App, "Support", "Msi"));
        }

        public string Output { get; private set; }

        /// <summary>The program itself: mono Bootstrapper.exe args.</summary>
        public int Setup(params string[] args)
        {
            return Run(Path.Combine(App, "Bootstrapper.exe"), args);
        }

        /// <summary>The program, with each message box it shows answered by Return.</summary>
        public int SetupAnsweringMessages(params string[] args)
        {
            answerMessages = true;
            return Setup(args);
        }

        bool answerMessages;

        /// <summary>A wizard session driven by Scenarios (mono Bootstrapper.Tests.exe name args).</summary>
        public int Scenario(string name, params string[] args)
        {
            var settings = Settings.Select(s => "setting:" + s.Key + "=" + s.Value);
            return Run(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Bootstrapper.Tests.exe"), new[] { name }.Concat(args).Concat(settings).ToArray());
        }

        /// <summary>What a scenario reported as "name=value", the last one.</summary>
        public string Reported(string name)
        {
            return Output.Split('\n').Where(l => l.StartsWith(name + "=")).Select(l => l.Substring(name.Length + 1).TrimEnd('\r')).LastOrDefault();
        }

        int Run(string exe, string[] args)
        {
            // Scenarios report to a file: the programs they start (the sample product) inherit
            // standard output and would hold a pipe open.
            string report = Path.Combine(Root, "report.txt");
            File.Delete(report);
            var info = new ProcessStartInfo("mono", Quote(exe) + " " + string.Join(" ", args.Select(Quote))) { UseShellExecute = false };
            info.EnvironmentVariables["SCENARIO_REPORT"] = report;
            info.EnvironmentVariables["HOME"] = Home;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Root, "registry");
            info.EnvironmentVariables["TMPDIR"] = Temp;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["FONTCONFIG_FILE"] = Path.Combine(RepoRoot, "stubs", "fonts.conf");
            info.EnvironmentVariables["PATH"] = Path.Combine(App, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");

            using (Process process = Process.Start(info))
            {
                for (int waited = 0; answerMessages && !process.WaitForExit(1000) && waited < 60; waited++)
                    Process.Start("xdotool", "key Return").WaitForExit();
                bool ended = process.WaitForExit(180000);
                if (!ended)
                    process.Kill();
                Output = (File.Exists(report) ? File.ReadAllText(report) : "") + (ended ? "" : "TIMEOUT\n");
                return ended ? process.ExitCode : -1;
            }
        }

        /// <summary>The msiexec stand-in's record of the product, null when none.</summary>
        public Dictionary<string, string> ProductRecord()
        {
            string path = Path.Combine(Home, ".local/share/msi-standin", ProductCode);
            if (!File.Exists(path))
                return null;
            return File.ReadAllLines(path).Where(l => l.Contains("=")).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
        }

        /// <summary>A value of this sandbox's registry (Mono keeps it as XML files).</summary>
        public string RegistryValue(string key, string name)
        {
            string[] parts = key.Split('\\');
            string hive = parts[0] == "HKEY_CURRENT_USER" ? Path.Combine(Home, ".mono", "registry", "CurrentUser") : Path.Combine(Root, "registry", "LocalMachine");
            string file = Path.Combine(hive, Path.Combine(parts.Skip(1).Select(p => p.ToLowerInvariant()).ToArray()), "values.xml");
            if (!File.Exists(file))
                return null;
            return XDocument.Load(file).Root.Elements("value").Where(v => (string)v.Attribute("name") == name).Select(v => v.Value).FirstOrDefault();
        }

        /// <summary>Whether a program started from this sandbox (e.g. the sample product) runs.</summary>
        public bool IsRunning(string file)
        {
            return ProcessesOf(file).Any();
        }

        IEnumerable<int> ProcessesOf(string file)
        {
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                string cmdline = null;
                if (!int.TryParse(Path.GetFileName(dir), out pid))
                    continue;
                try { cmdline = File.ReadAllText(Path.Combine(dir, "cmdline")); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                if (cmdline != null && cmdline.Contains(Root) && cmdline.Contains(file))
                    yield return pid;
            }
        }

        public void Dispose()
        {
            foreach (int pid in ProcessesOf(Root).ToList())
                try { Process.GetProcessById(pid).Kill(); } catch (ArgumentException) { } catch (InvalidOperationException) { }
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        static string Quote(string arg)
        {
            return "\"" + arg.Replace("\"", "\\\"") + "\"";
        }

        static void CopyFolder(string from, string to)
        {
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(from, to));
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(from, to));
            foreach (string script in Directory.GetFiles(to, "msiexec.exe", SearchOption.AllDirectories))
                Process.Start("chmod", "+x " + Quote(script)).WaitForExit();
        }

        static string FindRepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "out", "Bootstrapper.exe")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
