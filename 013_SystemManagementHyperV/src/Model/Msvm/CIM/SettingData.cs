namespace System.Management.HyperV.Model.Msvm.CIM
{
    public abstract class SettingData
        : ManagedElement
    {
        /// <summary>
        /// Wraps an existing WMI setting object; derived classes supply the object and read its
        /// properties through it.
        /// </summary>
        protected internal SettingData(ManagementObject wmiInstance) : base(wmiInstance) { }

        /// <summary>
        /// Within the scope of the instantiating Namespace, InstanceID opaquely 
        /// and uniquely identifies an instance of this class. In order to ensure uniqueness 
        /// within the NameSpace, the value of InstanceID SHOULD be constructed using 
        /// the following 'preferred' algorithm: &lt;OrgID&gt;:&lt;LocalID&gt; Where &lt;OrgID&gt; and 
        /// &lt;LocalID&gt; are separated by a colon ':', and where &lt;OrgID&gt; MUST include 
        /// a copyrighted, trademarked or otherwise unique name that is owned by the 
        /// business entity creating/defining the InstanceID, or is a registered
        /// ID that is assigned to the business entity by a recognized global
        /// authority. This is because, in a distributed environment, 
        /// other implementations of the same class might be supplied by 
        /// different vendors. (This is the preferred mechanism for generating
        /// and assigning unique IDs.) If an ID using this algorithm cannot 
        /// be constructed, the &lt;OrgID&gt; field MUST be set to 'Generated'. 
        /// The &lt;LocalID&gt; portion of the algorithm is chosen by the vendor. 
        /// Where this algorithm is not followed, a vendor MUST ensure that 
        /// the generated ID is not duplicated within the Namespace. 
        /// Therefore, if the &lt;OrgID&gt; is set to 'Generated', part of the 
        /// &lt;LocalID&gt; MUST contain a &lt;VendorID&gt; string, which could be, 
        /// for example, the stock ticker symbol of the vendor company. 
        /// For examples of the preferred algorithm, see the property 
        /// descriptions of the individual subclasses.
        /// </summary>
        public string InstanceID
        {
            get
            {
                // The as cast yields null rather than throwing when InstanceID is missing or not a
                // string.
                return this._dmo.InstanceID as string;
            }
        }
    }
}
