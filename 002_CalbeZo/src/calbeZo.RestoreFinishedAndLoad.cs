/*
 * Handles two events of the restore form: cleanup after a restore finishes and setup when the form
 * loads. When a VM backup is being restored, the finish handler moves each listed VM file into its
 * folder under the VM backup path, copies that folder to a destination built from its last two
 * path segments, and removes empty Temp folders. It then sets bRestoreFinished. The load handler
 * starts the progress display and reads the culture, the client database path and the DisAES256
 * flag from the registry before calling set_Defaults_To_Variables. Each handler logs any exception
 * instead of rethrowing it.
 */
using System;
using System.IO;
using System.Timers;
using System.Windows.Forms;
using Dart.PowerTCP.Ftp;
using Microsoft.Experimental.IO;
using Microsoft.VisualBasic.PowerPacks;
using Microsoft.Win32;
using Restore.UIControls;

namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        private void RBrestoreUI_RestoreFinished(object sender, EventArgs e)
        {
            try
            {
                // Marked files are reset only for the silent interface; otherwise they are left as
                // they are.
                if (bSilentInterface)
                {
                    ResetMarkedFiles();
                }

                Manager.WriteLog("Redirect Restore - " + Manager.sDPathNew.ToString());

                // VM post-processing runs only when this is a VM backup and a VM backup path is
                // set; otherwise the handler goes straight to the Temp cleanup.
                if ((Manager.bSIsVMBackup) && (Manager.strVMBackupPath != ""))
                {
                    var dt = new System.Data.DataTable();
                    dt = GetVMFiles(Manager.strLPBSID);

                    if ((dt != null) && (dt.Rows.Count > 0))
                    {
                        for (var i = 0; i < dt.Rows.Count; i++)
                        {
                            string sSourcePath = "";
                            string sDestPath = "";

                            // The first column of each row is a full file path. Its drive root and
                            // its trailing file name are stripped, and the rest is placed under
                            // the VM backup path to give the folder that holds that file.
                            sSourcePath = dt.Rows[i].ItemArray[0].ToString();
                            sSourcePath = sSourcePath.Replace(Path.GetPathRoot(sSourcePath), "");
                            sSourcePath = sSourcePath.Replace("\\" + NGrestoreUI.FileNameOnly(sSourcePath), "");
                            sSourcePath = Manager.AppendBS(Manager.strVMBackupPath) + sSourcePath;


                            // Takes the last segment of sSourcePath, removes every occurrence of
                            // it to get the parent, then takes the parent's last segment. The
                            // result is strVMBackupPath + "\Parent\Last"; for example,
                            // "E:\R\VMs\Host1" gives strVMBackupPath + "\VMs\Host1".
                            sDestPath = Manager.strVMBackupPath + sSourcePath.Substring(sSourcePath.Replace("\\" + sSourcePath.Substring(sSourcePath.LastIndexOf("\\"), sSourcePath.Length - sSourcePath.LastIndexOf("\\")).Replace("\\", ""), "").LastIndexOf("\\"), sSourcePath.Replace("\\" + sSourcePath.Substring(sSourcePath.LastIndexOf("\\"), sSourcePath.Length - sSourcePath.LastIndexOf("\\")).Replace("\\", ""), "").Length - sSourcePath.Replace("\\" + sSourcePath.Substring(sSourcePath.LastIndexOf("\\"), sSourcePath.Length - sSourcePath.LastIndexOf("\\")).Replace("\\", ""), "").LastIndexOf("\\")) + sSourcePath.Substring(sSourcePath.LastIndexOf("\\"), sSourcePath.Length - sSourcePath.LastIndexOf("\\"));

                            if (Directory.Exists(sSourcePath))
                            {
                                if (!Directory.Exists(sDestPath))
                                {
                                    Directory.CreateDirectory(sDestPath);
                                }

                                // A file with this name directly under the VM backup path replaces
                                // any copy in the source folder. The delete comes first because
                                // File.Move throws if the target already exists.
                                if (File.Exists(Manager.AppendBS(Manager.strVMBackupPath) + NGrestoreUI.FileNameOnly(dt.Rows[i].ItemArray[0].ToString())))
                                {
                                    File.Delete(Manager.AppendBS(sSourcePath) + NGrestoreUI.FileNameOnly(dt.Rows[i].ItemArray[0].ToString()));
                                    File.Move(Manager.AppendBS(Manager.strVMBackupPath) + NGrestoreUI.FileNameOnly(dt.Rows[i].ItemArray[0].ToString()), Manager.AppendBS(sSourcePath) + NGrestoreUI.FileNameOnly(dt.Rows[i].ItemArray[0].ToString()));
                                }

                                // The check is repeated after the create above, so the copy only
                                // runs when the destination folder is really there.
                                if (Directory.Exists(sDestPath))
                                {
                                    DirectoryCopy(sSourcePath, sDestPath, true);
                                }
                            }
                        }

                        if (Directory.Exists(Manager.AppendBS(Manager.strVMBackupPath) + "Temp"))
                        {
                            // Only files directly in Temp are counted. Subfolders and their
                            // contents go with the recursive delete.
                            var tFile = Directory.GetFiles(Manager.AppendBS(Manager.strVMBackupPath) + "Temp");

                            if (tFile.Length <= 0)
                            {
                                Directory.Delete(Manager.AppendBS(Manager.strVMBackupPath) + "Temp", true);
                            }
                        }
                    }
                }

                // Delete Temp.
                try
                {
                    // This counts files in all subfolders, so Temp is kept while anything remains
                    // in it. If Temp is missing, GetFiles throws and the empty catch skips the
                    // cleanup.
                    if (Directory.GetFiles(Manager.AppendBS(Manager.sDPathNew) + "Temp", "*", SearchOption.AllDirectories).Length == 0)
                    {
                        Manager.WriteLog("Deleting temp folders : " + Manager.AppendBS(Manager.sDPathNew) + "Temp");

                        if (Directory.Exists(Manager.AppendBS(Manager.sDPathNew) + "Temp"))
                        {
                            Directory.Delete(Manager.AppendBS(Manager.sDPathNew) + "Temp", true);
                        }
                    }

                }
                catch { }

                // This is reached only when nothing above threw outside the inner Temp try.
                // Otherwise the outer catch logs the error and the flag stays unchanged.
                bRestoreFinished = true;
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Error in RBrestoreUI_RestoreFinished() : " + ex.Message, 0);
            }
        }

        private void RBrestoreUI_Load(object sender, EventArgs e)
        {
            try
            {
                bRun_No_Thread = false;
                Manager.RUN_Via_SourceCode = false;

                ControlStyle();

                Manager.WriteLog("CALLING RBrestoreUI_Load()...");

                Manager.ForceRestart_SectionName = "ForceRestart";
                Manager.ENH_Status = "Load";

                tsProgressBar.Enabled = true;
                NGrestoreUI.swElapsed.Start();
                // The marquee style animates regardless of Value. The 0–100 range and the starting
                // value of 5 are set for when tmrProgress drives the bar.
                tsProgressBar.Style = ProgressBarStyle.Marquee;
                tsProgressBar.Minimum = 0;
                tsProgressBar.Maximum = 100;
                tsProgressBar.Value = 5;
                tmrProgress.Enabled = true;
                Manager.FRestart = false;

                RegistryKey registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);

                if (Manager.Is64Bit == false)
                {
                    // This overwrites the field, so on a non-64-bit system every later use of
                    // REMOTE_BACKUP_SETTINGS reads the client settings key.
                    REMOTE_BACKUP_SETTINGS = REG_CLIENT_SETTINGS;
                }

                RegistryKey registryKey2 = registryKey.OpenSubKey(REMOTE_BACKUP_SETTINGS);

                // If the key or the "Culture" value is missing, gCulture is null.
                gCulture = (registryKey2 != null && registryKey2.GetValue("Culture") != null) ? registryKey2.GetValue("Culture").ToString() : null;

                // bLoadCustom is changed only for a culture other than "English US". When the
                // culture is absent or "English US", it keeps its earlier value.
                if (gCulture != null && gCulture != "English US")
                {
                    langfile = GetLangFilePath(gCulture);

                    if (langfile != null && File.Exists(langfile))
                    {
                        bLoadCustom = true;
                    }
                    else
                    {
                        bLoadCustom = false;
                    }
                }

                // This needs both registryKey2 and its ClientDB value. If either is missing, the
                // exception goes to the catch and the rest of the load is skipped, including
                // set_Defaults_To_Variables.
                string sClientDBPath = registryKey2.GetValue("ClientDB").ToString();

                Manager.iniConfigDBpath = Manager.AppendBS(sClientDBPath) + "ConfigDB.ini";

                Manager.WriteLog("RBrestoreUI_Load() => sClientDBPath : " + sClientDBPath);
                Manager.WriteLog("RBrestoreUI_Load() => Manager.iniConfigDBpath : " + Manager.iniConfigDBpath);

                IniFile iniConfigDBpath = new IniFile(Manager.iniConfigDBpath);

                iniConfigDBpath.IniReadValue("Login", "BatchSize");
                iniConfigDBpath.IniReadValue("BackupSet", "All");

                Manager.DisAES256 = "False";

                RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);

                RegistryKey key2 = key.OpenSubKey(REG_CLIENT_SETTINGS_64);

                // The 64-bit client settings key is tried first. The other key is used only when
                // it is absent, and "False" is the default when the value itself is missing.
                if (key2 != null)
                {
                    Manager.DisAES256 = key2.GetValue("DisAES256", "False").ToString();
                }
                else
                {
                    RegistryKey key3 = key.OpenSubKey(REG_CLIENT_SETTINGS);

                    Manager.DisAES256 = key3.GetValue("DisAES256", "False").ToString();
                }

                Manager.ENH_SubStatus = "Initiate Connection";

                // Runs last, after the ConfigDB path, the culture and DisAES256 have been set.
                set_Defaults_To_Variables();
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(RBrestoreUI_Load) - " + ex.Message.ToString());
            }
        }
    }
}
