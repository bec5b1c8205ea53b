// Threat Analysis (Options menu and the blinking error icon): the open ErrorHandling rows the main window read
// (frmRbclient.lstErrorHandling_Info); Mark Fixed sets the selected ones fixed.
using System;
using System.Linq;
using System.Windows.Forms;

namespace rClient
{
    public class frmThreats : rbDialog
    {
        public ListView lvwThreats;
        private Button btnFixed;
        private Button btnClose;

        public frmThreats() : base("Threats", "lblHeader", "Threat Analysis", 650, 300)
        {
            // Check boxes mark the rows Mark Fixed acts on; selecting a row alone does not count.
            lvwThreats = new ListView { View = View.Details, FullRowSelect = true, CheckBoxes = true, Font = colors.FONT_INPUT_CONTROLS };
            lvwThreats.SetBounds(10, 10, 624, 230);
            // Each triple holds the translation key, the default header text and the width in
            // pixels.
            foreach (string[] c in new[] { new[] { "colDate", "Date", "130" }, new[] { "colSet", "Backup Set", "120" }, new[] { "colError", "Error", "300" }, new[] { "colCode", "Code", "70" } })
                lvwThreats.Columns.Add(T("Threats", c[0], c[1]), int.Parse(c[2]));
            // Each item's Tag keeps its ErrorHandling_Info, so Mark Fixed can reach the database
            // ID and remove the entry from the shared list.
            foreach (ErrorHandling_Info i in frmRbclient.lstErrorHandling_Info)
                lvwThreats.Items.Add(new ListViewItem(new[] { i.DateStamp.ToString(), i.Name, i.ErrorMsg, i.ErrorCode }) { Tag = i });
            pnlMain.Controls.Add(lvwThreats);
            btnFixed = AddButton(T("Threats", "btnFixed", "Mark Fixed"), 384, 252, btnFixed_Click);
            btnClose = AddButton(T("Threats", "btnClose", "Close"), 514, 252, (s, e) => Close());
        }

        private void btnFixed_Click(object sender, EventArgs e)
        {
            // The checked items are copied to a list first, because removing items from the
            // ListView while iterating CheckedItems would change that collection.
            foreach (ListViewItem item in lvwThreats.CheckedItems.Cast<ListViewItem>().ToList())
            {
                ErrorHandling_Info i = (ErrorHandling_Info)item.Tag;
                // Each entry is set Fixed in the database, then dropped from the shared list and
                // from the view.
                DBModule.Execute("UPDATE [ErrorHandling] SET [Status] = @p0 WHERE [ID] = @p1", (int)ErrHandlingStatus.Fixed, i.ID);
                frmRbclient.lstErrorHandling_Info.Remove(i);
                lvwThreats.Items.Remove(item);
            }
            // The flag follows the shared list and becomes false once the last open entry is
            // fixed.
            Global.EH_DATA_EXIST = frmRbclient.lstErrorHandling_Info.Count > 0;
        }
    }
}
