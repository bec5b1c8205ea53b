// Schedule - a cloud box ticked: Cloud Backup Options opened on the cloud the box names (Global.CLOUD_SELECTED_INDEX,
// a CLOUD_TYPE). Saving its keys marks that cloud in the set's location flags (Global.stCloudBackupLocation, one
// "0"/"1" a CLOUD_TYPE), Cancel clears it (a box unticked stays off), and Cloud_Activated reads them back into the boxes.
// The Map Drive box's choice is Global.bCloudServe (BackupLocation's cloud services place, the folder saved as CSPath),
// not a cloud flag.
using System;
using System.Windows.Forms;

namespace rClient
{
    public class frmCloudLocations : frmBackupLocations
    {
        public frmCloudLocations() : base("CloudBackupOption")
        {
            int i = Array.IndexOf(Types, (CLOUD_TYPE)Global.CLOUD_SELECTED_INDEX);
            if (i >= 0) cmbCloud.SelectedIndex = i;
            FormClosed += (s, e) =>
            {
                if (Types[cmbCloud.SelectedIndex] == CLOUD_TYPE.MAP_DRIVE)
                {
                    Global.bCloudServe = DialogResult == DialogResult.OK;
                    return;
                }
                char[] flags = Global.stCloudBackupLocation.PadRight(30, '0').ToCharArray();
                flags[(int)Types[cmbCloud.SelectedIndex]] = DialogResult == DialogResult.OK ? '1' : '0';
                Global.stCloudBackupLocation = new string(flags);
            };
        }
    }
}
