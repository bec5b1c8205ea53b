using System.Windows.Forms;

namespace garleRix
{
    public partial class frmEncryptionKey : Form
    {
        /// <summary>
        /// Registry subkey paths; none includes a hive.
        /// </summary>
        private const string REMOTE_BACKUP_SETTINGS = @"Quantum Tech, Inc.\Remote Backup\Settings";
        private const string RBS_SERVER_UTILITY = @"Quantum Tech, Inc.\RBSServer\Utility";
        private const string RBS_SERVER_SETTINGS = @"Quantum Tech, Inc.\RBSServer\Settings";
    }
}
