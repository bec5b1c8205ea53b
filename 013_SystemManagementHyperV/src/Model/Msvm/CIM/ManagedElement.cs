/*
 * Wraps a WMI ManagementObject for subclasses. The constructor builds a DynamicManagementObject
 * around it, and each property reads the WMI property of the same name, system properties
 * included, through that wrapper on every access.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Management;

namespace System.Management.HyperV.Model.Msvm.CIM
{
    public abstract class ManagedElement
    {
        protected internal dynamic _dmo;

        [Obsolete]
        protected ManagementObject WmiInstance;

        protected ManagedElement(ManagementObject wmiInstance)
        {
            // Kept alongside the wrapper, and both refer to one instance.
            WmiInstance = wmiInstance;
            _dmo = new DynamicManagementObject(wmiInstance);
        }

        /// <summary>
        /// 'as string' yields null, not an exception, for a missing or non-string value.
        /// </summary>
        public string ElementName => _dmo.ElementName as string;

        public string Description => _dmo.Description as string;

        public string Caption => _dmo.Caption as string;

        protected internal string __CLASS => _dmo.__CLASS as string;

        protected internal string[] __DERIVATION => _dmo.__DERIVATION as string[];

        protected internal string __DYNASTY => _dmo.__DYNASTY as string;

        /// <summary>
        /// This cast throws RuntimeBinderException when the value is null.
        /// </summary>
        protected internal int __GENUS => (int)_dmo.__GENUS;

        protected internal string __NAMESPACE => _dmo.__NAMESPACE as string;

        protected internal string __PATH => _dmo.__PATH as string;

        protected internal int __PROPERTY_COUNT => (int)_dmo.__PROPERTY_COUNT;

        protected internal string __RELPATH => _dmo.__RELPATH as string;

        protected internal string __SERVER => _dmo.__SERVER as string;

        protected internal string __SUPERCLASS => _dmo.__SUPERCLASS as string;
    }
}
