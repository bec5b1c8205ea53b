// Print Disaster Recovery Information: the values the caller put in PrintFormInformation (login, account group,
// encryption method and key), shown and printed.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace rClient
{
    public class frmPrintform : rbDialog
    {
        public Label lblInformation;
        private Button btnPrint;
        private Button btnClose;

        public frmPrintform() : base("Printform", "lblHeader", "Disaster Recovery Information", 500, 260)
        {
            // One label, large enough for the lines InformationText builds.
            lblInformation = AddLabel("", 20, 15, 460, 190);
            btnPrint = AddButton(T("Printform", "btnPrint", "Print"), 234, 215, btnPrint_Click);
            btnClose = AddButton(T("Printform", "btnClose", "Close"), 364, 215, (s, e) => Close());
            // The text is built on Load, so PrintFormInformation must be filled before the dialog
            // is shown.
            Load += (s, e) => lblInformation.Text = InformationText();
        }

        /// <summary>
        /// Builds both the shown and the printed text. The date comes first, then a blank line,
        /// then username, password, account group, encryption method, and the key as text and as
        /// hex, one per line with translated labels.
        /// </summary>
        public string InformationText()
        {
            return T("Printform", "lblDate", "Date") + ": " + PrintFormInformation.DateAndTime + Environment.NewLine + Environment.NewLine +
                T("Printform", "lblUserName", "Username") + ": " + PrintFormInformation.UserName + Environment.NewLine +
                T("Printform", "lblPassword", "Password") + ": " + PrintFormInformation.Password + Environment.NewLine +
                T("Printform", "lblAccountGroup", "Account Group") + ": " + PrintFormInformation.AccountGroup + Environment.NewLine +
                T("Printform", "lblEncryptionMethod", "Encryption Method") + ": " + PrintFormInformation.EncryptionMethod + Environment.NewLine +
                T("Printform", "lblEncryptionKey", "Encryption Key") + ": " + PrintFormInformation.EncryptionKeyAscii + Environment.NewLine +
                T("Printform", "lblEncryptionKeyHex", "Encryption Key (Hex)") + ": " + PrintFormInformation.EncryptionKeyHex;
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                // Both objects are disposed when printing ends or fails.
                using (PrintDocument doc = new PrintDocument { DocumentName = Text })
                using (PrintDialog dlg = new PrintDialog { Document = doc })
                {
                    // The page is a single DrawString of the product name, the caption and the
                    // information text, inside the margins. No further pages are requested, so
                    // anything that does not fit is not printed.
                    doc.PrintPage += (s, p) => p.Graphics.DrawString(Global.ProductName + " - " + Text + Environment.NewLine + Environment.NewLine + InformationText(), colors.FONT_LABEL_NORMAL, Brushes.Black, p.MarginBounds);
                    // Printing starts only when the print dialog is confirmed.
                    if (dlg.ShowDialog() == DialogResult.OK) doc.Print();
                }
            }
            catch (Exception ex)
            {
                // A print failure is logged and shown, and the dialog stays open.
                Logs.WriteLog("Excp(frmPrintform Print) " + ex.Message, 0, 0);
                Message(ex.Message);
            }
        }
    }
}
