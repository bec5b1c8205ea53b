using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Delimon.Win32.IO;
using LogicNP.FileViewControl;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace rClient
{
  public partial class frmRbclient : Form
  {
    private void filevw_ItemRightClick(object sender, FileViewCancelEventArgs e)
    {
      string restoreDBType = "";
      try
      {
        if (Common.Switch(ClientLockDownArea.cChangeGlobalFilter, false) && !Global.LockOverride)
          return;
        this.mnuInclude.Visible = true;
        this.mnuClear.Visible = true;
        this.mnuExclude.Visible = true;
        this.mnuIncludePermission.Visible = false;
        this.mnuProperties.Visible = false;
        this.mnusqldisconnect.Visible = false;
        this.mnusqlconnect.Visible = false;
        this.mnusqledit.Visible = false;
        this.mnuAddBackupItem.Visible = false;
        this.mnuAdmin.Visible = false;
        this.mnuAddSite.Visible = false;
        if (e.Item.FileSize == -1L && (e.Item.GetAttributes(ItemAttributes.Folder) & ItemAttributes.Folder) != 0)
          this.mnuIncludePermission.Visible = true;
        if (e.Item.FileSize == -1L)
          this.mnuProperties.Visible = true;
        if (Conversions.ToBoolean(Operators.ConditionalCompareObjectEqual(e.Item.OverlayIconIndex, Global.lngFlistSmallInclPermissions, false)))
        {
          this.mnuInclude.Visible = false;
          this.mnuIncludePermission.Visible = false;
          this.mnuProperties.Visible = false;
        }
        else
        {
          this.mnuInclude.Visible = true;
          if ((!object.Equals(e.Item.DisplayName, "SQL Server") || !object.Equals(e.Item.DisplayName, Global.MySQL_DisplayName) || !object.Equals(e.Item.DisplayName, Global.PSQL_DisplayName) || !object.Equals(e.Item.DisplayName, "Exchange Server") || !object.Equals(e.Item.DisplayName, "SharePoint") || !object.Equals(e.Item.DisplayName, "MailBoxes")) && (e.Item.GetAttributes(ItemAttributes.Folder) & ItemAttributes.Folder) != 0)
          {
            this.mnuIncludePermission.Visible = true;
            this.mnuProperties.Visible = true;
          }
          if (Operators.CompareString(Strings.LCase(Common.Right(e.Item.DisplayName, 4)), ".zip", false) == 0 || Operators.CompareString(Strings.LCase(Common.Right(e.Item.DisplayName, 4)), ".rar", false) == 0)
            this.mnuIncludePermission.Visible = false;
          else
            this.mnuProperties.Visible = true;
        }
        if (e.Item.IsCustom())
        {
          this.ToolStripbtnIncludePermission.Enabled = false;
          if (object.Equals(e.Item.DisplayName, "No Objects Found") || object.Equals(e.Item.DisplayName, "Error in Opening Object"))
            return;
          this.mnuselectsep2.Visible = false;
          this.mnuSelectAS.Visible = false;
          this.mnuResetArchive.Visible = false;
          this.mnuClearAll.Visible = false;
          this.mnuselectsep1.Visible = false;
          this.mnuExclude.Visible = false;
          this.mnuSetArchiveFlag.Visible = false;
          this.mnuSetModDateTime.Visible = false;
          this.mnuProperties.Visible = false;
          this.mnuInclude.Visible = true;
          this.mnuExclude.Visible = true;
          this.mnuClear.Visible = true;
          if (object.Equals(e.Item.DisplayName, "SharePoint"))
          {
            this.mnuInclude.Visible = true;
            this.mnuAddSite.Visible = true;
            this.mnuAdmin.Visible = true;
          }
        }
        else
        {
          this.mnuExclude.Visible = true;
          if (CBUSet.AutoSelect)
          {
            if ((e.Item.GetAttributes(ItemAttributes.Folder) & ItemAttributes.Folder) != 0)
            {
              this.mnuselectsep2.Visible = false;
              this.mnuSelectAS.Visible = false;
              this.mnuselectsep1.Visible = true;
              switch (this.BackupAudit.FileSelection)
              {
                case 0:
                  this.mnuSetArchiveFlag.Visible = true;
                  this.mnuResetArchive.Visible = true;
                  this.mnuSetModDateTime.Visible = false;
                  break;
                case 2:
                  this.mnuSetArchiveFlag.Visible = false;
                  this.mnuResetArchive.Visible = false;
                  this.mnuSetModDateTime.Visible = true;
                  break;
                default:
                  this.mnuSetArchiveFlag.Visible = false;
                  this.mnuResetArchive.Visible = false;
                  this.mnuSetModDateTime.Visible = false;
                  break;
              }
              this.mnuClearAll.Visible = true;
            }
            else
            {
              restoreDBType = CBUSet.UserTypeName("USER_TYPE", e.Item.Path, Common.FileExtOnly(e.Item.Path), 1);
              this.mnuselectsep2.Visible = true;
              this.mnuSelectAS.Visible = true;
              this.mnuSelectAS.Enabled = true;
              this.mnuselectsep1.Visible = false;
              this.mnuResetArchive.Visible = false;
              this.mnuSetArchiveFlag.Visible = false;
              this.mnuSetModDateTime.Visible = false;
              this.mnuClearAll.Visible = false;
              if (Operators.CompareString(restoreDBType, "", false) != 0)
              {
                this.mnuASUser.Text = "Edit User Type";
                this.mnuASUser.Tag = e.Item.Path;
                this.mnuASUserDel.Visible = true;
                this.mnuASUserDel.Tag = restoreDBType;
              }
              else
              {
                this.mnuASUser.Text = "Add User Type";
                this.mnuASUser.Tag = e.Item.Path;
                this.mnuASUserDel.Visible = false;
                this.mnuASUserDel.Tag = "";
              }
            }
          }
          else if (Common.ByTypeName(this.filevw.GetListItem(1).Text))
          {
            this.mnuselectsep2.Visible = false;
            this.mnuSelectAS.Visible = false;
            this.mnuSelectAS.Enabled = false;
            this.mnuselectsep1.Visible = false;
            this.mnuResetArchive.Visible = false;
            this.mnuSetArchiveFlag.Visible = false;
            this.mnuSetModDateTime.Visible = false;
            this.mnuClearAll.Visible = false;
          }
          else
          {
            this.mnuselectsep2.Visible = false;
            this.mnuSelectAS.Visible = false;
            this.mnuselectsep1.Visible = true;
            switch (this.BackupAudit.FileSelection)
            {
              case 0:
                this.mnuSetArchiveFlag.Visible = true;
                this.mnuResetArchive.Visible = true;
                this.mnuSetModDateTime.Visible = false;
                break;
              case 2:
                this.mnuSetArchiveFlag.Visible = false;
                this.mnuResetArchive.Visible = false;
                this.mnuSetModDateTime.Visible = true;
                break;
              default:
                this.mnuSetArchiveFlag.Visible = false;
                this.mnuResetArchive.Visible = false;
                this.mnuSetModDateTime.Visible = false;
                break;
            }
            this.mnuClearAll.Visible = true;
          }
        }
        if (Operators.CompareString(Strings.LCase(Global.StartupSetName), Strings.LCase(Global.BackupSetNameBMR), false) == 0 || Operators.CompareString(Strings.LCase(Global.StartupSetName), Strings.LCase(Global.BackupSetNameHyperV), false) == 0 || Operators.CompareString(Strings.LCase(Global.StartupSetName), Strings.LCase(Global.BackupSetNameVMWare), false) == 0)
        {
          this.mnuInclude.Visible = false;
          this.mnuClear.Visible = false;
          this.mnuExclude.Visible = false;
        }
        this.mnuselect.Show(Cursor.Position);
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in filevw_ItemRightClick(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void filevw_AfterItemAdd(object sender, FileViewEventArgs e)
    {
      bool bDeleted = false;
      string Src = "";
      try
      {
        if (Global.IsOneDriveFolderOverride)
        {
          if (!e.Item.Path.ToLower().Contains("onedrive"))
          {
            Delimon.Win32.IO.FileAttributes attributes = File.GetAttributes(e.Item.Path);
            if ((attributes & Delimon.Win32.IO.FileAttributes.ReparsePoint) == Delimon.Win32.IO.FileAttributes.ReparsePoint)
            {
              string str = Global.lstODFolders.FirstOrDefault<string>(x => e.Item.Path.ToLower().Contains(x.ToLower()));
              if (str == null && !Global.Dropbox_L_Attribute)
              {
                Logs.WriteLog("DEL(fvAIA) : " + e.Item.Path, 2, 0);
                e.Item.Delete();
                return;
              }
            }
          }
        }
        else
        {
          Delimon.Win32.IO.FileAttributes attributes = File.GetAttributes(e.Item.Path);
          if ((attributes & Delimon.Win32.IO.FileAttributes.ReparsePoint) == Delimon.Win32.IO.FileAttributes.ReparsePoint)
          {
            e.Item.Delete();
            return;
          }
        }
        try
        {
          if (!this.folderView1.SelectedNode.IsCustom())
            this.tlstrpStatusMessage.Text = this.inifile.IniReadValue("MainForm", "tlstrpStatusMessage11", "Loading files please wait...");
        }
        catch (Exception ex)
        {
        }
        if (Operators.CompareString(Common.Right(e.Item.Path, 6), ".rbsql", false) == 0)
        {
          e.Item.Delete();
        }
        else
        {
          if (Operators.CompareString(Common.Right(e.Item.Path, 6), ".pgsql", false) == 0)
          {
            e.Item.Delete();
            return;
          }
          if (Operators.CompareString(Common.Right(e.Item.Path, 6), ".mysql", false) == 0)
          {
            e.Item.Delete();
            return;
          }
          if (Global.IsVista && Operators.CompareString(e.Item.Path, "", false) == 0)
          {
            e.Item.Delete();
            return;
          }
          if (Global.IsVista && (e.Item.GetAttributes(ItemAttributes.IsLink) & ItemAttributes.IsLink) != 0 && Common.GetRoamingShortcut(Common.RemoveBS(e.Item.Path)))
          {
            e.Item.Delete();
            return;
          }
          if (Operators.CompareString(e.Item.Path, "", false) != 0)
          {
            Src = (e.Item.GetAttributes(ItemAttributes.Folder) & ItemAttributes.Folder) != 0 ? Common.AppendBS(e.Item.Path) : e.Item.Path;
            if (Global.GlobalFilters && Common.CheckGlobalFilters(Src))
            {
              e.Item.Delete();
              return;
            }
          }
          if (Operators.CompareString(Common.Left(e.Item.Path, 3), "::{", false) == 0 && Operators.CompareString(Common.Right(e.Item.Path, 1), "}", false) == 0 || Operators.CompareString(Common.Left(e.Item.Path, 2), "\\", false) == 0 || Operators.CompareString(Common.Left(e.Item.Path, 7), "http://", false) == 0 || Operators.CompareString(Common.Left(e.Item.Path, 6), "ftp://", false) == 0)
          {
            e.Item.Delete();
            bDeleted = true;
          }
          else if (Global.StartupSetID != 0)
          {
            if (this.folderView1.SelectedNode != null)
              this.SetItemStatus(this.folderView1.SelectedNode, e.Item, -1);
          }
          if (!bDeleted && Common.Switch(25, false) && Common.Instr(Common.Left(e.Item.Path, 3), ":\\", 1) > 0 && Operators.CompareString(Common.DriveTypes(Common.Left(e.Item.Path, 1)), "Remote Drive", false) == 0)
            e.Item.Delete();
          if (this.folderView1.SelectedNode == null || this.folderView1.SelectedNode.DisplayName.ToLower().Equals("computer") || this.folderView1.SelectedNode.DisplayName.ToLower().Equals("my computer") || this.folderView1.SelectedNode.DisplayName.ToLower().Equals("this pc"))
            this.ShowStatusBarMessage(this.inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
          if (Operators.CompareString(this.cmbbackupset.Text.ToLower().Trim(), Global.BackupSetNameBMR.ToLower().Trim(), false) != 0)
            return;
          this.ShowStatusBarMessage(this.inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
        }
      }
      catch (Exception ex1)
      {
        ProjectData.SetProjectError(ex1);
        Logs.WriteLog("Excp in filevw_AfterItemAdd(): " + ex1.Message.ToString(), 0, 0);
        this.ShowStatusBarMessage(this.inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void filevw_BeforeColumnAdd(object sender, ColumnAddEventArgs e)
    {
      try
      {
        if (this.folderView1.SelectedNode.IsCustom() || Operators.CompareString(Strings.LCase(Global.StartupSetName), Strings.LCase(Global.BackupSetNameHyperV), false) == 0 || Operators.CompareString(Strings.LCase(Global.StartupSetName), Strings.LCase(Global.BackupSetNameVMWare), false) == 0)
        {
          if (Operators.ConditionalCompareObjectEqual(e.ColumnName, "Size", false) || Operators.ConditionalCompareObjectEqual(e.ColumnName, "Attributes", false) || (Operators.ConditionalCompareObjectEqual(e.ColumnName, "Type", false) || Operators.ConditionalCompareObjectEqual(e.ColumnName, "Date Modified", false)))
            e.Cancel = true;
        }
        else if (Operators.ConditionalCompareObjectEqual(e.ColumnName, "Attributes", false))
          e.Cancel = false;
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in filevw_BeforeColumnAdd(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void filevw_Click(object sender, EventArgs e)
    {
      try
      {
        this.mFocus = 2;
        this.ToolStripbtnIncludePermission.Enabled = false;
        if (this.filevw.FirstSelectedItem != null)
        {
          if (this.filevw.FirstSelectedItem.FileSize == -1L)
          {
            this.ToolStripbtnIncludePermission.Enabled = true;
            if (Common.Switch(ClientLockDownArea.cChangeGlobalFilter, false) && !Global.LockOverride)
            {
              this.ToolStripbtnIncludePermission.Enabled = false;
              this.mnuIncludePermission.Visible = false;
            }
          }
          if (Operators.CompareString(this.filevw.CurrentFolderDisplayName, "Computer", false) == 0)
            this.ToolStripbtnIncludePermission.Enabled = false;
        }
        if (Operators.CompareString(this.cmbbackupset.Text.ToLower().Trim(), Global.BackupSetNameVMWare.ToLower().Trim(), false) == 0)
        {
          int intItem = 1;
          while (intItem <= this.filevw.ItemCount)
          {
            int intNode = 0;
            while (intNode < this.dTree.Nodes.Count)
            {
              if (Operators.CompareString(Strings.LCase(this.dTree.Nodes[intNode].ImageKey), Strings.LCase(this.filevw.GetListItem(intItem).Text), false) == 0)
                this.dTree.Nodes[intNode].Checked = this.filevw.GetListItem(intItem).Checked;
              checked { ++intNode; }
            }
            checked { ++intItem; }
          }
          this.SaveBackupSet_VMWare();
        }
        else if (Operators.CompareString(this.cmbbackupset.Text.ToLower().Trim(), Global.BackupSetNameHyperV.ToLower().Trim(), false) == 0)
        {
          int intItem = 1;
          while (intItem <= this.filevw.ItemCount)
          {
            int intNode = 0;
            while (intNode < this.dTree.Nodes.Count)
            {
              if (Operators.CompareString(Strings.LCase(this.dTree.Nodes[intNode].ImageKey), Strings.LCase(this.filevw.GetListItem(intItem).Text), false) == 0)
                this.dTree.Nodes[intNode].Checked = this.filevw.GetListItem(intItem).Checked;
              checked { ++intNode; }
            }
            checked { ++intItem; }
          }
          this.SaveBackupSet_HyperV();
        }
        else
        {
          if (Operators.CompareString(this.cmbbackupset.Text.ToLower().Trim(), Global.BackupSetNameBMR.ToLower().Trim(), false) != 0)
            return;
          int intItem = 1;
          while (intItem <= this.filevw.ItemCount)
          {
            int intNode = 0;
            while (intNode < this.dTree.Nodes.Count)
            {
              if (Operators.CompareString(Strings.LCase(this.dTree.Nodes[intNode].ImageKey), Strings.LCase(this.filevw.GetListItem(intItem).Text), false) == 0)
                this.dTree.Nodes[intNode].Checked = this.filevw.GetListItem(intItem).Checked;
              checked { ++intNode; }
            }
            this.SaveBackupSet_BMR();
            checked { ++intItem; }
          }
        }
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in filevw_Click(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void filevw_DoubleClick(object sender, EventArgs e)
    {
      string str = "";
      try
      {
        this.mFocus = 2;
        ListItem firstSelectedItem = this.filevw.FirstSelectedItem;
        if (firstSelectedItem != null && firstSelectedItem.IsCustom())
        {
          this.ToolStripbtnIncludePermission.Enabled = false;
          if (!string.IsNullOrEmpty(Conversions.ToString(firstSelectedItem.UserData)) && Common.CheckUserData(Conversions.ToString(firstSelectedItem.UserData)))
          {
            LogicNP.FolderViewControl.FOVTreeNode fovTreeNode1 = this.folderView1.SelectedNode.GetChild(false);
            while (Operators.CompareString(fovTreeNode1.DisplayName, firstSelectedItem.DisplayName, false) != 0)
              fovTreeNode1 = fovTreeNode1.NextSibling;
            LogicNP.FolderViewControl.FOVTreeNode fovTreeNode2 = fovTreeNode1;
            while (Operators.CompareString(fovTreeNode1.DisplayName, Conversions.ToString(firstSelectedItem.UserData), false) != 0)
            {
              str = fovTreeNode1.DisplayName + (Operators.CompareString(str, "", false) == 0 ? "" : "\\") + str;
              fovTreeNode1 = fovTreeNode1.Parent;
            }
            fovTreeNode2.Selected = true;
          }
        }
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in filevw_DoubleClick(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void filevw_Initialize(object sender, InitializeEventArgs e)
    {
      try
      {
        this.SetupOverlays_File();
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in filevw_Initialize(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void filevw_PopupContextMenu(object sender, PopupContextMenuEventArgs e)
    {
      try
      {
        e.ShellMenu.Clear();
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in filevw_PopupContextMenu(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void filevw_CustomContextMenuItemSelect(object sender, CustomContextMenuItemSelectEventArgs e)
    {
      try
      {
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in filevw_CustomContextMenuItemSelect(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void filevw_GotFocus(object sender, EventArgs e)
    {
      try
      {
        this.mFocus = 2;
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in filevw_GotFocus(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void mnuInclude_Click(object sender, EventArgs e)
    {
      try
      {
        this.ChangeIconFlags(2);
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in mnuInclude_Click(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void mnuExclude_Click(object sender, EventArgs e)
    {
      try
      {
        this.ChangeIconFlags(1);
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in mnuExclude_Click(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void mnuClear_Click(object sender, EventArgs e)
    {
      try
      {
        this.ChangeIconFlags(0);
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in mnuClear_Click(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void mnuIncludePermission_Click(object sender, EventArgs e)
    {
      try
      {
        this.ChangeIconFlags(5);
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in mnuIncludePermission_Click(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void mnuProperties_Click(object sender, EventArgs e)
    {
      try
      {
        this.filevw.ExecuteCmdForAllSelected(ShellCommands.sohiView_Properties);
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in mnuProperties_Click(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void mnuSetArchiveFlag_Click(object sender, EventArgs e)
    {
      bool bStarted = false;
      string strExePath = "";
      string strArgs = "";
      string strMsg = "";
      try
      {
        strMsg = this.inifile.IniReadValue("MainForm", "strMSG59", "You have asked to Set the Archive Flag on all") + Conversions.ToString(Common.Chr(cCaption)) + Environment.NewLine + this.inifile.IniReadValue("MainForm", "strMSG60", "Files in the Folder and subfolders") + ": " + Environment.NewLine + Environment.NewLine + this.folderView1.SelectedNode.Path.ToString() + Environment.NewLine + Environment.NewLine + this.inifile.IniReadValue("MainForm", "strMSG61", "Are you sure you wish to do this") + "?";
        DialogResult dialogResult = MessageBox.Show(strMsg, this.inifile.IniReadValue("MainForm", "strMSG62", "Set Archive Flag"), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
        if (dialogResult == DialogResult.Yes)
        {
          strExePath = Common.AppendBS(Global.ClientDB) + "ArchiveReset.exe";
          if (System.IO.File.Exists(strExePath))
          {
            strArgs = "\"" + this.folderView1.SelectedNode.Path.ToString() + "\" \"S\"";
            Common.RunExternalExe(strExePath, strArgs, "Normal");
            bStarted = true;
          }
          else
            Logs.WriteLog("Cannot Run Archive Bit - File Not Found(53)", 0, 0);
          this.filevw.RefreshView();
        }
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in mnuSetArchiveFlag_Click(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        this.Kill(Common.AppendBS(Global.ClientDB), this.RBExeProcessINI, false);
        this.ShowStatusBarMessage(this.inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
        if (bStarted)
          MessageBox.Show(this.inifile.IniReadValue("MainForm", "strMSG28", "Change completed successfully."), Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }
    }

    private void mnuResetArchive_Click(object sender, EventArgs e)
    {
      bool bStarted = false;
      string strExePath = "";
      string strArgs = "";
      string strMsg = "";
      try
      {
        strMsg = this.inifile.IniReadValue("MainForm", "strMSG63", "You have asked to Reset the Archive Flag on all") + Conversions.ToString(Common.Chr(cCaption)) + Environment.NewLine + this.inifile.IniReadValue("MainForm", "strMSG60", "Files in the Folder and subfolders") + ": " + Environment.NewLine + Environment.NewLine + this.folderView1.SelectedNode.Path.ToString() + Environment.NewLine + Environment.NewLine + this.inifile.IniReadValue("MainForm", "strMSG61", "Are you sure you wish to do this") + "?";
        DialogResult dialogResult = MessageBox.Show(strMsg, this.inifile.IniReadValue("MainForm", "strMSG64", "Reset Archive Flag"), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
        if (dialogResult == DialogResult.Yes)
        {
          strExePath = Common.AppendBS(Global.ClientDB) + "ArchiveReset.exe";
          if (System.IO.File.Exists(strExePath))
          {
            strArgs = "\"" + this.folderView1.SelectedNode.Path.ToString() + "\" \"R\"";
            Common.RunExternalExe(strExePath, strArgs, "Normal");
            bStarted = true;
          }
          else
            Logs.WriteLog("Cannot Run Archive Bit - File Not Found(53)", 0, 0);
          this.filevw.RefreshView();
        }
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in mnuResetArchive_Click(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        this.Kill(Common.AppendBS(Global.ClientDB), this.RBExeProcessINI, false);
        this.ShowStatusBarMessage(this.inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
        if (bStarted)
          MessageBox.Show(this.inifile.IniReadValue("MainForm", "strMSG28", "Change completed successfully."), Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }
    }

    private void mnuSetModDateTime_Click(object sender, EventArgs e)
    {
      try
      {
        this.frmModDate.sPath = this.folderView1.SelectedNode.Path;
        this.frmModDate.bFile = false;
        this.frmModDate.ShowDialog();
        this.filevw.RefreshView();
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in mnuSetModDateTime_Click(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        this.ShowStatusBarMessage(this.inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
      }
    }

    private void mnuClearAll_Click(object sender, EventArgs e)
    {
      try
      {
        this.ClearAllSettings();
        this.ToolStripbtnSave_Click(sender, e);
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in mnuClearAll_Click(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }

    private void mnusqledit_Click(object sender, EventArgs e)
    {
      frmSqlServerLogin frmSqlServerLogin1 = new frmSqlServerLogin();
      frmExch2010Login frmExch2010Login1 = new frmExch2010Login();
      frmPSQLLogin frmPsqlLogin = new frmPSQLLogin();
      try
      {
        if (Operators.CompareString(this.folderView1.SelectedNode.DisplayName, "SQL Server", false) == 0)
        {
          frmSqlServerLogin1.ShowInTaskbar = false;
          frmSqlServerLogin1.ShowDialog();
          if (Global.ADODBConnection != null && Global.ADODBConnection.State == 1)
          {
            this.filevw.CurrentFolder = this.GetPluginTempPath(this.folderView1.SelectedNode.DisplayName);
            this.LoadNullFolders(this.folderView1.SelectedNode);
            int lngNodeIndex = this.GetPluginIconIndex(this.folderView1.SelectedNode.DisplayName, false, "");
            this.LoadSQLDatabases(this.folderView1.SelectedNode, lngNodeIndex);
            this.SetFileListStatus(this.folderView1.SelectedNode, -1, false);
          }
        }
        else if (Operators.CompareString(this.folderView1.SelectedNode.DisplayName, Global.PSQL_DisplayName, false) == 0)
        {
          Global.PSQLServer = true;
          Global.MySQLServer = false;
          frmPsqlLogin.ShowInTaskbar = false;
          frmPsqlLogin.ShowDialog();
          if (Global.PSQLConnection != null && Global.PSQLConnection.State == ConnectionState.Open)
          {
            this.filevw.CurrentFolder = this.GetPluginTempPath(this.folderView1.SelectedNode.DisplayName);
            this.LoadNullFolders(this.folderView1.SelectedNode);
            int lngNodeIndex = this.GetPluginIconIndex(this.folderView1.SelectedNode.DisplayName, false, "");
            this.LoadDatabases(this.folderView1.SelectedNode, lngNodeIndex);
            this.SetFileListStatus(this.folderView1.SelectedNode, -1, false);
          }
        }
        else if (Operators.CompareString(this.folderView1.SelectedNode.DisplayName, Global.MySQL_DisplayName, false) == 0)
        {
          Global.PSQLServer = false;
          Global.MySQLServer = true;
          frmPsqlLogin.ShowInTaskbar = false;
          frmPsqlLogin.ShowDialog();
          if (Global.MySQLConnection != null && Global.MySQLConnection.State == ConnectionState.Open)
          {
            this.filevw.CurrentFolder = this.GetPluginTempPath(this.folderView1.SelectedNode.DisplayName);
            this.LoadNullFolders(this.folderView1.SelectedNode);
            int lngNodeIndex = this.GetPluginIconIndex(this.folderView1.SelectedNode.DisplayName, false, "");
            this.LoadDatabases(this.folderView1.SelectedNode, lngNodeIndex);
            this.SetFileListStatus(this.folderView1.SelectedNode, -1, false);
          }
        }
        else
        {
          if (Operators.CompareString(this.folderView1.SelectedNode.DisplayName, "Exchange Server", false) != 0)
            return;
          frmExch2010Login1.ShowInTaskbar = false;
          frmExch2010Login1.ShowDialog();
          if (ExchangeServer.Exch2010Connected)
          {
            this.LoadNullFolders(this.folderView1.SelectedNode);
            this.LoadExch2010Root(this.folderView1.SelectedNode);
            this.SetFoldersRecursive(this.folderView1.SelectedNode, -1, false, false);
            this.SetFolderHighlights(this.folderView1.SelectedNode);
            this.SetFileListStatus(this.folderView1.SelectedNode, -1, false);
          }
        }
      }
      catch (Exception ex)
      {
        ProjectData.SetProjectError(ex);
        Logs.WriteLog("Excp in mnusqledit_Click(): " + ex.Message.ToString(), 0, 0);
        ProjectData.ClearProjectError();
      }
      finally
      {
        ;
      }
    }
  }
}
