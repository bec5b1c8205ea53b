namespace System.Management.HyperV
{
    using System;

    /// <summary />
    public enum ReturnCode : uint
    {
        /// <summary>
        /// 0 = Completed with No Error
        /// </summary>
        Completed = 0,

        /// <summary>
        /// 4096 (0x1000) = Job Started
        /// </summary>
        Started = 4096,

        /// <summary>
        /// 32768 (0x8000)= Failed
        /// </summary>
        Failed = 32768,

        /// <summary>
        /// 32769 (0x8001)= Access Denied
        /// </summary>
        AccessDenied = 32769,

        /// <summary>
        /// 32770 (0x8002)= Not Supported
        /// </summary>
        NotSupported = 32770,

        /// <summary>
        /// 32771 (0x8003)= Status is Unknown
        /// </summary>
        Unknown = 32771,

        /// <summary>
        /// 32772 (0x8004)= Timeout
        /// </summary>
        Timeout = 32772,

        /// <summary>
        /// 32773 (0x8005)= Invalid Parameter
        /// </summary>
        InvalidParameter = 32773,

        /// <summary>
        /// 32774 (0x8006)= System is in Use
        /// </summary>
        SystemInUser = 32774,

        /// <summary>
        /// 32775 (0x8007)= Invalid State for this Operation
        /// </summary>
        InvalidState = 32775,

        /// <summary>
        /// 32776 (0x8008)= Incorrect Data Type
        /// </summary>
        IncorrectDataType = 32776,

        /// <summary>
        /// 32777 (0x8009)= System is Not Available
        /// </summary>
        SystemNotAvailable = 32777,

        /// <summary>
        /// 32778 (0x800A)= Out of Memory
        /// </summary>
        OutofMemory = 32778
    }
}
