namespace System.Management.HyperV
{
    using System;

    /// <summary />
    public enum JobState : ushort
    {
        /// <summary />
        New = 2,

        /// <summary />
        Starting = 3,

        /// <summary />
        Running = 4,

        /// <summary />
        Suspended = 5,

        /// <summary />
        ShuttingDown = 6,

        /// <summary />
        Completed = 7,

        /// <summary />
        Terminated = 8,

        /// <summary />
        Killed = 9,

        /// <summary />
        Exception = 10,

        /// <summary />
        /// The running state of the job is in service state.
        Service = 11
    }
}
