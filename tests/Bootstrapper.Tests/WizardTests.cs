/*
 * Runs wizard scenarios through Sandbox.Scenario, each in a fresh sandbox disposed at the end.
 * Each test checks the values reported with Reported, together with files, registry values and the
 * product record left behind. Exit code 0 is asserted first, with the sandbox output as the
 * failure message. Some tests install silently with Setup first, so the wizard starts on an
 * installed product. Two tests start a local StandIn.Server on a free port and put its address
 * into sandbox.Settings; they stop the server in finally, so a failing scenario does not leave it
 * running.
 */
extern alias standin;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Bootstrapper.Tests
{
    /// <summary>
    /// What the wizard does, clicked through as a user does it (see Scenarios), each on a machine of its own.
    /// </summary>
    public class WizardTests
    {
        /// <summary>
        /// Five groups of five characters, one group per ticket box on the licence page; the
        /// install scenario types it whole into the first box.
        /// </summary>
        const string Ticket = "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY";

        [Fact]
        public void StartOpensTheWelcomePageWithItsTasks()
        {
            using (var sandbox = new Sandbox())
            {
                Assert.True(sandbox.Scenario("start") == 0, sandbox.Output);
                Assert.Equal("Sample Product Setup (V 2.1)", sandbox.Reported("title"));
                Assert.Equal("Install Sample Product|Install licence server|Activate licence", sandbox.Reported("buttons"));
                Assert.Equal("Deutsch|English", sandbox.Reported("languages"));
                Assert.Equal("English", sandbox.Reported("language"));
                Assert.Equal("yes", sandbox.Reported("icon"));
                Assert.Equal("yes", sandbox.Reported("logo"));
            }
        }

        [Fact]
        public void ChoosingDeutschTranslatesTheWizardTheAgreementAndTheHelp()
        {
            using (var sandbox = new Sandbox())
            {
                Assert.True(sandbox.Scenario("language") == 0, sandbox.Output);
                Assert.Equal("Sample Product installieren|Lizenzserver installieren|Lizenz aktivieren", sandbox.Reported("buttons"));
                Assert.Equal("Abbrechen", sandbox.Reported("quit"));
                Assert.Equal("Endbenutzer-Lizenzvertrag", sandbox.Reported("page"));
                Assert.StartsWith("Lizenzvertrag (Platzhalter)", sandbox.Reported("agreement"));
                // After the help button was triggered, the German help text is looked for in
                // setup.pdf in the sandbox temp folder.
                Assert.Contains("Hilfe", File.ReadAllText(Path.Combine(sandbox.Temp, "setup.pdf")));
            }
        }

        [Fact]
        public void LanguageOnTheCommandLinePreselectsIt()
        {
            using (var sandbox = new Sandbox())
            {
                // language=de reaches the frame as a program argument, and the welcome page opens
                // in German without any selection being made.
                Assert.True(sandbox.Scenario("start", "language=de") == 0, sandbox.Output);
                Assert.Equal("Deutsch", sandbox.Reported("language"));
                Assert.Equal("Sample Product installieren|Lizenzserver installieren|Lizenz aktivieren", sandbox.Reported("buttons"));
            }
        }

        [Fact]
        public void InstallRunsThePageSequenceAndStartsTheProduct()
        {
            using (var sandbox = new Sandbox())
            {
                string folder = Path.Combine(sandbox.Root, "Sample Product");
                // The arguments are folder, ticket, allusers and licence server. The server name
                // makes the scenario fill in the licence server page if that page appears.
                Assert.True(sandbox.Scenario("install", folder, Ticket, "allusers", "licsrv01") == 0, sandbox.Output);

                Assert.Equal(Ticket, sandbox.Reported("ticket"));          // pasted into the first box, split
                Assert.Equal("page shown", sandbox.Reported("runtime"));
                // The runtime page installed a runtime of this version. The activation wizard was
                // given English and the ticket, and its refusal is only reported.
                Assert.Equal("8.40.7154.505", sandbox.RegistryValue(CmApi.CodeMeterWrapper.RuntimeKey, "Version"));
                Assert.Equal("Language: ENUS / Tickets: " + Ticket, sandbox.Reported("wizard"));
                Assert.StartsWith("Activation refused", sandbox.Reported("wizardResult"));
                Assert.Equal("Sample Product setup is complete", sandbox.Reported("finished"));

                var record = sandbox.ProductRecord();
                Assert.Equal("1", record["AssignmentType"]);
                Assert.Equal(folder, record["InstallLocation"]);
                string log = File.ReadAllText(Path.Combine(sandbox.Temp, "msi_as.log"));
                Assert.Contains("INSTALLDIR property. Its value is '" + folder + "'", log);
                Assert.Contains("LICSERVER property. Its value is 'licsrv01;'", log);
                // free_space_as.log must show a free byte count whose first digit is nonzero.
                Assert.Matches("freeBytesOnDisk: [1-9]", File.ReadAllText(Path.Combine(sandbox.Temp, "free_space_as.log")));
                byte[] fingerprint = new byte[EvsaZa.WMI.HashLength];
                // The stored hex value is parsed into a hash buffer, then checked for validity and
                // for its version.
                EvsaZa.WMI.HexStringToHash(sandbox.RegistryValue(Sandbox.FingerprintKey, "SerialP6"), fingerprint);
                Assert.True(EvsaZa.WMI.CheckWmiHash(fingerprint));
                Assert.Equal(1, EvsaZa.WMI.GetVersionOfHash(fingerprint));   // hardware-fingerprint-version

                Assert.Equal("offered", sandbox.Reported("start"));
                Assert.True(sandbox.IsRunning("SampleProduct.exe"));

                // started again, the runtime is up to date and its page skips itself
                Assert.True(sandbox.Scenario("activate") == 0, sandbox.Output);
                // Reported returns null because InstallRuntimeIfAsked reports only when the
                // runtime page is shown.
                Assert.Null(sandbox.Reported("runtime"));
            }
        }

        [Fact]
        public void OnlineLicenceForTheCurrentUserWritesTheDefaults()
        {
            using (var sandbox = new Sandbox())
            {
                // With "online", the scenario fills in group and user. For a per-user install
                // (AssignmentType 0), they land as defaults under the current user's registry.
                Assert.True(sandbox.Scenario("install", Path.Combine(sandbox.Root, "mine"), "online", "peruser") == 0, sandbox.Output);
                Assert.Equal("0", sandbox.ProductRecord()["AssignmentType"]);
                Assert.Equal("trainers", sandbox.RegistryValue(@"HKEY_CURRENT_USER\SOFTWARE\Zallevia Didactic\RLA6", "DefaultGroup"));
                Assert.Equal("trainer01", sandbox.RegistryValue(@"HKEY_CURRENT_USER\SOFTWARE\Zallevia Didactic\RLA6", "DefaultUser"));
            }
        }

        [Fact]
        public void WithTheProductInstalledTheWelcomePageOffersTheUpdate()
        {
            using (var sandbox = new Sandbox())
            {
                // A silent install comes first, so the wizard starts on an installed product and
                // offers the update task.
                Assert.True(sandbox.Setup("/q", "installdir=" + Path.Combine(sandbox.Root, "inst"), "nocodemeter=1") == 0, sandbox.Output);
                Assert.True(sandbox.Scenario("update", "back", "usb", "opc") == 0, sandbox.Output);
                Assert.StartsWith("Install Sample Product Update|", sandbox.Reported("buttons"));
                Assert.Equal("WelcomePage", sandbox.Reported("back"));   // on screen, not only Visible
                Assert.Equal("Sample Product setup is complete", sandbox.Reported("finished"));
                Assert.Contains("REINSTALL=ALL", File.ReadAllText(Path.Combine(sandbox.Temp, "msi_as.log")));

                // the driver and the discovery server were installed, and the next start knows it
                Assert.Equal("install", sandbox.Reported("usb"));
                // Only the presence of the uninstall entry and of the product registration is
                // checked; their values are not compared.
                Assert.NotNull(sandbox.RegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Zallevia USB Driver 2.12", "UninstallString"));
                Assert.NotNull(sandbox.RegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Installer\Products\1041107ABE9FED84595B1427C03E03ED", "ProductName"));
                // The second run passes neither usb nor opc, so the report is the page's default.
                Assert.True(sandbox.Scenario("update") == 0, sandbox.Output);
                Assert.Equal("skip", sandbox.Reported("usb"));
            }
        }

        [Fact]
        public void UninstallSwitchOpensTheWizardOnTheUninstall()
        {
            using (var sandbox = new Sandbox())
            {
                string folder = Path.Combine(sandbox.Root, "inst");
                Assert.True(sandbox.Setup("/q", "installdir=" + folder, "nocodemeter=1") == 0, sandbox.Output);
                // /x reaches the frame as a program argument. No task is clicked, and the install
                // page is the one X draws.
                Assert.True(sandbox.Scenario("update", "/x") == 0, sandbox.Output);
                Assert.Equal("Uninstall", sandbox.Reported("button"));
                Assert.Equal("InstallPage", sandbox.Reported("onscreen"));
                Assert.Equal("Sample Product setup is complete", sandbox.Reported("finished"));
                Assert.Null(sandbox.ProductRecord());
                Assert.False(File.Exists(Path.Combine(folder, "bin", "SampleProduct.exe")));
            }
        }

        [Fact]
        public void NetworkClientMakesAShortcutAndRegistersTheServer()
        {
            using (var sandbox = new Sandbox())
            {
                string installation = Path.Combine(sandbox.Root, "share");
                Directory.CreateDirectory(Path.Combine(installation, "bin"));
                // A folder holding bin/SampleProduct.exe stands for an existing installation,
                // which the network client links to instead of copying.
                File.Copy(Path.Combine(sandbox.App, "stubs", "StandIn.exe"), Path.Combine(installation, "bin", "SampleProduct.exe"));

                Assert.True(sandbox.Scenario("networkclient", installation, "licsrv02") == 0, sandbox.Output);
                Assert.Equal("No files were copied; a shortcut to the installation was created.", sandbox.Reported("info"));
                // The shortcut is read from Desktop under the sandbox home, and the installation
                // path is searched for as text within its bytes.
                byte[] link = File.ReadAllBytes(Path.Combine(sandbox.Home, "Desktop", "Sample Product.lnk"));
                Assert.Equal(0x4C, link[0]);
                Assert.Contains(installation, System.Text.Encoding.Default.GetString(link));
                // The server is registered as a value named after it, with empty data, under the
                // runtime's ServerSearchList key.
                Assert.Equal("", sandbox.RegistryValue(CmApi.CodeMeterWrapper.RuntimeKey + @"\ServerSearchList", "licsrv02"));
            }
        }

        [Fact]
        public void LicenceServerRunsTheRuntimeAsServerThenOffersActivation()
        {
            using (var sandbox = new Sandbox())
            {
                // Without arguments, no runtime version is preset and no answers are queued, so
                // every message box gets OK.
                Assert.True(sandbox.Scenario("licenseserver") == 0, sandbox.Output);
                Assert.Equal("The installation was completed successfully.", sandbox.Reported("result"));
                Assert.Equal("1", sandbox.RegistryValue(CmApi.CodeMeterWrapper.RuntimeKey, "IsNetworkServer"));
                Assert.StartsWith("Language: ENUS", sandbox.Reported("wizard"));
                Assert.StartsWith("Activation refused", sandbox.Reported("wizardResult"));
            }
        }

        [Fact]
        public void LicenceServerOverANewerRuntimeGoesBackAndKeepsIt()
        {
            using (var sandbox = new Sandbox())
            {
                var server = new standin::StandIn.Server(Sandbox.RepoRoot, FreePort(), 0);
                server.Start();
                try
                {
                    // AttributeServerUrl points at the local server for the length of the run.
                    sandbox.Settings["AttributeServerUrl"] = server.BaseUrl + "cgi/get_attribute_value.pl?";
                    // 8.50.1000.1 is newer than the setup's runtime, 8.40.7154.505. OK and Yes
                    // answer the first two message boxes, in that order.
                    Assert.True(sandbox.Scenario("licenseserver", "8.50.1000.1", "OK", "Yes") == 0, sandbox.Output);
                }
                finally
                {
                    server.Stop();
                }
                // The run ends back on the welcome page, and the newer runtime version stays in
                // the registry.
                Assert.Contains("message=The CodeMeter runtime of this setup is older than the installed one", sandbox.Output);
                Assert.Equal("WelcomePage", sandbox.Reported("page"));
                Assert.Equal("8.50.1000.1", sandbox.RegistryValue(CmApi.CodeMeterWrapper.RuntimeKey, "Version"));
            }
        }

        [Fact]
        public void ActivateLicenceOpensTheActivationWizard()
        {
            using (var sandbox = new Sandbox())
            {
                Assert.True(sandbox.Scenario("activate") == 0, sandbox.Output);
                Assert.Equal("page shown", sandbox.Reported("runtime"));
                // Activated straight from the welcome page, there is no ticket, so the wizard
                // shows (none).
                Assert.Equal("Language: ENUS / Tickets: (none)", sandbox.Reported("wizard"));
                Assert.StartsWith("Activation refused", sandbox.Reported("wizardResult"));
            }
        }

        [Fact]
        public void WithoutSupportMsiTheCabFilesAreDownloadedCheckedAndResumed()
        {
            using (var sandbox = new Sandbox())
            {
                var server = new standin::StandIn.Server(Path.Combine(Sandbox.RepoRoot, "stubs", "cabs"), FreePort(), 150);
                server.Start();
                try
                {
                    // CabFileListUrl points the download at the local server, which serves the
                    // stub cab files.
                    sandbox.Settings["CabFileListUrl"] = server.BaseUrl + "cgi/cab_download6.pl?files=";
                    File.WriteAllBytes(Path.Combine(sandbox.Temp, "videos_hyd.cab.part"), new byte[10000]);   // a damaged start
                    // "retry" answers the failed-check message, while "pause" and "quit" exercise
                    // Previous and Quit during the download.
                    Assert.True(sandbox.Scenario("download", Path.Combine(sandbox.Root, "inst"), "retry", "pause", "quit") == 0, sandbox.Output);
                }
                finally
                {
                    server.Stop();
                }
                Assert.Equal("Download videos", sandbox.Reported("videos"));
                Assert.Equal("The file 'videos_hyd.cab' could not be downloaded. Try again?", sandbox.Reported("message"));
                // Each page report matches a step of the download scenario: Previous left for the
                // presentations page, Quit went back to the videos page, and the USB driver page
                // followed the finished download.
                Assert.Equal("InstallPresentationsPage", sandbox.Reported("paused"));
                Assert.Equal("InstallVideos_HP_Page", sandbox.Reported("quit"));
                Assert.Equal("InstallEasyPortDriverPage", sandbox.Reported("after"));
                Assert.Equal("Sample Product setup is complete", sandbox.Reported("finished"));
                // Every installed cab must equal its stub byte for byte, videos_hyd.cab included,
                // despite the damaged part file.
                foreach (string cab in new[] { "videos_hyd.cab", "videos_pneu.cab", "presentations.cab" })
                    Assert.Equal(File.ReadAllBytes(Path.Combine(Sandbox.RepoRoot, "stubs", "cabs", cab)), File.ReadAllBytes(Path.Combine(sandbox.Root, "inst", cab)));
            }
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free loopback port. The listener is stopped, and
            // only the number is returned for the server to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
