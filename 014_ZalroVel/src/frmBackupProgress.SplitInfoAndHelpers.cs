/*
 * Loads a backup set's split and chunk settings from the Schedule table into shared form state. It
 * also provides registry read and write helpers that fall back to the Wow6432Node path, a
 * trailing-backslash helper, a blocking process launcher, an INI reader and an Access database
 * compactor. GetScheduleInfoSplit works through form fields (sQuery, sTemp, BackupSetUp_INI_Info,
 * objPrepSet, ScanEngine, ChunkSize) and catches every exception, so on failure those fields keep
 * whatever values they held before.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.VisualBasic.Devices; using Microsoft.VisualBasic;
using ScanLibrary;

namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        #region   Split Option 
        /// <summary>
        /// Reads only the first Schedule row for BackupSet_Info.SetNameID, so that ID must be set
        /// before calling. If no row is found, nothing changes.
        /// </summary>
        private void GetScheduleInfoSplit()
        {
            try
            {

                DataTable objSchInfo = new DataTable();
                sQuery = "SELECT [ChunkSize],[ThresholdSize],[Split] from  Schedule WHERE SetNameID = " + BackupSet_Info.SetNameID;
                log.WriteLog("get_Schedule_Info() sQuery : " + sQuery.ToString(), LOG3, SESSION_LOG, "S");
                objSchInfo = RBScanningDAL.get_Data(sQuery, "Schedule");
                if (objSchInfo != null)
                {
                    log.WriteLog("get_Schedule_Info() " + "Found Schdule Info", LOG3, SESSION_LOG, "S");
                    if (objSchInfo.Rows.Count > 0)
                    {
                        try
                        {
                            // A DBNull Split column counts as "false". Any value other than true,
                            // false or empty leaves OverrideSplit at its previous value.
                            sTemp = Convert.ToString((objSchInfo.Rows[0]["Split"] == DBNull.Value ? "false" : Convert.ToString(objSchInfo.Rows[0]["Split"])));
                            if (sTemp.ToLower() == "false")
                            {
                                BackupSetUp_INI_Info.OverrideSplit = false;
                            }
                            else if (sTemp.ToLower() == "true")
                            {
                                BackupSetUp_INI_Info.OverrideSplit = true;
                            }
                            else if (sTemp == string.Empty)
                            {
                                BackupSetUp_INI_Info.OverrideSplit = false;
                            }

                            if (BackupSetUp_INI_Info.OverrideSplit)
                            {
                                // When splitting is on, an empty or null ThresholdSize turns it
                                // back off, and the split-size and chunk logic below is skipped.
                                sTemp = Convert.ToString((objSchInfo.Rows[0]["ThresholdSize"] == DBNull.Value ? "" : Convert.ToString(objSchInfo.Rows[0]["ThresholdSize"])));
                                if (!string.IsNullOrEmpty(sTemp))
                                {
                                    rbSplitThreshold = sTemp;
                                }
                                if (string.IsNullOrEmpty(sTemp))
                                {
                                    BackupSetUp_INI_Info.OverrideSplit = false;
                                }
                                else
                                {
                                    var result = 0L;
                                    // The threshold is read as megabytes, so "100" becomes 100 *
                                    // 1024 * 1024 = 104,857,600 bytes. A non-numeric or
                                    // non-positive value leaves SplitSizeBytes unchanged while
                                    // OverrideSplit stays true.
                                    result = long.TryParse(sTemp, out result) ? result : 0;

                                    if (result > 0)
                                    {
                                        BackupSetUp_INI_Info.SplitSizeBytes = result * 1024L * 1024L;
                                    }
                                    log.WriteLog("get_Schedule_Info() " + "BackupSetUp_INI_Info.SplitSizeBytes: " + BackupSetUp_INI_Info.SplitSizeBytes, LOG3, SESSION_LOG, "S");
                                    // objPrepSet.OverrideSplit is copied only on this path. When
                                    // splitting ends up off, objPrepSet keeps its earlier value.
                                    this.objPrepSet.OverrideSplit = BackupSetUp_INI_Info.OverrideSplit;

                                    sTemp = Convert.ToString((objSchInfo.Rows[0]["ChunkSize"] == DBNull.Value ? "" : Convert.ToString(objSchInfo.Rows[0]["ChunkSize"])));
                                    if (!string.IsNullOrEmpty(sTemp))
                                    {
                                        rbChunckSize = sTemp;
                                    }
                                    if (!string.IsNullOrEmpty(sTemp))
                                    {
                                        // Reuses result as the parse target. A non-numeric
                                        // ChunkSize sends "500" to ScanEngine instead.
                                        ScanEngine.ChunkSize = long.TryParse(sTemp, out result) ? result.ToString() : "500";
                                    }
                                }
                            }

                            // The form's own ChunkSize is set whether or not splitting is on.
                            // DBNull, non-integer text or "0" all become "500", while "250" stays
                            // "250".
                            sTemp = Convert.ToString((objSchInfo.Rows[0]["ChunkSize"] == DBNull.Value ? "500" : Convert.ToString(objSchInfo.Rows[0]["ChunkSize"])));
                            var iresult = 0;
                            this.ChunkSize = (int.TryParse(sTemp, out iresult) ? iresult.ToString() : "500");
                            if (this.ChunkSize == "0")
                            {
                                this.ChunkSize = "500";
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The 64-bit view is tried second only when the first read returns empty. ReadRegistry
        /// already substitutes sDefault for a missing value, so a non-empty sDefault means the
        /// Wow6432Node path is never consulted.
        /// </summary>
        public string GetRegKeyValue(string Path, string Key, string sDefault = "")
        {
            string Value = "";
            try
            {
                Value = ReadRegistry(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\" + Path, Key, sDefault);
                if (Value == "" || Value == null)
                {
                    Value = ReadRegistry(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Wow6432Node\" + Path, Key, sDefault);
                }
            }
            catch (Exception)
            {
                Value = "";
            }
            return Value;
        }
        public static string ReadRegistry(Microsoft.Win32.RegistryKey node, string nodepath, string keyname, string sDefault)
        {
            string kValue = "";
            try
            {
                // OpenSubKey returns null for a missing key, so GetValue then throws. The catch
                // turns that into an empty string, which then falls back to sDefault.
                kValue = Convert.ToString(node.OpenSubKey(nodepath).GetValue(keyname));
            }
            catch
            {
                kValue = "";
            }

            if (string.IsNullOrEmpty(kValue))
                kValue = sDefault;

            return kValue;
        }

        public void WriteRegistry(Microsoft.Win32.RegistryKey node, string nodepath, string keyname, string nodevalue)
        {
            // Opens the key for writing but does not create it. A missing key makes OpenSubKey
            // return null, and the exception goes to the caller.
            node.OpenSubKey(nodepath, true).SetValue(keyname, nodevalue);
        }

        public void SetRegKeyValue(string Path, string Key, string nodevalue)
        {
            try
            {
                WriteRegistry(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\" + Path, Key, nodevalue);
            }
            catch (Exception)
            {
                // Tried only when the first write throws. If this write also fails, its exception
                // propagates out of SetRegKeyValue.
                WriteRegistry(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Wow6432Node\" + Path, Key, nodevalue);
            }
        }
        #endregion

        /// <summary>
        /// Ensures a directory path ends in a backslash, so "C:\Data" becomes "C:\Data\". A path
        /// that already ends in one is returned as is.
        /// </summary>
        public static string AppendBS(string s)
        {
            if (!s.EndsWith(@"\"))
            {
                s += @"\";
            }

            return s;
        }

        protected void StartProcess(string FilePath)
        {
            FindAndKillProcess("cmd.exe");

            // With UseShellExecute false, FilePath must name an executable directly. WaitForExit
            // blocks the calling thread until the process ends.
            Process proc = new Process()
            {
                StartInfo = {
                    FileName = FilePath,
                    UseShellExecute = false
                }
            };
            proc.Start();
            proc.WaitForExit();
        }

        public bool FindAndKillProcess(string name)
        {
            // Matches by prefix of the process name and kills only the first match. It returns
            // true when a process was killed, false when none matched.
            foreach (Process clsProcess in Process.GetProcesses())
            {
                if (clsProcess.ProcessName.StartsWith(name))
                {
                    clsProcess.Kill();
                    return true;
                }
            }
            return false;
        }
  
        /// <summary>
        /// Creates a new INIFile for each call, so values are read from the file at the time of the
        /// call.
        /// </summary>
        protected string ReadCustomINIValues(string path, string section, string Key)
        {
            INIFile customerINIFile = new INIFile(path);
            return customerINIFile.IniReadValue(section, Key);
        }

        /// <summary>
        /// Compacts an Access database through the late-bound JRO.JetEngine COM object, writing to
        /// a fixed temporary file at C:\tempdb.mdb. That file then replaces mdwfilename. Any
        /// failure is logged and not rethrown.
        /// </summary>
        public void Compact_DB(string connectionString, string mdwfilename)
        {
            try
            {
                FileInfo fi;
                fi = new FileInfo(mdwfilename);
                // Logs the size before and after so the saving can be read from the session log. A
                // missing file throws here, and the catch logs it.
                log.WriteLog("Compacting Access DB... (Actual Size - " + fi.Length.ToString() + " Bytes).", LOG0, SESSION_LOG, "");

                object[] Parameters;
                object objJetEngine = Activator.CreateInstance(Type.GetTypeFromProgID("JRO.JetEngine"));
                Parameters = new object[] { connectionString, "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\tempdb.mdb;Jet OLEDB:Engine Type=5" };
                objJetEngine.GetType().InvokeMember("CompactDatabase", System.Reflection.BindingFlags.InvokeMethod, null, objJetEngine, Parameters);

                // The original is deleted only after CompactDatabase has returned without
                // throwing. A failed compaction therefore leaves the source file in place.
                File.Delete(mdwfilename);
                File.Move("C:\\tempdb.mdb", mdwfilename);

                System.Runtime.InteropServices.Marshal.ReleaseComObject(objJetEngine);
                objJetEngine = null;

                log.WriteLog("Compacting DB completed.", LOG0, SESSION_LOG, "");
                FileInfo fi1 = new FileInfo(mdwfilename);
                log.WriteLog("Compacting Access DB... (Size after Compact - " + fi1.Length.ToString() + " Bytes).", LOG0, SESSION_LOG, "");
            }
            catch (Exception ex)
            {
                // InvokeMember wraps COM errors in a TargetInvocationException, so the inner
                // exception's message is logged when one is present.
                log.WriteLog("Error(CompactAccessDB) - " + (ex.InnerException ?? ex).Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }
    }
}
