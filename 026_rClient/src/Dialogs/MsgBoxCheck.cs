// The Yes/No question with a check box that the schedule dialog asks before it keeps the copy-to-disk folder; the
// box's state is left in Global.drCheck. Closed with X it answers the default result it was given.
using System.Windows.Forms;

namespace rClient
{
    public class MsgBoxCheck : rbDialog
    {
        private Label lblMessage;
        private CheckBox chkCheck;

        public MsgBoxCheck() : base("MsgBoxCheck", "lblHeader", "", 450, 170)
        {
            lblMessage = AddLabel("", 20, 15, 410, 70);
            chkCheck = new CheckBox { Font = colors.FONT_LABEL, BackColor = colors.BACK_COLOR_WHITE };
            chkCheck.SetBounds(20, 90, 300, 22);
            pnlMain.Controls.Add(chkCheck);
        }

        public DialogResult Show(DialogResult dflt, string sTitle, string sText, string sCheck, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            lblHeader.Text = Global.ProductName + " - " + sTitle;
            lblMessage.Text = sText;
            chkCheck.Text = sCheck;
            DialogResult = dflt;
            bool bYesNo = buttons == MessageBoxButtons.YesNo;
            AddButton(T("MsgBoxCheck", bYesNo ? "btnYes" : "btnOK", bYesNo ? "Yes" : "OK"), 180, 125, (s, e) => { DialogResult = bYesNo ? DialogResult.Yes : DialogResult.OK; Close(); });
            if (bYesNo) AddButton(T("MsgBoxCheck", "btnNo", "No"), 310, 125, (s, e) => { DialogResult = DialogResult.No; Close(); });
            DialogResult result = ShowDialog();
            Global.drCheck = chkCheck.Checked;
            return result == DialogResult.Cancel ? dflt : result;
        }
    }
}
