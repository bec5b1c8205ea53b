namespace System.Management
{
    using System;
    using System.Dynamic;
    using System.Linq;
    using System.Management.HyperV;

    /// <summary>
    /// Provides a specialized abstraction of the System.Management.ManagementObject type
    /// that provides access to encapsulated properties by using the name of the property
    /// via the dynamic language runtime.
    /// </summary>
    internal sealed class DynamicManagementObject : DynamicObject
    {
        private ManagementObject theManagementObject;

        public DynamicManagementObject(ManagementObject targetManagementObject)
        {
            this.theManagementObject = targetManagementObject;
        }

        /// <summary>
        /// Provides the implementation for operations that get member values.
        /// Classes derived from the DynamicObject class can override this method
        /// to specify dynamic behavior for operations such as getting a value for a property.
        /// </summary>
        /// <param name="binder">
        /// Provides information about the object that called the dynamic operation. The binder.Name
        /// getter or the binder.IgnoreCase getter is the name of the member on which
        /// the dynamic operation is performed. For example, for the Console.WriteLine(sampleObject.SampleProperty)
        /// statement, where sampleObject is an instance of the class derived from the
        /// DynamicObject class, binder.Name returns "SampleProperty". The binder.IgnoreCase
        /// getter specifies whether member names are case-sensitive.
        /// </param>
        /// <param name="result">The result of the get operation. For example, if the TryGetMember
        /// method is called for a property, you can assign the property value to
        /// result.</param>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // A missing property throws from the indexer; returning false then lets the runtime
            // binder raise its own member-not-found error.
            try
            {
                var property = theManagementObject.Properties[binder.Name];
                result = property.Value;
                return true;
            }
            catch
            {
                result = null;
                return false;
            }
        }

        /// <summary>
        /// Provides the implementation for operations that invoke a member.
        /// Classes derived from the DynamicObject class can override this method
        /// to specify dynamic behavior for operations such as calling a method.
        /// </summary>
        /// <param name="binder">Provides information about the dynamic operation. The binder.Name
        /// getter or the binder.IgnoreCase getter is the name of the member on which
        /// the dynamic operation is performed. For example, for the statement sampleObject.SampleMethod(100),
        /// where sampleObject is an instance of the class derived from the DynamicObject
        /// class, binder.Name returns "SampleMethod". The binder.IgnoreCase getter specifies
        /// whether the member name is case-sensitive.</param>
        /// <param name="args">The arguments that are passed to the object member during the invoke operation.
        /// For example, for the statement sampleObject.SampleMethod(100), where sampleObject
        /// is derived from the DynamicObject class, args[0] is equal to 100.</param>
        /// <param name="result">The result of the member invocation.</param>
        /// <returns>
        /// True if the operation is successful; otherwise, false. If this method returns false,
        /// the run-time binder of the language determines the behavior. (In most cases,
        /// a language-specific run-time exception is thrown.)
        /// </returns>
        public override Boolean TryInvokeMember(InvokeMemberBinder binder, Object[] args, out Object result)
        {
            // Argument order must follow the order of the method's in-parameter properties, since
            // they are filled by position.
            var parameters = theManagementObject.GetMethodParameters(binder.Name);
            int index = 0;
            foreach (var arg in parameters.Properties)
            {
                // Throws IndexOutOfRangeException when fewer arguments are passed than the method
                // has in-parameters; extra arguments are ignored.
                arg.Value = args[index];
                index++;
            }

            // The one-second timeout covers only the call itself; long operations report
            // ReturnCode Started and carry on as a job.
            var invokeResult = theManagementObject.InvokeMethod(binder.Name, parameters, new InvokeMethodOptions { Timeout = TimeSpan.FromSeconds(1) });
            // The Job output, where the method declares one and it is set, is a WMI object path
            // string, turned back into a live object here; otherwise Job stays null.
            result = new HyperV.InvokeResult 
            {
                ReturnCode = (ReturnCode)invokeResult["ReturnValue"],
                Job = invokeResult.Properties.Cast<PropertyData>().FirstOrDefault(p => p.Name == "Job")?.Value is string jobPath ? new Job(new ManagementObject(jobPath)) : null,
                OutParameters = invokeResult.Properties
            };
            // Always true once the call returns, so WMI errors show only in ReturnCode or as
            // thrown exceptions.
            return true;
        }

    }
}
