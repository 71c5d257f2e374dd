/*
 * Runs the setup in silent mode through Sandbox.Setup and checks what a script would rely on: the
 * exit code 0, files in the install folder, the product record, registry values and the property
 * lines in the log written with /l. The sandbox output serves as the failure message. The cases
 * are option passing, a per-user install, an uninstall, a forced fresh install over an existing
 * one, cab files beside the package, and a folder that cannot be written.
 */
using System.IO;
using Xunit;

namespace Bootstrapper.Tests
{
    /// <summary>
    /// The silent setup: /q with its options, as a script or another installer runs it.
    /// </summary>
    public class SilentSetupTests
    {
        [Fact]
        public void SilentInstallPassesTheOptionsAndInstallsTheRuntime()
        {
            using (var sandbox = new Sandbox())
            {
                string folder = Path.Combine(sandbox.Root, "inst"), log = Path.Combine(sandbox.Root, "setup.log");
                // No allusers option is given, and the record shows AssignmentType 1. The log
                // shows language=de reaching the package as upper-case DE with the matching
                // transform, and the licence server followed by ';'.
                Assert.True(sandbox.Setup("/q", "installdir=" + folder, "licserver=srv9", "language=de", "autoupdates=0", "/l", log) == 0, sandbox.Output);

                Assert.True(File.Exists(Path.Combine(folder, "bin", "SampleProduct.exe")));
                Assert.Equal("1", sandbox.ProductRecord()["AssignmentType"]);
                Assert.Equal("8.40.7154.505", sandbox.RegistryValue(CmApi.CodeMeterWrapper.RuntimeKey, "Version"));
                string text = File.ReadAllText(log);
                Assert.Contains("LANGUAGE property. Its value is 'DE'", text);
                Assert.Contains("TRANSFORMS property. Its value is ':de-de.mst'", text);
                Assert.Contains("LICSERVER property. Its value is 'srv9;'", text);
                Assert.Contains("AUTOUPDATES property. Its value is '0'", text);
            }
        }

        [Fact]
        public void EmptyAllusersInstallsForTheCurrentUser()
        {
            using (var sandbox = new Sandbox())
            {
                // allusers with an empty value gives AssignmentType 0. nocodemeter=1 leaves the
                // runtime's Version value absent, so RegistryValue returns null.
                Assert.True(sandbox.Setup("/q", "installdir=" + Path.Combine(sandbox.Root, "inst"), "allusers=", "nocodemeter=1") == 0, sandbox.Output);
                Assert.Equal("0", sandbox.ProductRecord()["AssignmentType"]);
                Assert.Null(sandbox.RegistryValue(CmApi.CodeMeterWrapper.RuntimeKey, "Version"));
            }
        }

        [Fact]
        public void SilentUninstallRemovesTheProduct()
        {
            using (var sandbox = new Sandbox())
            {
                string folder = Path.Combine(sandbox.Root, "inst");
                Assert.True(sandbox.Setup("/q", "installdir=" + folder, "nocodemeter=1") == 0, sandbox.Output);
                // /x needs no install folder; afterwards both the product record and the folder
                // are gone.
                Assert.True(sandbox.Setup("/x", "/q") == 0, sandbox.Output);
                Assert.Null(sandbox.ProductRecord());
                Assert.False(Directory.Exists(folder));
            }
        }

        [Fact]
        public void RemoveFirstInstallsAfreshInsteadOfUpdating()
        {
            using (var sandbox = new Sandbox())
            {
                string folder = Path.Combine(sandbox.Root, "inst"), log = Path.Combine(sandbox.Root, "setup.log");
                Assert.True(sandbox.Setup("/q", "installdir=" + folder, "nocodemeter=1") == 0, sandbox.Output);
                string fingerprint = sandbox.RegistryValue(Sandbox.FingerprintKey, "SerialP6");
                // The value is "01" followed by 54 hex digits, 56 characters in all. It is kept to
                // compare after the fresh install.
                Assert.Matches("^01[0-9A-F]{54}$", fingerprint);

                // Run again on the installed product without installdir, the setup updates, and
                // the log holds REINSTALL=ALL.
                Assert.True(sandbox.Setup("/q", "nocodemeter=1", "/l", log) == 0, sandbox.Output);
                Assert.Contains("REINSTALL=ALL", File.ReadAllText(log));

                // With remove_first=1, the same call installs again into the original folder
                // instead, and the fingerprint from the first install is left unchanged.
                Assert.True(sandbox.Setup("/q", "remove_first=1", "nocodemeter=1", "/l", log) == 0, sandbox.Output);
                Assert.Contains("Action: Install into " + folder, File.ReadAllText(log));
                Assert.Equal(fingerprint, sandbox.RegistryValue(Sandbox.FingerprintKey, "SerialP6"));
            }
        }

        [Fact]
        public void SupportMsiBesideTheProgramIsCopiedExceptWhatIsDeselected()
        {
            using (var sandbox = new Sandbox(supportMsi: true))
            {
                string folder = Path.Combine(sandbox.Root, "inst"), log = Path.Combine(sandbox.Root, "setup.log");
                // novideos_hyd=1 leaves out only videos_hyd.cab, and the other two cabs are
                // copied. The log names NOVIDEOS_HYD but has no NOVIDEOS_PNEU at all.
                Assert.True(sandbox.Setup("/q", "installdir=" + folder, "nocodemeter=1", "novideos_hyd=1", "/l", log) == 0, sandbox.Output);
                Assert.True(File.Exists(Path.Combine(folder, "videos_pneu.cab")));
                Assert.True(File.Exists(Path.Combine(folder, "presentations.cab")));
                Assert.False(File.Exists(Path.Combine(folder, "videos_hyd.cab")));
                Assert.Contains("NOVIDEOS_HYD property", File.ReadAllText(log));
                Assert.DoesNotContain("NOVIDEOS_PNEU", File.ReadAllText(log));
            }
        }

        [Fact]
        public void AFolderThatCannotBeWrittenIsReportedInTheLog()
        {
            using (var sandbox = new Sandbox())
            {
                string log = Path.Combine(sandbox.Root, "setup.log");
                // A folder under /proc cannot be created on Linux, so the install fails; the
                // result of SetupAnsweringMessages is not checked. The last two log lines must be
                // the engine's 1603 return and the failure sentence, and no product may be
                // registered.
                sandbox.SetupAnsweringMessages("/q", "installdir=/proc/setup-test", "nocodemeter=1", "/l", log);
                string[] lines = File.ReadAllLines(log);
                Assert.Contains("MainEngineThread is returning 1603", lines[lines.Length - 2]);
                Assert.Equal("The installation failed.", lines[lines.Length - 1]);
                Assert.Null(sandbox.ProductRecord());
            }
        }
    }
}
