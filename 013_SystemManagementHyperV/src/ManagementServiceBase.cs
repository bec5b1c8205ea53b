/*
 * Wraps the single Hyper-V WMI service object of a given class in root\virtualization\v2, and the
 * constructor binds to it. Subclasses pass filled-in parameter objects to InvokeMethod. The
 * two-argument form makes the raw call and packs the return code, any Job and the output
 * parameters into an InvokeResult. The three-argument form can then wait on that job and turn
 * failures into HyperVException. The remaining methods read method metadata from the class
 * definition or dump objects in DEBUG builds.
 */
using System.Diagnostics;
using System.Linq;

namespace System.Management.HyperV
{
    public abstract class ManagementServiceBase
        : IDisposable
    {
        protected const string WmiNamespace = @"root\virtualization\v2";
        /// <summary>
        /// Builds a fresh path on each read from the namespace and the class name stored by the
        /// constructor.
        /// </summary>
        protected ManagementPath WmiPath
        {
            get
            {
                return
                    new ManagementPath
                    {
                        NamespacePath = ManagementServiceBase.WmiNamespace,
                        ClassName = _WmiClassName
                    };
            }
        }

        protected ManagementObject ManagementServiceInstance
        {
            get { return _ManagementServiceInstance; }
        }

        /// <summary>
        /// The class name must be stored before WmiPath is read, since WmiPath uses it. The count
        /// check is only a debug assertion: with several instances the first is used, and with none
        /// First throws InvalidOperationException.
        /// </summary>
        protected ManagementServiceBase(string wmiClassName)
        {
            _WmiClassName = wmiClassName;
            using (var mc = new ManagementClass(WmiPath))
            {
                var msc = mc.GetInstances();
                Debug.Assert(msc.Count == 1, "Expecting only one instance of a ManagementService to be returned.");
                _ManagementServiceInstance = msc.OfType<ManagementObject>().First();
            }
        }

        /// <summary>
        /// Releases the bound service instance that every InvokeMethod call goes through.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (ManagementServiceInstance != null)
                {
                    ManagementServiceInstance.Dispose();
                }
            }
            finally
            {
                GC.SuppressFinalize(this);
            }
        }

        private readonly string _WmiClassName = null;
        private readonly ManagementObject _ManagementServiceInstance = null;
        /// <summary>
        /// Call timeout in seconds. It is read each time options are built, so a subclass that
        /// changes it affects later calls; the default 30 gives a 30-second TimeSpan.
        /// </summary>
        protected int Timeout = 30;

        private ManagementServiceBase() { Dispose(); }

        private InvokeMethodOptions _InvokeMethodOptions
        {
            get
            {
                return new InvokeMethodOptions()
                {
                    Timeout = TimeSpan.FromSeconds(Timeout)
                };
            }
        }

        /// <summary>
        /// With waitForCompleted false, this returns the raw call's result. Otherwise a Completed
        /// return code returns at once, and any other code needs a Job. The job is waited on
        /// through its Starting and Running states and must then end Completed. If not, a
        /// HyperVException is thrown, carrying the job's ErrorDescription when the job ended in
        /// Exception.
        /// </summary>
        internal InvokeResult InvokeMethod(string methodName, ManagementBaseObject inParams, bool waitForCompleted)
        {
            var result = InvokeMethod(methodName, inParams);

            if (!waitForCompleted) { return result; }
            if (result.ReturnCode == ReturnCode.Completed) { return result; }

            if (result.Job == null)
            {
                throw new HyperVException("ReturnCode != Completed but also no Job returned! ReturnCode == " + result.ReturnCode);
            }

            result.Job.WaitOn(JobState.Starting, JobState.Running);

            if (result.Job.State == JobState.Completed)
            {
                return result;
            }
            else if (result.Job.State == JobState.Exception)
            {
                throw new HyperVException(result.Job);
            }
            var message = "Job State did not transition to 'Completed' from 'Starting' or 'Running'. Encountered state: " + result.Job.State;
            throw new HyperVException(message);
        }

        internal InvokeResult InvokeMethod(string methodName, ManagementBaseObject inParams)
        {
            var result = new InvokeResult();

            // Uses the per-call timeout options. The returned object holds ReturnValue alongside
            // the method's output parameters.
            var outParams = this.ManagementServiceInstance.InvokeMethod(methodName, inParams, _InvokeMethodOptions);
            DebugDumpProperties(outParams);

            // Checks that a Job property exists before indexing it, so methods without one do not
            // fail on the lookup. Its value is an object path string, which binds the job's
            // ManagementObject.
            if (outParams.Properties.OfType<PropertyData>().Select(pd => pd.Name).Contains("Job")
                && outParams.Properties["Job"].Value != null)
            {
                result.Job = new Job(new ManagementObject(outParams.Properties["Job"].Value.ToString()));
                DebugDumpRelated(result.Job.RawJob);
            } 
            
            result.ReturnCode = (ReturnCode) outParams.Properties["ReturnValue"].Value;

            if (outParams.Properties.Count > 0)
            {
                result.OutParameters = outParams.Properties;
            }

            return result;
        }

        /// <summary>
        /// Reads method names from the class definition rather than the bound instance, creating a
        /// new ManagementClass per call.
        /// </summary>
        public string[] GetMethodNames()
        {
            using (var mc = new ManagementClass(this.WmiPath))
            {
                return
                (
                    from MethodData src in mc.Methods
                    select src.Name
                ).ToArray();
            }
        }

        /// <summary>
        /// First throws InvalidOperationException when the class has no method named methodName,
        /// and an empty array is returned when the method takes no input parameters.
        /// GetMethodReturnValues follows the same rules for output parameters.
        /// </summary>
        public string[] GetMethodParameters(string methodName)
        {
            using (var mc = new ManagementClass(this.WmiPath))
            {
                MethodData m = mc.Methods.OfType<MethodData>().Where(md => md.Name == methodName).First();
                if (m.InParameters != null)
                {
                    return
                    (
                        from PropertyData pd in m.InParameters.Properties
                        select pd.Name
                    ).ToArray();
                }

                return new string[] { };
            }
        }

        public string[] GetMethodReturnValues(string methodName)
        {
            using (var mc = new ManagementClass(this.WmiPath))
            {
                MethodData m = mc.Methods.OfType<MethodData>().Where(md => md.Name == methodName).First();
                if (m.OutParameters != null)
                {
                    return
                    (
                        from PropertyData pd in m.OutParameters.Properties
                        select pd.Name
                    ).ToArray();
                }

                return new string[] { };
            }
        }

        /// <summary>
        /// Conditional on DEBUG, so calls and their argument evaluation vanish from other builds.
        /// Indent and Unindent each run twice, so the debug indent level ends where it started.
        /// </summary>
        [Conditional("DEBUG")]
        public void DebugDumpProperties(ManagementBaseObject mo)
        {
            Debug.WriteLine(string.Format("ManagementBaseObject ClassPath: {0}", mo.ClassPath.Path));
            Debug.Indent();
            foreach (PropertyData p in mo.Properties)
            {
                Debug.WriteLine(string.Format("Property Name: {0}, Value: '{1}'", p.Name, p.Value));
            }
            Debug.Indent();
            Debug.WriteLine(string.Empty.PadRight(50, '-'));
            Debug.WriteLine(mo.GetText(TextFormat.Mof));
            Debug.WriteLine(string.Empty.PadRight(50, '-'));
            Debug.Unindent();
            Debug.Unindent();
        }

        /// <summary>
        /// Walks two levels of associations: for each object related to the job, it writes the MOF
        /// text of every object related to that one.
        /// </summary>
        [Conditional("DEBUG")]
        private void DebugDumpRelated(ManagementObject managementObject)
        {
            foreach (ManagementObject associatedObject in managementObject.GetRelated())
            {
                Debug.Indent();
                Debug.WriteLine("Class Path: " + associatedObject.ClassPath.Path);
                foreach (ManagementObject aa in associatedObject.GetRelated())
                {
                    Debug.WriteLine("Class Path: " + aa.ClassPath.Path);
                    Debug.WriteLine(string.Empty.PadRight(50, '-'));
                    Debug.WriteLine(aa.GetText(TextFormat.Mof));
                    Debug.WriteLine(string.Empty.PadRight(50, '-'));
                }
                Debug.Unindent();
            }
        }
    }
}
