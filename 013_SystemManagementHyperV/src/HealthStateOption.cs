namespace System.Management.HyperV
{
    /// <summary />
    public enum HealthStateOption : ushort
    {
        /// <summary />
        Unknown = 0,

        /// <summary />
        /// The element is functioning normally
        OK = 5,

        /// <summary />
        /// The element is in working order and performance is above nominal range, but below OK. 
        /// Examples are: a network connection is losing packets, excessive bad block processing 
        /// by a disk controller or a cable with crimped wires
        DegradedOrWarning = 10,

        /// <summary />
        MinorFailure = 15,

        /// <summary />
        MajorFailure = 20,

        /// <summary />
        CriticalFailure = 25,

        /// <summary />
        NonRecoverableError = 30

    }
}
