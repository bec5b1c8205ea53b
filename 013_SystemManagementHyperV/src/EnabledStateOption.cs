namespace System.Management.HyperV
{
    /// <summary />
    public enum EnabledStateOption : ushort
    {
        /// <summary />
        Unknown = 0,

        /// <summary />
        Other = 1,

        /// <summary />
        Enabled = 2,

        /// <summary />
        Disabled = 3,

        /// <summary />
        ShuttingDown = 4,

        /// <summary />
        NotApplicable = 5,

        /// <summary />
        EnabledButOffline = 6,

        /// <summary />
        InTest = 7,

        /// <summary />
        Deferred = 8,

        /// <summary />
        Quiesce = 9,

        /// <summary />
        Starting = 10
    }
}
