// Stand-in for WMI, which Mono does not provide. It answers one class, Win32_PerfFormattedData_PerfProc_Process
// (Name, IDProcess, PercentProcessorTime, WorkingSet), from this machine's processes, for the queries Zalrovel's
// resource monitor sends ("select <properties> from <class> [where IDProcess=<id>]"). Built as its own assembly, so the
// programs that use the framework's System.Management for other classes keep it.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>Runs the query: processor time is measured over a quarter second, as the formatted counters give it
        /// for their last interval (the sum over all processors, so it can pass 100).</summary>
        public ManagementObjectCollection Get()
        {
            Match m = Regex.Match(queryString, @"^\s*select\s+.+?\s+from\s+(\w+)(?:\s+where\s+IDProcess\s*=\s*(\d+))?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success || !m.Groups[1].Value.Equals("Win32_PerfFormattedData_PerfProc_Process", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Invalid query: " + queryString);
            Process[] processes = m.Groups[2].Success
                ? Process.GetProcesses().Where(p => p.Id == int.Parse(m.Groups[2].Value)).ToArray()
                : Process.GetProcesses();
            Dictionary<int, TimeSpan> before = processes.ToDictionary(p => p.Id, CpuTime);
            Stopwatch watch = Stopwatch.StartNew();
            Thread.Sleep(250);
            var rows = new List<ManagementObject>();
            var seen = new Dictionary<string, int>();   // as in the performance counters, a repeated name gets #1, #2...
            foreach (Process p in processes.OrderBy(p => p.Id))
            {
                double percent = (CpuTime(p) - before[p.Id]).TotalMilliseconds * 100 / watch.Elapsed.TotalMilliseconds;
                try
                {
                    rows.Add(new ManagementObject(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                    {
                        { "Name", InstanceName(p.ProcessName, seen) },
                        { "IDProcess", (uint)p.Id },
                        { "PercentProcessorTime", (ulong)Math.Max(0, Math.Round(percent)) },
                        { "WorkingSet", (ulong)p.WorkingSet64 },
                    }));
                }
                catch (InvalidOperationException) { }   // ended while measured
            }
            return new ManagementObjectCollection(rows);
        }

        private static string InstanceName(string name, Dictionary<string, int> seen)
        {
            seen.TryGetValue(name, out int count);
            seen[name] = count + 1;
            return count == 0 ? name : name + "#" + count;
        }

        private static TimeSpan CpuTime(Process p)
        {
            try { p.Refresh(); return p.TotalProcessorTime; }
            catch (Exception) { return TimeSpan.Zero; }   // ended, or not readable
        }

        public void Dispose() { }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> rows;

        internal ManagementObjectCollection(List<ManagementObject> rows) { this.rows = rows; }

        public IEnumerator GetEnumerator() => rows.GetEnumerator();
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties) { this.properties = properties; }

        public object this[string propertyName] => properties[propertyName];
    }
}
