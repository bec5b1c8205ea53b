/*
 * Restores files from temporary locations back into folders after a restore, and reads client
 * settings from the HKLM key REG_CLIENT_SETTINGS. Both move methods walk the rows of
 * Manager.objds256 and build a source and a destination path from each row's columns. They copy
 * each file with overwrite and then usually delete the source, creating missing destination
 * folders one level at a time through CreateNewDir. MoveFilesToOrgLocation_ChnLoc rebases
 * destinations under Manager.sDPathNew through GetFolderNamewithoutRootName and then removes the
 * temp backup tree. MoveFilesToOrgLocation falls back to a LongFileName_Restore folder, naming
 * files through FileNameCreation, which shares the fields strFleName, intFleCNT and strFName with
 * its caller.
 */
using System;
using System.Data;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.VisualBasic.PowerPacks;
using Microsoft.Win32;
using Restore.UIControls;
using Dart.PowerTCP.Ftp;
using Microsoft.Experimental.IO;

namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        /// <summary>
        /// Reads the Culture value and, for any culture other than "English US" whose language file
        /// exists, sets the form title from that file; returns false if anything throws, for
        /// example when the Culture value is missing and ToString is called on null.
        /// </summary>
        public bool LoadCustomizedText()
        {
            try
            {

                RegistryKey objHKLM_SubKeys = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Default);
                RegistryKey objKey = objHKLM_SubKeys.OpenSubKey(REG_CLIENT_SETTINGS);

                gCulture = objKey.GetValue("Culture").ToString();
                // For "English US", bLoadCustom is not assigned here and keeps whatever value it
                // already had, so that earlier value decides whether the title is loaded.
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
                if (bLoadCustom)
                {
                    // Reads key "Title" from section "restore" of the language file, with the
                    // English text as the default when the key is absent.
                    this.Text = GetIniFileString(langfile, "restore", "Title", "Select Files To Restore");
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region MOVE_FILES_FROM_TEMPS_TO_ORG_LOCATION

        /// <summary>
        /// Despite the name, files are moved with MoveTo rather than copied, so the source
        /// directory is emptied of files. Subdirectories are handled by recursion into
        /// destName\subName only when copySubDirs is true.
        /// </summary>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }
            FileInfo[] files = dir.GetFiles();

            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // MoveTo throws if a file of the same name already exists in the destination,
                // which ends the whole walk.
                file.MoveTo(temppath);
            }



            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }
        /// <summary>
        /// Column usage of objds256 rows: [1] original folder, [2] file name, [4] file name inside
        /// Manager.sDPathTemps. The destination becomes sDPathNew plus the original folder without
        /// its root segment plus the file name.
        /// </summary>
        private void MoveFilesToOrgLocation_ChnLoc()
        {
            try
            {
                Manager.WriteLog("CALLING MoveFilesToOrgLocation_ChnLoc()...");
                string sDTemps = "";
                string sDpathTemps = Manager.sDPathTemps;
                string sDpathNew = Manager.sDPathNew;

                Manager.objdsTempPath = GetTempPath();
                if (Manager.objdsTempPath != null && Manager.objdsTempPath.Rows.Count > 0)
                {
                    sDTemps = Convert.ToString(Manager.objdsTempPath.Rows[0]["TempPath"]);
                }
                Manager.WriteLog("MF-STEP 1 - " + sDTemps);
                // With no rows, the method returns before the temp backup tree is deleted.
                if (Manager.objds256 == null || Manager.objds256.Rows.Count <= 0)
                {
                    return;
                }
                for (int i = 0; i < Manager.objds256.Rows.Count; i++)
                {
                    Manager.WriteLog("MF-STEP 2");
                    string sPat = Manager.objds256.Rows[i].ItemArray[1].ToString();
                    string destinationFolder =
                        Manager.AppendBS(sDpathNew) + GetFolderNamewithoutRootName(sPat);
                    string tempFilePath = Manager.AppendBS(sDpathTemps) + Manager.objds256.Rows[i].ItemArray[4].ToString();
                    string destinationPath = Manager.AppendBS(destinationFolder) + Manager.objds256.Rows[i].ItemArray[2].ToString();

                    Manager.WriteLog("sPat : " + sPat);
                    Manager.WriteLog("str1 : " + destinationFolder);
                    Manager.WriteLog("str2 : " + tempFilePath);
                    Manager.WriteLog("sDpathTemps : " + sDpathTemps);
                    Manager.WriteLog("sDpathNew : " + sDpathNew);
                    Manager.WriteLog("destinationPath : " + destinationPath);

                    // Rows whose temp file no longer exists are skipped silently.
                    if (LongPathFile.Exists(tempFilePath) && destinationPath != "")
                    {
                        if (LongPathDirectory.Exists(destinationFolder))
                        {
                            // Copy with overwrite followed by Delete acts as a move that replaces
                            // any existing file at the destination.
                            LongPathFile.Copy(tempFilePath, destinationPath, true);
                            Manager.WriteLog("File copied(1).");
                            LongPathFile.Delete(tempFilePath);
                            Manager.WriteLog("File deleted(1) - " + tempFilePath);
                        }
                        else
                        {
                            // If the folder chain cannot be created, the temp file is left where
                            // it is.
                            if (CreateNewDir(destinationFolder))
                            {
                                LongPathFile.Copy(tempFilePath, destinationPath, true);
                                Manager.WriteLog("File copied(2).");
                                LongPathFile.Delete(tempFilePath);
                                Manager.WriteLog("File deleted(2) - " + tempFilePath);
                            }
                        }

                    }
                }


                // Derives the backup root to delete from the second segment of the TempPath value,
                // or "RBackup" when that value has no backslash.
                if (!string.IsNullOrEmpty(sDTemps))
                {
                    string rbckupPath = "";
                    string destnpath = "";
                    string[] arrPath = sDTemps.Split('\\');
                    if (arrPath.Length > 1)
                    {
                        rbckupPath = arrPath[1];
                    }
                    else
                    {
                        rbckupPath = "RBackup";
                    }
                    // Keeps sDpathTemps up to and including the "\name" segment. Example: name
                    // "RB" and sDpathTemps "E:\Data\RB\tmp\": IndexOf finds 7, and 7 + 2 + 1 = 10
                    // gives "E:\Data\RB".
                    destnpath = sDpathTemps.Substring(0, sDpathTemps.IndexOf("\\" + rbckupPath + "\\") + rbckupPath.Length + 1);
                    Manager.WriteLog("sVal2 - " + destnpath);

                    if (System.IO.Directory.Exists(destnpath))
                    {
                        // The recursive delete removes everything under that root, including any
                        // files that were not moved back.
                        System.IO.Directory.Delete(destnpath, true);
                    }
                }
            }
            catch (Exception exp)
            {
                Manager.WriteLog("Error in MoveFilesToOrgLocation_ChnLoc() - " + exp.Message);
            }

        }

        /// <summary>
        /// Drops the first segment (the drive or root) and rejoins the rest. Example:
        /// "C:\Data\Docs" becomes "Data\Docs". Empty segments from doubled or leading separators
        /// are skipped, and a path with a single segment yields "".
        /// </summary>
        private string GetFolderNamewithoutRootName(string sPat)
        {
            try
            {
                string returnPath = "";
                string[] vArr = sPat.Split(Path.DirectorySeparatorChar);
                if (vArr != null && vArr.Length > 0)
                {
                    if (vArr.Length == 1)
                        return returnPath;
                    else
                    {
                        for (int j = 0; j < vArr.Length; j++)
                        {
                            if (vArr[j] != "")
                            {
                                // Index 0 is never kept, even when the walk reaches it with a
                                // non-empty value.
                                if (j == 0)
                                {
                                    returnPath = "";
                                }
                                else
                                {
                                    if (returnPath == "")
                                    {
                                        returnPath = vArr[j].ToString();
                                    }
                                    else
                                    {
                                        returnPath = Manager.AppendBS(returnPath) + vArr[j].ToString();
                                    }
                                }
                            }
                        }
                    }
                }
                return returnPath;
            }
            catch (Exception)
            {
                // Any exception yields "", so the caller's destination falls back to sDPathNew
                // itself.
                return "";
            }

        }
        /// <summary>
        /// Column usage here: [1] original folder, which must already end with a separator because
        /// [2] is appended to it directly, and [3]\[4] the temp file. Files go back to their exact
        /// original location rather than a rebased one.
        /// </summary>
        private void MoveFilesToOrgLocation()
        {
            try
            {

                Manager.WriteLog("CALLING MoveFilesToOrgLocation()...");
                string sTemp4256 = "";
                string sDpathNew = Manager.sDPathNew;
                Manager.objdsTempPath = GetTempPath();
                //If this Method is called then files are at temp location.
                Manager.WriteLog("STEP 1");
                if (Manager.objds256 != null && Manager.objds256.Rows.Count > 0)
                {
                    Manager.WriteLog("STEP 2");
                    string destinationPath = "";
                    string folderPath = "";
                    string path = "";
                    for (int i = 0; i < Manager.objds256.Rows.Count; i++)
                    {
                        destinationPath = Manager.objds256.Rows[i].ItemArray[1].ToString() +
                            Manager.objds256.Rows[i].ItemArray[2].ToString();

                        folderPath = Manager.objds256.Rows[i].ItemArray[1].ToString();
                        path =
                            Manager.AppendBS(Manager.objds256.Rows[i].ItemArray[3].ToString()) +
                            Manager.objds256.Rows[i].ItemArray[4].ToString();
                        if (LongPathFile.Exists(path) && destinationPath != "")
                        {

                            if (LongPathDirectory.Exists(folderPath))
                            {
                                // When the folder already exists the file is only copied, so the
                                // temp source stays in place until the cleanup at the end of the
                                // method.
                                LongPathFile.Copy(path, destinationPath, true);
                            }
                            else
                            {
                                if (CreateNewDir(folderPath))
                                {
                                    LongPathFile.Copy(path, destinationPath, true);
                                    LongPathFile.Delete(path);
                                }
                                //In case of exception in case of CreateNewDir(folderPath) save files in "LongFileName_Restore" directory.
                                else
                                {
                                    //Save files at temp path under directory "LongFileName_Restore"
                                    if (Manager.objdsTempPath != null && Manager.objdsTempPath.Rows.Count > 0)
                                    {
                                        string sTempPath = Manager.objdsTempPath.Rows[0].ItemArray[0].ToString();
                                        // Remembering TempPath here is what enables the final
                                        // cleanup; it stays "" when no row reached this branch.
                                        sTemp4256 = sTempPath;
                                        sTempPath = Manager.AppendBS(sTempPath) + "LongFileName_Restore";
                                        if (!(Directory.Exists(sTempPath)))
                                            Directory.CreateDirectory(sTempPath);

                                        string strFNew = "";
                                        // strFleName must be set before calling FileNameCreation,
                                        // which builds numbered names from it, and intFleCNT is
                                        // reset afterwards so numbering starts again at 1 for the
                                        // next row.
                                        strFleName = Manager.objds256.Rows[i].ItemArray[2].ToString();
                                        strFNew = FileNameCreation(sTempPath, Manager.objds256.Rows[i].ItemArray[2].ToString());
                                        intFleCNT = 0;
                                        LongPathFile.Copy(Manager.AppendBS(Manager.objds256.Rows[i].ItemArray[3].ToString()) +
                                                          Manager.objds256.Rows[i].ItemArray[4].ToString(),
                                                          Manager.AppendBS(sTempPath) + strFNew, true);

                                        LongPathFile.Delete(Manager.AppendBS(Manager.objds256.Rows[i].ItemArray[3].ToString()) +
                                                          Manager.objds256.Rows[i].ItemArray[4].ToString());

                                    }
                                }
                            }
                        }
                    }
                    if (System.IO.Directory.Exists(sTemp4256))
                    {
                        // Deletes only the files directly inside TempPath; subfolders such as
                        // LongFileName_Restore and their contents are kept.
                        System.Array.ForEach(System.IO.Directory.GetFiles(sTemp4256), System.IO.File.Delete);
                        Manager.WriteLog("sTemp4256 - " + sTemp4256);
                    }
                }
            }
            catch (Exception exp)
            {
                Manager.WriteLog("Error in MoveFilesToOrgLocation() - " + exp.Message);
            }

        }

        /// <summary>
        /// Returns strFileName when no file of that name exists in the folder; otherwise it
        /// increments intFleCNT and retries with a numbered name. The result of the deepest call
        /// comes back through the shared field strFName, not through the recursive call's return
        /// value.
        /// </summary>
        private string FileNameCreation(string strFolderName, string strFileName)
        {
            string strReturn = null;
            string strNFileName = "";
            if (!string.IsNullOrEmpty(strFileName))
            {
                if (CheckFileAlreayExists(Manager.AppendBS(strFolderName) + strFileName))
                {
                    string strExtn = "";
                    strExtn = Path.GetExtension(strFleName);
                    strNFileName = Path.GetFileNameWithoutExtension(strFleName);
                    intFleCNT = intFleCNT + 1;
                    // The numbered name is always built from strFleName rather than from the name
                    // just tried. Example: "a.txt" exists, so "a(1).txt" is tried; if that exists
                    // too, the next try is "a(2).txt", not "a(1)(2).txt".
                    strFName = strNFileName + "(" + intFleCNT + ")" + strExtn;
                    FileNameCreation(strFolderName, strFName);
                }
                else
                {
                    strFName = strFileName;
                    strReturn = strFileName;
                    return strReturn;
                }
            }
            // An empty strFileName skips the check and returns whatever strFName already holds.
            return strFName;
        }
        private bool CheckFileAlreayExists(string strFileName)
        {
            if (string.IsNullOrEmpty(strFileName))
            {
                return false;
            }
            if (LongPathFile.Exists(strFileName))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Creates every directory along sPat, from the second segment down, returning true on
        /// completion and false on any exception. A path of a single segment returns true without
        /// creating anything.
        /// </summary>
        private bool CreateNewDir(string sPat)
        {
            try
            {
                string strDir = "";
                string[] vArr = sPat.Split(Path.DirectorySeparatorChar);
                if (vArr != null && vArr.Length > 0)
                {
                    if (vArr.Length == 1)
                        return true;
                    else
                    {
                        for (int j = 0; j < vArr.Length; j++)
                        {
                            if (vArr[j] != "")
                            {
                                if (j == 0)
                                {
                                    // Segments 0 and 1 are joined and created together, then j++
                                    // together with the loop increment continues at index 2.
                                    // Example: "C:\A\B" creates "C:\A" and then "C:\A\B".
                                    strDir = Manager.AppendBS(vArr[0].ToString()) + vArr[1].ToString();
                                    LongPathDirectory.Create(strDir);
                                    j++;
                                }
                                else
                                {
                                    strDir = Manager.AppendBS(strDir) + vArr[j].ToString();
                                    LongPathDirectory.Create(strDir);
                                }
                            }
                        }
                        return true;
                    }
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Returns the local backup path including the flag testing whether the local backup has been turned on
        /// </summary>
        private bool GetLocalBackupPath(ref string strPath, string strKey)
        {
            // Stays false unless the flag value reads as "true", compared case-insensitively.
            bool blnFlg = false;
            string strFlg = null;

            try
            {
                RegistryKey objHKLM_SubKeys = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Default);
                RegistryKey objKey = objHKLM_SubKeys.OpenSubKey(REG_CLIENT_SETTINGS);

                try
                {
                    strFlg = objKey.GetValue(strKey).ToString();
                    if (strFlg.ToLower() == "true")
                        blnFlg = true;
                    else
                        blnFlg = false;
                    // If the flag reads but the path value is missing, the catch below also resets
                    // the flag to false, so the result is true only when both values exist.
                    strPath = objKey.GetValue(strKey + "Path").ToString();
                }
                catch (Exception)
                {
                    blnFlg = false;
                    strPath = "";
                }
            }
            catch (Exception)
            {
            }

            // If the base key or subkey itself cannot be read, strPath keeps the caller's value
            // and false is returned.
            return blnFlg;
        }

        /// <summary>
        /// Returns 1 if the restore file should be replaced at restoration, else 0
        /// </summary>
        private string GetRestoreOverrideStatus(string strKey)
        {
            // Returns the stored value as text, so values other than "0" and "1" pass through
            // unchanged.
            string strReplaceFile = null;

            try
            {
                RegistryKey objHKLM_SubKeys = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Default);
                RegistryKey objKey = objHKLM_SubKeys.OpenSubKey(REG_CLIENT_SETTINGS);

                try
                {
                    strReplaceFile = objKey.GetValue(strKey).ToString();
                    if (strReplaceFile == "")
                        strReplaceFile = "0";
                }
                catch (Exception)
                {
                    // A missing value (null ToString throws) is treated the same as an empty one
                    // and gives "0".
                    strReplaceFile = "0";
                }
            }
            catch (Exception)
            {
            }
            // This is still null when opening the registry key throws, since the outer catch
            // assigns nothing.
            return strReplaceFile;
        }

    }
}
