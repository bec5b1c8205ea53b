// Stand-in for VssLibrary.Session, the 32-bit VSS writer backup session of 014 and 029. Windows VSS (writers,
// shadow copies) does not exist here: a writer backup copies the writer's files (stubs/Vss/Writers.cs); a cancel ends
// a running session.
using System;

namespace VssLibrary
{
    public class Session : VssStandIn.WriterSession
    {
        public void CancelBackup()
        {
            if (isBackupRunning) sError = "Backup cancelled";
            isBackupRunning = false;
        }
    }
}
