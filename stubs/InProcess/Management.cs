// Stand-in for System.Management (WMI), a Windows service that Mono lacks: only what
// src/EvsaZa/WMI.cs calls. It answers the three hardware identifier queries from this machine's own
// /proc/cpuinfo and /sys/class/dmi/id, read each time; where the machine has no such identifier it
// returns no object, as WMI does, and a query it does not know throws, as WMI does.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementBaseObject
    {
        readonly string property, value;

        internal ManagementBaseObject(string property, string value)
        {
            this.property = property;
            this.value = value;
        }

        public object this[string propertyName]
        {
            get
            {
                if (!string.Equals(propertyName, property, StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("Not found", "propertyName");
                return value;
            }
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        // The fields that identify a processor: x86, then Arm.
        static readonly string[] processorFields = { "vendor_id", "cpu family", "model", "stepping",
            "CPU implementer", "CPU architecture", "CPU variant", "CPU part", "CPU revision" };

        readonly string wmiClass, property;

        /// <summary>
        /// query: SELECT property FROM class
        /// </summary>
        public ManagementObjectSearcher(string query)
        {
            Match match = Regex.Match(query, @"^\s*SELECT\s+(\w+)\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new ArgumentException("Invalid query", "query");
            property = match.Groups[1].Value;
            wmiClass = match.Groups[2].Value;
        }

        public IEnumerable<ManagementBaseObject> Get()
        {
            string value;
            switch ((wmiClass + "." + property).ToLowerInvariant())
            {
                case "win32_processor.processorid":
                    value = ProcessorId();
                    break;
                case "win32_baseboard.serialnumber":
                    value = ReadDmi("board_serial");
                    break;
                case "win32_bios.serialnumber":
                    value = ReadDmi("product_serial");
                    break;
                default:
                    throw new ArgumentException("Invalid class or property: " + wmiClass + "." + property);
            }
            return value == null ? new ManagementBaseObject[0] : new[] { new ManagementBaseObject(property, value) };
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The identifying fields of the first processor, in the order of /proc/cpuinfo.
        /// </summary>
        static string ProcessorId()
        {
            var values = new List<string>();
            foreach (string line in File.ReadLines("/proc/cpuinfo").TakeWhile(l => l.Trim().Length > 0))
            {
                string[] pair = line.Split(new[] { ':' }, 2);
                if (pair.Length == 2 && processorFields.Contains(pair[0].Trim()))
                    values.Add(pair[1].Trim());
            }
            return values.Count > 0 ? string.Join("-", values) : null;
        }

        /// <summary>
        /// Null where the machine has no such file, or only root may read it.
        /// </summary>
        static string ReadDmi(string name)
        {
            try
            {
                return File.ReadAllText("/sys/class/dmi/id/" + name).Trim();
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
