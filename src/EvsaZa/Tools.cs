using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Text;

namespace EvsaZa
{
    public class Tools
    {
        /// <summary>
        /// The number in the text, or 0 when it holds none.
        /// </summary>
        public static int String2Int(string text)
        {
            int number;
            if (text != null && int.TryParse(text.Trim(), out number))
                return number;
            return 0;
        }

        public static bool IsUserAdmin()
        {
            try
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Free bytes of the drive named by the first character of a path: a drive letter on
        /// Windows, "/" on Unix. -1 when it can't be measured.
        /// </summary>
        public static long GetLocalDriveTotalFreeSpace(string drive)
        {
            return GetLocalDriveTotalFreeSpace(drive, null);
        }

        /// <summary>
        /// As above, and writes what was measured, or the error, to the log file.
        /// </summary>
        public static long GetLocalDriveTotalFreeSpace(string drive, string logFile)
        {
            string log;
            long freeSpace = -1;
            try
            {
                freeSpace = new DriveInfo(drive).TotalFreeSpace;
                log = "free space of drive " + drive + ": " + freeSpace;
            }
            catch (Exception ex)
            {
                log = "free space of drive " + drive + " not measured: " + ex.Message;
            }

            if (!string.IsNullOrWhiteSpace(logFile))
            {
                try
                {
                    File.AppendAllText(logFile, log + Environment.NewLine);
                }
                catch
                {
                }
            }
            return freeSpace;
        }

        /// <summary>
        /// Whether the folder can be created (if missing) and a file written in it.
        /// </summary>
        public static bool HasDirectoryWritePermission(string folder)
        {
            if (string.IsNullOrWhiteSpace(folder))
                return false;
            try
            {
                Directory.CreateDirectory(folder);
                string probe = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(probe, "");
                File.Delete(probe);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs a program and gives its exit code (0 when not waited for); -1 when it could not
        /// run, -2 when it did not end within the time-out.
        /// </summary>
        public static int StartProcess(string exe, string arguments, bool wait, int timeoutMs)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(Path.GetFullPath(exe), arguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                using (Process process = Process.Start(info))
                {
                    if (!wait)
                        return 0;
                    if (!process.WaitForExit(timeoutMs))
                        return -2;
                    return process.ExitCode;
                }
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Runs a console program hidden and waits for it up to the time-out.
        /// </summary>
        public static int StartExeInCmd(string exe, string arguments, int timeoutMs)
        {
            return StartProcess(exe, arguments, true, timeoutMs);
        }

        /// <summary>
        /// Writes a Windows shortcut (.lnk, MS-SHLLINK) to target at lnkPath, without COM: the
        /// header, a LinkInfo with the local path and the working directory.
        /// </summary>
        public static void CreateShortcut(string target, string lnkPath)
        {
            const int HasLinkInfo = 0x02, HasWorkingDir = 0x10, IsUnicode = 0x80;
            byte[] path = Encoding.Default.GetBytes(target + "\0");

            using (MemoryStream memory = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(memory))
            {
                // ShellLinkHeader
                writer.Write(0x4C);
                writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                writer.Write(HasLinkInfo | HasWorkingDir | IsUnicode);
                writer.Write(0x20);                 // FILE_ATTRIBUTE_ARCHIVE
                writer.Write(new byte[24]);         // creation, access and write time
                writer.Write(0);                    // file size
                writer.Write(0);                    // icon index
                writer.Write(1);                    // SW_SHOWNORMAL
                writer.Write(new byte[12]);         // hot key and reserved

                // LinkInfo: header (28), VolumeID (17), LocalBasePath, CommonPathSuffix
                const int headerSize = 0x1C, volumeIdSize = 0x11;
                writer.Write(headerSize + volumeIdSize + path.Length + 1);
                writer.Write(headerSize);
                writer.Write(1);                    // VolumeIDAndLocalBasePath
                writer.Write(headerSize);           // VolumeIDOffset
                writer.Write(headerSize + volumeIdSize);               // LocalBasePathOffset
                writer.Write(0);                    // CommonNetworkRelativeLinkOffset
                writer.Write(headerSize + volumeIdSize + path.Length); // CommonPathSuffixOffset
                writer.Write(volumeIdSize);
                writer.Write(3);                    // DRIVE_FIXED
                writer.Write(0);                    // drive serial number
                writer.Write(0x10);                 // VolumeLabelOffset
                writer.Write((byte)0);              // empty volume label
                writer.Write(path);
                writer.Write((byte)0);              // empty common path suffix

                // StringData: WORKING_DIR
                string workingDir = Path.GetDirectoryName(target) ?? "";
                writer.Write((ushort)workingDir.Length);
                writer.Write(Encoding.Unicode.GetBytes(workingDir));

                writer.Write(0);                    // TerminalBlock
                writer.Flush();

                string folder = Path.GetDirectoryName(lnkPath);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                File.WriteAllBytes(lnkPath, memory.ToArray());
            }
        }
    }
}
