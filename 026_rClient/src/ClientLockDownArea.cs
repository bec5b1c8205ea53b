// rClient's client lock areas: the 1-based flag positions of Preferences.LockFeature, in the order of the lock
// check boxes of frmpreferences (frmpreferencescopy.cs chkboxarrays, LoadLocks) that Common.Switch reads.
namespace rClient
{
    public class ClientLockDownArea
    {
        public const int cChangeSchedule = 1;
        public const int cChangeGlobalFilter = 2;
        public const int cCreateNewBackupSet = 3;
        public const int cChangeSetOptions = 4;
        public const int cLockSelectionOption = 5;
        public const int cRestoreSelected = 6;
        public const int cChangeSetting = 7;
        public const int cRunSchedule = 8;
        public const int cRunNow = 9;
        public const int ccLocalView = 10;
        public const int ccLocalRestore = 11;
        public const int cChangeKey = 12;
        public const int cchangeREK = 13;
        public const int cchangeDisableBackupSet = 18;
    }
}
