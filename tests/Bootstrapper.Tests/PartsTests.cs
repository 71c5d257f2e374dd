extern alias standin;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using EvsaZa;
using FileListDownloadCtrl;
using FTCrypt;
using Xunit;

namespace Bootstrapper.Tests
{
    /// <summary>
    /// The rules that the wizard and the silent setup rest on, part by part.
    /// </summary>
    public class PartsTests
    {
        /// <summary>
        /// The order matters: after InitTranslations the current language is expected to be
        /// english, and the unknown code "XX" is expected to select german, the first of the array.
        /// </summary>
        static readonly Language german = new Language("Deutsch", "German", "de", "de-de", "DE");
        static readonly Language english = new Language("English", "English", "en", "en-us", "ENUS");

        [Fact]
        public void TranslationFallsBackToEnglishThenToTheKey()
        {
            var table = new TranslationTable(new[] { german, english });
            // ~A has both texts, ~B only ENUS and ~C is missing. So under DE, ~A gives "ä", ~B
            // falls back to the English "b", and ~C comes back as the key itself.
            table.InitTranslations(new MemoryStream(Encoding.UTF8.GetBytes(
                "<texts><text key='~A'><ENUS>a</ENUS><DE>ä</DE></text><text key='~B'><ENUS>b</ENUS></text></texts>")));

            Assert.Same(english, table.currentLanguage);
            table.SetCurrentLanguage("DE");
            Assert.Equal("ä", table.GetTranslation("~A"));
            Assert.Equal("b", table.GetTranslation("~B"));
            Assert.Equal("~C", table.GetTranslation("~C"));
            table.SetCurrentLanguage("XX");
            Assert.Same(german, table.currentLanguage);
        }

        [Fact]
        public void EncryptedTextIsHexAndOnlyTheSamePasswordDecryptsIt()
        {
            string cipher = Encryptor.EncryptText("ABCDE-FGHIJ", "secret");
            // The cipher is expected to be upper-case hex only. With the wrong password,
            // decryption must throw a CryptographicException, not return wrong text.
            Assert.Matches("^[0-9A-F]+$", cipher);
            Assert.Equal("ABCDE-FGHIJ", Encryptor.DecryptText(cipher, "secret"));
            Assert.ThrowsAny<CryptographicException>(() => Encryptor.DecryptText(cipher, "other"));
        }

        [Fact]
        public void RuntimeAddressComesFromTheAttributeServerElseTheFallback()
        {
            // The settings object is reached by reflection, and the values written to it here stay
            // set after the test ends.
            var settings = (ApplicationSettingsBase)typeof(WizardFrame).Assembly.GetType("Bootstrapper.Properties.Settings").GetProperty("Default").GetValue(null);
            WizardFrame.translationTable = new TranslationTable(new[] { german, english });
            WizardFrame.translationTable.SetCurrentLanguage("DE");
            var server = new standin::StandIn.Server(Path.GetTempPath(), WizardTests.FreePort(), 0);
            server.Start();
            try
            {
                settings["AttributeServerUrl"] = server.BaseUrl + "www/cgi/get_attribute_value.pl?";
                Assert.Equal("https://runtime-download.example/de/", WizardFrame.FindCodemeterRuntimeUrl());
            }
            finally
            {
                server.Stop();
            }
            // The server is stopped by now, so both the main and the US attribute address point at
            // a port nothing answers. The fixed fallback address is then expected.
            settings["AttributeServerUrlUS"] = settings["AttributeServerUrl"];
            Assert.Equal("https://www.wibu.com", WizardFrame.FindCodemeterRuntimeUrl());
        }

        [Fact]
        public async System.Threading.Tasks.Task ADownloadResumesFromThePartFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            byte[] content = File.ReadAllBytes(Path.Combine(Sandbox.RepoRoot, "stubs", "cabs", "videos_hyd.cab"));
            File.WriteAllBytes(Path.Combine(folder, "file.cab"), content);
            string target = Path.Combine(folder, "downloaded.cab");
            File.WriteAllBytes(target + ".part", content.Take(10000).ToArray());

            var server = new standin::StandIn.Server(folder, WizardTests.FreePort(), 0);
            server.Start();
            try
            {
                using (var downloader = new FileDownloader())
                {
                    bool resumed = false;
                    downloader.ResumabilityChanged += (s, e) => resumed = e.ResumeSupported;
                    Assert.True(await downloader.DownloadFileAsync(server.BaseUrl + "files/file.cab", target, CancellationToken.None));
                    Assert.True(resumed);
                }
                Assert.Equal(content, File.ReadAllBytes(target));
                Assert.False(File.Exists(target + ".part"));
            }
            finally
            {
                server.Stop();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheRepairReinstallExtractsThePackageAgain()
        {
            using (var sandbox = new Sandbox())
            {
                // the state that a silent run leaves before InstallProduct; msiexec as the sandbox has it
                var environment = new[] { "PATH", "HOME", "MONO_REGISTRY_PATH" }.ToDictionary(n => n, Environment.GetEnvironmentVariable);
                Environment.SetEnvironmentVariable("PATH", Path.Combine(sandbox.App, "stubs") + ":" + environment["PATH"]);
                Environment.SetEnvironmentVariable("HOME", sandbox.Home);
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(sandbox.Root, "registry"));
                WizardFrame.translationTable = new TranslationTable(new[] { english });
                WizardFrame.msiFile = "setup.msi";
                WizardFrame.cl_tmp_dir = sandbox.Temp;
                WizardFrame.logFile = Path.Combine(sandbox.Root, "msi.log");
                WizardFrame.installdir = Path.Combine(sandbox.Root, "inst");
                try
                {
                    int msiResult;
                    Assert.Equal(InstallPage.InstallationResult.SUCCESSFUL, InstallPage.InstallProduct(MSI.MODE.SILENT, out msiResult));
                    // The second call is the repair reinstall over the first install, and it must
                    // also succeed with an msiexec exit code of 0.
                    Assert.Equal(InstallPage.InstallationResult.SUCCESSFUL, InstallPage.InstallProduct(MSI.MODE.SILENT, out msiResult));
                    Assert.Equal(0, msiResult);
                }
                finally
                {
                    foreach (var variable in environment)
                        Environment.SetEnvironmentVariable(variable.Key, variable.Value);
                }
            }
        }

        [Fact]
        public void WritePermissionIsRefusedWhereNoFolderCanBeMade()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The folder does not exist yet. The next line writes a file into it, so this call
            // must leave the folder created.
            Assert.True(Tools.HasDirectoryWritePermission(Path.Combine(folder, "a", "b")));
            File.WriteAllText(Path.Combine(folder, "file"), "");
            // No folder can be made below a file, so the check is expected to fail.
            Assert.False(Tools.HasDirectoryWritePermission(Path.Combine(folder, "file", "sub")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void NumbersAndProcessResults()
        {
            // Surrounding spaces are trimmed, and text that is not a number gives 0.
            Assert.Equal(24, Tools.String2Int(" 24 "));
            Assert.Equal(0, Tools.String2Int("many"));
            // The exit code is passed through. A 100 ms wait on a 5 s sleep gives -2, and a
            // program that does not exist gives -1.
            Assert.Equal(3, Tools.StartProcess("/bin/sh", "-c \"exit 3\"", true, 10000));
            Assert.Equal(-2, Tools.StartProcess("/bin/sleep", "5", true, 100));
            Assert.Equal(-1, Tools.StartProcess("/nonexistent/program", "", true, 1000));
        }

        [Fact]
        public void AnInstallReplacesOnlyAValidFingerprintOfAnOlderVersion()
        {
            using (var sandbox = new Sandbox())
            {
                // The arguments are the current fingerprint value and the installing version. The
                // first run starts from no value as version 1.
                Assert.True(sandbox.Scenario("fingerprint", "", "1") == 0, sandbox.Output);
                string first = sandbox.Reported("serial");

                // settings of a newer version
                Assert.True(sandbox.Scenario("fingerprint", first, "2") == 0, sandbox.Output);
                byte[] hash = new byte[WMI.HashLength];
                WMI.HexStringToHash(sandbox.Reported("serial"), hash);
                Assert.True(WMI.CheckWmiHash(hash));
                // The value from version 1 was replaced: the new one passes its check and carries
                // version 2.
                Assert.Equal(2, WMI.GetVersionOfHash(hash));

                // a damaged value fails its check and is left as it is
                string damaged = "02" + first.Substring(2);
                Assert.True(sandbox.Scenario("fingerprint", damaged, "3") == 0, sandbox.Output);
                Assert.Equal(damaged, sandbox.Reported("serial"));
            }
        }
    }
}
