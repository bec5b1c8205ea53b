using System;

namespace lorlanix
{
    /// <summary>
    /// Raised once an attempt knows whether the server resumes (answers a range with 206).
    /// </summary>
    public class DownloadStatusChangedEventArgs : EventArgs
    {
        public DownloadStatusChangedEventArgs(bool resumeSupported)
        {
            ResumeSupported = resumeSupported;
        }

        public bool ResumeSupported { get; private set; }
    }

    /// <summary>
    /// Bytes on disk so far, the expected total, and the speed in bytes per second.
    /// </summary>
    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public DownloadProgressChangedEventArgs(long bytesReceived, long totalBytesToReceive, long speed)
        {
            BytesReceived = bytesReceived;
            TotalBytesToReceive = totalBytesToReceive;
            Speed = speed;
        }

        public long BytesReceived { get; private set; }
        public long TotalBytesToReceive { get; private set; }
        public long Speed { get; private set; }
    }
}
