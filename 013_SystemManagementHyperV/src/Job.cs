/*
 * Wraps a WMI job object and re-reads it from WMI on every State or PercentComplete access, so
 * each read reflects live progress. WaitOn polls State every 100 ms, and Dispose and the finalizer
 * share one release path.
 */
using System.Linq;
using System.Management;
using System.Threading;

namespace System.Management.HyperV
{
	public sealed class Job : IDisposable
	{
		private readonly ManagementObject _TheJob;

		public Job(ManagementObject job)
		{
			_TheJob = job;
		}

		internal ManagementObject RawJob
		{
			get { return _TheJob; }
		}

		public JobState State
		{
			get
			{
				_TheJob.Get();
				return (JobState)_TheJob.Properties["JobState"].Value;
			}
		}

		public decimal PercentComplete
		{
			get
			{
				_TheJob.Get();
				// Parsing the value's string form lets any numeric property type become a decimal.
				return System.Decimal.Parse(_TheJob.Properties["PercentComplete"].Value.ToString());
			}
		}

		internal void WaitOn(params JobState[] jobStates)
		{
			// With no states given this returns at once; there is no timeout.
			while (jobStates.Contains(State))
			{
				Thread.Sleep(100);
			}
		}

		public void Dispose()
		{
			try
			{
				if (_TheJob != null)
				{
					_TheJob.Dispose();
				}
			}
			finally
			{
				GC.SuppressFinalize(this);
			}
		}

		~Job()
		{
			Dispose();
		}
	}
}
