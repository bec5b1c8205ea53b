namespace rClient
{
    public partial class frmpreferences : System.Windows.Forms.Form
    {
        protected void ControlStyle()
        {
            this.BackColor = colors.BACK_COLOR_WHITE;

            tstripConnection.BackColor = colors.BACK_COLOR_PREF_ALT_RGB;
            tstripBackup.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripClientLocks.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripAdvncedOption.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripBackupExclusion.BackColor = colors.BACK_COLOR_PREF_RGB;

            tstripConnection.ForeColor = colors.FORE_COLOR_WHITE;
            tstripBackup.ForeColor = colors.FORE_COLOR_WHITE;
            tstripClientLocks.ForeColor = colors.FORE_COLOR_WHITE;
            tstripAdvncedOption.ForeColor = colors.FORE_COLOR_WHITE;
            tstripBackupExclusion.ForeColor = colors.FORE_COLOR_WHITE;

            tstripConnection.Font = colors.FONT_LABEL;
            tstripBackup.Font = colors.FONT_LABEL;
            tstripClientLocks.Font = colors.FONT_LABEL;
            tstripAdvncedOption.Font = colors.FONT_LABEL;
            tstripBackupExclusion.Font = colors.FONT_LABEL;

            pnltopPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            pnltopPanel.BackColor = colors.PANEL_BACK_COLOR_RGB;

            lbtnClose.BackColor = colors.BACK_COLOR_RGB;
            lbtnClose.Font = colors.FONT_CLOSE_BTN;
            lbtnClose.ForeColor = colors.FORE_COLOR_WHITE;
            lbtnClose.LinkColor = colors.FORE_COLOR_WHITE;
            lbtnClose.ActiveLinkColor = colors.FORE_COLOR_WHITE;
            lbtnClose.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;

            lblHeader.ForeColor = colors.FORE_COLOR_WHITE;
            lblHeader.Font = colors.FONT_TOPBAR;
            lblHeader.BackColor = colors.BACK_COLOR_RGB;

            btnTempBrowse.BackColor = colors.BACK_COLOR_WHITE;
            btnTempBrowse.Font = colors.FONT_LABEL;
            btnTempBrowse.ForeColor = colors.FORE_COLOR_RGB;

            btnTempBrowse.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btnTempBrowse.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btnTempBrowse.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
           

            btnDrateRelBrowse.BackColor = colors.BACK_COLOR_WHITE;
            btnDrateRelBrowse.Font = colors.FONT_LABEL;
            btnDrateRelBrowse.ForeColor = colors.FORE_COLOR_RGB;

            btnDrateRelBrowse.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btnDrateRelBrowse.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btnDrateRelBrowse.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

            btnApply.BackColor = colors.BACK_COLOR_WHITE;
            btnApply.Font = colors.FONT_LABEL;
            btnApply.ForeColor = colors.FORE_COLOR_RGB;

            btnApply.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btnApply.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btnApply.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

            btnCancel.BackColor = colors.BACK_COLOR_WHITE;
            btnCancel.Font = colors.FONT_LABEL;
            btnCancel.ForeColor = colors.FORE_COLOR_RGB;

            btnCancel.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btnCancel.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btnCancel.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

            btncreatekeyfile.BackColor = colors.BACK_COLOR_WHITE;
            btncreatekeyfile.Font = colors.FONT_LABEL;
            btncreatekeyfile.ForeColor = colors.FORE_COLOR_RGB;

            btncreatekeyfile.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btncreatekeyfile.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btncreatekeyfile.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

            btncreatesupportpack.BackColor = colors.BACK_COLOR_WHITE;
            btncreatesupportpack.Font = colors.FONT_LABEL;
            btncreatesupportpack.ForeColor = colors.FORE_COLOR_RGB;

            btncreatesupportpack.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btncreatesupportpack.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btncreatesupportpack.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

            btnGenerateKey.BackColor = colors.BACK_COLOR_WHITE;
            btnGenerateKey.Font = colors.FONT_LABEL;
            btnGenerateKey.ForeColor = colors.FORE_COLOR_RGB;

            btnGenerateKey.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btnGenerateKey.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btnGenerateKey.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

            toolstripLeftPreferences.BackColor = colors.FORE_COLOR_RGB;

            btnFIBTempPath.BackColor = colors.BACK_COLOR_WHITE;
            btnFIBTempPath.Font = colors.FONT_LABEL;
            btnFIBTempPath.ForeColor = colors.FORE_COLOR_RGB;

            btnFIBTempPath.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btnFIBTempPath.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btnFIBTempPath.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

            chkchangeFileSelection.ForeColor = colors.FORE_COLOR_BLACK;
            chkchangeFileSelection.Font = colors.FONT_LABEL;
            chkchangeFileSelection.BackColor = colors.BACK_COLOR_WHITE;

            chklockNewBackupsetmenu.ForeColor = colors.FORE_COLOR_BLACK;
            chklockNewBackupsetmenu.Font = colors.FONT_LABEL;
            chklockNewBackupsetmenu.BackColor = colors.BACK_COLOR_WHITE;

            chklocksystemstateplugin.ForeColor = colors.FORE_COLOR_BLACK;
            chklocksystemstateplugin.Font = colors.FONT_LABEL;
            chklocksystemstateplugin.BackColor = colors.BACK_COLOR_WHITE;

            chklockAutoSelectfeature.ForeColor = colors.FORE_COLOR_BLACK;
            chklockAutoSelectfeature.Font = colors.FONT_LABEL;
            chklockAutoSelectfeature.BackColor = colors.BACK_COLOR_WHITE;

            chklockdeletefilesfromserver.ForeColor = colors.FORE_COLOR_BLACK;
            chklockdeletefilesfromserver.Font = colors.FONT_LABEL;
            chklockdeletefilesfromserver.BackColor = colors.BACK_COLOR_WHITE;

            chklockruncopytodisk.ForeColor = colors.FORE_COLOR_BLACK;
            chklockruncopytodisk.Font = colors.FONT_LABEL;
            chklockruncopytodisk.BackColor = colors.BACK_COLOR_WHITE;

            chklockEntirebackupsetmenu.ForeColor = colors.FORE_COLOR_BLACK;
            chklockEntirebackupsetmenu.Font = colors.FONT_LABEL;
            chklockEntirebackupsetmenu.BackColor = colors.BACK_COLOR_WHITE;

            chklockactivedirectoryplugin.ForeColor = colors.FORE_COLOR_BLACK;
            chklockactivedirectoryplugin.Font = colors.FONT_LABEL;
            chklockactivedirectoryplugin.BackColor = colors.BACK_COLOR_WHITE;

            chklocksqlserverplugin.ForeColor = colors.FORE_COLOR_BLACK;
            chklocksqlserverplugin.Font = colors.FONT_LABEL;
            chklocksqlserverplugin.BackColor = colors.BACK_COLOR_WHITE;

            chklockredirectrestore.ForeColor = colors.FORE_COLOR_BLACK;
            chklockredirectrestore.Font = colors.FONT_LABEL;
            chklockredirectrestore.BackColor = colors.BACK_COLOR_WHITE;

            chkLockSchedulerWindow.ForeColor = colors.FORE_COLOR_BLACK;
            chkLockSchedulerWindow.Font = colors.FONT_LABEL;
            chkLockSchedulerWindow.BackColor = colors.BACK_COLOR_WHITE;

            chklockexchangeserverplugin.ForeColor = colors.FORE_COLOR_BLACK;
            chklockexchangeserverplugin.Font = colors.FONT_LABEL;
            chklockexchangeserverplugin.BackColor = colors.BACK_COLOR_WHITE;

            chklockrunscheduleoption.ForeColor = colors.FORE_COLOR_BLACK;
            chklockrunscheduleoption.Font = colors.FONT_LABEL;
            chklockrunscheduleoption.BackColor = colors.BACK_COLOR_WHITE;

            chklockencryptionkeymethod.ForeColor = colors.FORE_COLOR_BLACK;
            chklockencryptionkeymethod.Font = colors.FONT_LABEL;
            chklockencryptionkeymethod.BackColor = colors.BACK_COLOR_WHITE;

            chkLockRestoreFileSelection.ForeColor = colors.FORE_COLOR_BLACK;
            chkLockRestoreFileSelection.Font = colors.FONT_LABEL;
            chkLockRestoreFileSelection.BackColor = colors.BACK_COLOR_WHITE;

            chklockrunnow.ForeColor = colors.FORE_COLOR_BLACK;
            chklockrunnow.Font = colors.FONT_LABEL;
            chklockrunnow.BackColor = colors.BACK_COLOR_WHITE;

            chklocksimpleinterfacemode.ForeColor = colors.FORE_COLOR_BLACK;
            chklocksimpleinterfacemode.Font = colors.FONT_LABEL;
            chklocksimpleinterfacemode.BackColor = colors.BACK_COLOR_WHITE;

            chklocksharepoint.ForeColor = colors.FORE_COLOR_BLACK;
            chklocksharepoint.Font = colors.FONT_LABEL;
            chklocksharepoint.BackColor = colors.BACK_COLOR_WHITE;

            chklockfullimagebackupplugin.ForeColor = colors.FORE_COLOR_BLACK;
            chklockfullimagebackupplugin.Font = colors.FONT_LABEL;
            chklockfullimagebackupplugin.BackColor = colors.BACK_COLOR_WHITE;

            chklockdbconvert.ForeColor = colors.FORE_COLOR_BLACK;
            chklockdbconvert.Font = colors.FONT_LABEL;
            chklockdbconvert.BackColor = colors.BACK_COLOR_WHITE;

            chklockvmwareplugin.ForeColor = colors.FORE_COLOR_BLACK;
            chklockvmwareplugin.Font = colors.FONT_LABEL;
            chklockvmwareplugin.BackColor = colors.BACK_COLOR_WHITE;

            chhlockrunestimator.ForeColor = colors.FORE_COLOR_BLACK;
            chhlockrunestimator.Font = colors.FONT_LABEL;
            chhlockrunestimator.BackColor = colors.BACK_COLOR_WHITE;

            chklockcloudservices.ForeColor = colors.FORE_COLOR_BLACK;
            chklockcloudservices.Font = colors.FONT_LABEL;
            chklockcloudservices.BackColor = colors.BACK_COLOR_WHITE;

            chklockhypervplugin.ForeColor = colors.FORE_COLOR_BLACK;
            chklockhypervplugin.Font = colors.FONT_LABEL;
            chklockhypervplugin.BackColor = colors.BACK_COLOR_WHITE;

            btnEdit.BackColor = colors.BACK_COLOR_WHITE;
            btnEdit.Font = colors.FONT_LABEL;
            btnEdit.ForeColor = colors.FORE_COLOR_RGB;

            btnEdit.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
            btnEdit.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
            btnEdit.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;
            foreach (System.Windows.Forms.Control con in this.Controls)
            {
                string strCurCtrl = con.GetType().ToString();
                string strCurCtrlName = con.Name;

                switch (strCurCtrl)
                {
                    case "System.Windows.Forms.Label":
                    case "System.Windows.Forms.CheckBox":
                    case "System.Windows.Forms.CheckedListBox":
                        con.ForeColor = colors.FORE_COLOR_BLACK;
                        con.Font = colors.FONT_LABEL;
                        con.BackColor = colors.BACK_COLOR_WHITE;
                        break;

                    case "System.Windows.Forms.Button":
                        con.BackColor = colors.BACK_COLOR_WHITE;
                        con.Font = colors.FONT_LABEL;
                        con.ForeColor = colors.FORE_COLOR_RGB;
                        break;
                    case "System.Windows.Forms.DateTimePicker":
                    case "System.Windows.Forms.TextBox":
                    case "System.Windows.Forms.ComboBox":
                    case "System.Windows.Forms.RichTextBox":
                        con.ForeColor = colors.FORE_COLOR_BLACK;
                        con.Font = colors.FONT_INPUT_CONTROLS;
                        con.BackColor = colors.BACK_COLOR_WHITE;
                        break;
                    case "System.Windows.Forms.GroupBox":
                        con.BackColor = colors.FORE_COLOR_WHITE;
                        con.Font = colors.FONT_LABEL;
                        con.ForeColor = colors.FORE_COLOR_RGB;
                        break;
                }

                if (strCurCtrl == "System.Windows.Forms.Panel")
                {
                    foreach (System.Windows.Forms.Control con2 in con.Controls)
                    {
                        string strCurCtrl2 = con2.GetType().ToString();
                        string str = Common.Left(con2.Name, 3);

                        switch (strCurCtrl2)
                        {
                            case "System.Windows.Forms.Label":
                            case "System.Windows.Forms.CheckBox":
                            case "System.Windows.Forms.CheckedListBox":
                                con2.ForeColor = colors.FORE_COLOR_BLACK;
                                con2.Font = colors.FONT_LABEL;
                                con2.BackColor = colors.BACK_COLOR_WHITE;
                                break;
                            case "System.Windows.Forms.Button":
                                con2.BackColor = colors.BACK_COLOR_WHITE;
                                con2.Font = colors.FONT_LABEL;
                                con2.ForeColor = colors.FORE_COLOR_RGB;
                                break;
                            case "System.Windows.Forms.DateTimePicker":
                            case "System.Windows.Forms.TextBox":
                            case "System.Windows.Forms.ComboBox":
                            case "System.Windows.Forms.RichTextBox":
                                con2.ForeColor = colors.FORE_COLOR_BLACK;
                                con2.Font = colors.FONT_INPUT_CONTROLS;
                                con2.BackColor = colors.BACK_COLOR_WHITE;
                                break;
                            case "System.Windows.Forms.GroupBox":
                                con2.BackColor = colors.FORE_COLOR_WHITE;
                                con2.Font = colors.FONT_LABEL;
                                con2.ForeColor = colors.FORE_COLOR_RGB;
                                break;

                        }

                        if (strCurCtrl2 == "System.Windows.Forms.GroupBox")
                        {
                            foreach (System.Windows.Forms.Control con3 in con2.Controls)
                            {
                                strCurCtrl = con3.GetType().ToString();

                                switch (strCurCtrl)
                                {
                                    case "System.Windows.Forms.Label":
                                    case "System.Windows.Forms.CheckBox":
                                    case "System.Windows.Forms.CheckedListBox":
                                        con3.ForeColor = colors.FORE_COLOR_BLACK;
                                        con3.Font = colors.FONT_LABEL;
                                        con3.BackColor = colors.BACK_COLOR_WHITE;
                                        break;
                                    case "System.Windows.Forms.Button":
                                        con3.BackColor = colors.BACK_COLOR_WHITE;
                                        con3.Font = colors.FONT_LABEL;
                                        con3.ForeColor = colors.FORE_COLOR_RGB;
                                        break;
                                    case "System.Windows.Forms.DateTimePicker":
                                    case "System.Windows.Forms.TextBox":
                                    case "System.Windows.Forms.ComboBox":
                                    case "System.Windows.Forms.RichTextBox":
                                        con3.ForeColor = colors.FORE_COLOR_BLACK;
                                        con3.Font = colors.FONT_INPUT_CONTROLS;
                                        con3.BackColor = colors.BACK_COLOR_WHITE;
                                        break;

                                }
                            }
                        }
                    }
                }
            }
            txtLogin.ForeColor = colors.FORE_COLOR_BLACK;
            txtLogin.Font = colors.FONT_INPUT_CONTROLS;
            txtLogin.BackColor = colors.BACK_COLOR_WHITE;
            lblKeyLengthMsg.ForeColor = colors.BACK_COLOR_RGB;
        }

        private void LoadImages()
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("Excp(LoadImages()  )-Ex: " + ex.Message, 0, 0);
            }
        }
    }
}
