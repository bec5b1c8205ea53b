/*
 * Provides FTP operations on the files of one server subfolder: it lists them into Files_List
 * records, reads remote sizes, uploads with a rate limit and restart enabled, checks an upload by
 * size, and downloads and deletes files. It also reports passive mode and connection state. Every
 * method shares ftpClnt, builds remote paths as AppendFS(sFTPDirectory, subfolder) followed by the
 * file name, and writes extra trace lines only when strNpLog is "True" or "Trans". The two listing
 * methods try several wildcard listing calls in a fixed order. When the result is empty they
 * pause, rebuild and reconnect the client, and call themselves again while SambaFileRetryCNT stays
 * below 5. The single-file methods report failure through sync_Errormsg and a false or zero return
 * value, not through exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Net.Security;
using System.Threading;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Dart.PowerTCP.Ftp;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        /// <summary>
        /// Finds the entry named sFolderName in a root listing and, based on that entry's type and
        /// on which listing call answered, lists its contents into Files_List records; an empty
        /// list comes back when nothing is found or every retry is used up.
        /// </summary>
        private List<Files_List> sync_GetServerFiles_Old(string sFolderName)
        {
            // lsResults holds the root-level listing that locates the folder; lstMyListing holds
            // the folder's contents and, in the Folder branch, is fetched once and reused for any
            // later matching entry.
            Listing lsResults = null;
            Listing lstMyListing = null;

            // Starts empty so that every early return or exception path still hands the caller a
            // non-null list.
            List<Files_List> flServerFiles = new List<Files_List>();

            try
            {
                // Trace output is gated on strNpLog; any other value suppresses it, while
                // exception logging below is unconditional.
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("sync_GetServerFiles(). --> Searching files on Server.", 0, 1);
                }

                // Reset on every call, so the server style is decided fresh from this call's
                // listing result.
                bsNewSambaDR = false;

                // Step from the root folder
                lsResults = DoFTPListing(sFolderName + "*");
                // A null result from DoFTPListing switches to sync_DoFTPListing_New with "*.*";
                // only a non-empty answer from that call marks the server as the newer style and
                // selects the first branch below.
                if (lsResults == null)
                {
                    // Zeroes the retry counter used by sync_DoFTPListing_New before that call, so
                    // this attempt gets its full allowance.
                    SambaRetryCNT = 0;
                    lsResults = sync_DoFTPListing_New(sFolderName + "*.*");
                    if (lsResults != null && lsResults.Count > 0)
                    {
                        bsNewSambaDR = true;
                    }
                }

                // A null or empty root listing skips straight to the reconnect-and-retry block at
                // the end.
                if (lsResults != null)
                {
                    if (lsResults.Count > 0)
                    {
                        foreach (ListEntry i in lsResults)
                        {
                            // Only entries whose name equals sFolderName are handled; the wildcard
                            // listing is used to find the folder itself, and every sibling is
                            // ignored.
                            if (i.Name != sFolderName)
                            {
                                continue;
                            }

                            // In the newer-style branch both Folder and File entries named
                            // sFolderName are expanded; the other branch expands File entries
                            // only.
                            if (bsNewSambaDR)
                            {
                                if (i.Type == EntryType.Folder)
                                {
                                    // search in main folder.
                                    if (lstMyListing == null)
                                    {
                                        // Guarded by the null check, so this listing runs for the
                                        // first matching Folder entry only and later matches reuse
                                        // it.
                                        lstMyListing = sync_DoFTPFileListing(TransferLibrary.AppendFS(this.sFTPDirectory, i.Name) + "*.*", "*.*");
                                    }
                                    // If the listing contains a child with the folder's own name,
                                    // this pass only replaces flServerFiles with a new empty list
                                    // and carries on; nothing is returned yet.
                                    if (lstMyListing != null)
                                    {
                                        foreach (ListEntry lst1 in lstMyListing)
                                        {
                                            if (lst1.Name == sFolderName)
                                            {
                                                flServerFiles = new List<Files_List>();
                                            }
                                            else
                                            {
                                                // here dont search now.
                                            }
                                        }
                                    }

                                    // Fallback chain: each listing form is tried only while every
                                    // earlier one returned null, in the order file-listing "*.*",
                                    // plain listing "*.*", plain listing "*".
                                    if (lstMyListing == null)
                                    {
                                        // try another server method.
                                        lstMyListing = DoFTPListing(TransferLibrary.AppendFS(this.sFTPDirectory, i.Name) + "*.*");
                                    }
                                    if (lstMyListing != null)
                                    {
                                        foreach (ListEntry lst1 in lstMyListing)
                                        {
                                            if (lst1.Name == sFolderName)
                                            {
                                                flServerFiles = new List<Files_List>();
                                            }
                                            else
                                            {
                                                // here dont search now.
                                            }
                                        }
                                    }

                                    // The last fallback drops the extension wildcard, for servers
                                    // whose "*.*" listing returns nothing for names without a dot.
                                    if (lstMyListing == null)
                                    {
                                        // try another server method.
                                        lstMyListing = DoFTPListing(TransferLibrary.AppendFS(this.sFTPDirectory, i.Name) + "*");
                                    }
                                    if (lstMyListing != null)
                                    {
                                        foreach (ListEntry lst1 in lstMyListing)
                                        {
                                            if (lst1.Name == sFolderName)
                                            {
                                                flServerFiles = new List<Files_List>();
                                            }
                                            else
                                            {
                                                // here dont search now.
                                            }
                                        }
                                    }

                                    // Builds the result: a child named like the folder discards
                                    // everything collected so far and returns an empty list at
                                    // once; every other child becomes one record.
                                    if (lstMyListing != null)
                                    {
                                        foreach (ListEntry lst in lstMyListing)
                                        {
                                            if (lst.Name == sFolderName)
                                            {
                                                flServerFiles = new List<Files_List>();
                                                return flServerFiles;
                                            }
                                            else
                                            {
                                                // A zero size in the listing triggers a separate
                                                // size query, because some listing formats report 0;
                                                // the query itself returns 0 on failure, so the
                                                // entry is still added.
                                                if (lst.Size == 0)
                                                {
                                                    long ulSize = 0;
                                                    // Get file size in server
                                                    ulSize = sync_GetFilesizeinServer(sFolderName, lst.Name);
                                                    // Record fields in order: name, size, entry type as
                                                    // text, listing timestamp, and the folder name the
                                                    // entry was found under.
                                                    flServerFiles.Add(new Files_List(lst.Name, ulSize, lst.Type.ToString(), lst.TimeStamp, sFolderName));
                                                }
                                                else
                                                {
                                                    flServerFiles.Add(new Files_List(lst.Name, lst.Size, lst.Type.ToString(), lst.TimeStamp, sFolderName));
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (i.Type == EntryType.File)
                                {
                                    // Unlike the Folder branch, this listing is refetched for
                                    // every matching File entry and replaces any earlier one.
                                    lstMyListing = sync_DoFTPFileListing(TransferLibrary.AppendFS(this.sFTPDirectory, i.Name) + "*.*", "*.*");
                                    if (lstMyListing != null)
                                    {
                                        foreach (ListEntry lst1 in lstMyListing)
                                        {
                                            if (lst1.Name == sFolderName)
                                            {
                                                flServerFiles = new List<Files_List>();
                                            }
                                            else
                                            {
                                                // here dont search now.
                                            }
                                        }
                                    }

                                    // Same fallback order as the Folder branch: plain listing
                                    // "*.*" next, then plain listing "*".
                                    if (lstMyListing == null)
                                    {
                                        // try another server method.
                                        lstMyListing = DoFTPListing(TransferLibrary.AppendFS(this.sFTPDirectory, i.Name) + "*.*");
                                    }
                                    if (lstMyListing != null)
                                    {
                                        foreach (ListEntry lst1 in lstMyListing)
                                        {
                                            if (lst1.Name == sFolderName)
                                            {
                                                flServerFiles = new List<Files_List>();
                                            }
                                            else
                                            {
                                                // here dont search now.
                                            }
                                        }
                                    }

                                    if (lstMyListing == null)
                                    {
                                        // try another server method.
                                        lstMyListing = DoFTPListing(TransferLibrary.AppendFS(this.sFTPDirectory, i.Name) + "*");
                                    }
                                    if (lstMyListing != null)
                                    {
                                        foreach (ListEntry lst1 in lstMyListing)
                                        {
                                            if (lst1.Name == sFolderName)
                                            {
                                                flServerFiles = new List<Files_List>();
                                            }
                                            else
                                            {
                                                // here dont search now.
                                            }
                                        }
                                    }

                                    // Final collecting pass for a File-type match, with the same
                                    // early empty return and zero-size lookup as the Folder
                                    // branch.
                                    if (lstMyListing != null)
                                    {
                                        foreach (ListEntry lst in lstMyListing)
                                        {
                                            if (lst.Name == sFolderName)
                                            {
                                                flServerFiles = new List<Files_List>();
                                                return flServerFiles;
                                            }
                                            else
                                            {
                                                if (lst.Size == 0)
                                                {
                                                    long ulSize = 0;
                                                    // Get file size in server
                                                    ulSize = sync_GetFilesizeinServer(sFolderName, lst.Name);
                                                    flServerFiles.Add(new Files_List(lst.Name, ulSize, lst.Type.ToString(), lst.TimeStamp, sFolderName));
                                                }
                                                else
                                                {
                                                    flServerFiles.Add(new Files_List(lst.Name, lst.Size, lst.Type.ToString(), lst.TimeStamp, sFolderName));
                                                }
                                            }
                                        }
                                    }
                                }
                            } // if new samba dr (Linux or Windos 2008)
                            else
                            {
                                // Older-style servers report the folder as a File entry;
                                // Folder-typed entries produce nothing in this branch.
                                if (i.Type == EntryType.File)
                                {
                                    // search in sub folders.
                                    lstMyListing = DoFTPListing(TransferLibrary.AppendFS(this.sFTPDirectory, i.Name) + "*");
                                    // Here the order starts with the bare "*" listing and falls
                                    // back to the file-listing "*.*" and then plain "*.*".
                                    if (lstMyListing != null)
                                    {
                                        foreach (ListEntry lst1 in lstMyListing)
                                        {
                                            if (lst1.Name == sFolderName)
                                            {
                                                flServerFiles = new List<Files_List>();
                                            }
                                            else
                                            {
                                                // here dont search now.
                                            }
                                        }
                                    }

                                    if (lstMyListing == null)
                                    {
                                        lstMyListing = sync_DoFTPFileListing(TransferLibrary.AppendFS(this.sFTPDirectory, i.Name) + "*.*", "*.*");
                                    }
                                    if (lstMyListing != null)
                                    {
                                        foreach (ListEntry lst1 in lstMyListing)
                                        {
                                            if (lst1.Name == sFolderName)
                                            {
                                                flServerFiles = new List<Files_List>();
                                            }
                                            else
                                            {
                                                // here dont search now.
                                            }
                                        }
                                    }

                                    if (lstMyListing == null)
                                    {
                                        // try another server method.
                                        lstMyListing = DoFTPListing(TransferLibrary.AppendFS(this.sFTPDirectory, i.Name) + "*.*");
                                    }
                                    if (lstMyListing != null)
                                    {
                                        // In this pass a child named like the folder returns the
                                        // empty list immediately, before the collecting pass runs.
                                        foreach (ListEntry lst1 in lstMyListing)
                                        {
                                            if (lst1.Name == sFolderName)
                                            {
                                                flServerFiles = new List<Files_List>();
                                                return flServerFiles;
                                            }
                                            else
                                            {
                                                // here dont search now.
                                            }
                                        }
                                    }

                                    // Collects the children into records, with a size lookup for
                                    // any entry that reports size 0.
                                    if (lstMyListing != null)
                                    {
                                        foreach (ListEntry lst in lstMyListing)
                                        {
                                            if (lst.Name == sFolderName)
                                            {
                                                flServerFiles = new List<Files_List>();
                                                return flServerFiles;
                                            }
                                            else
                                            {
                                                if (lst.Size == 0)
                                                {
                                                    long ulSize = 0;
                                                    // Get file size in server
                                                    ulSize = sync_GetFilesizeinServer(sFolderName, lst.Name);
                                                    flServerFiles.Add(new Files_List(lst.Name, ulSize, lst.Type.ToString(), lst.TimeStamp, sFolderName));
                                                }
                                                else
                                                {
                                                    flServerFiles.Add(new Files_List(lst.Name, lst.Size, lst.Type.ToString(), lst.TimeStamp, sFolderName));
                                                }
                                            }
                                        }
                                    }
                                }

                            } // not samba dr.
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed; flServerFiles keeps whatever was added
                // before the failure, and the retry check below still runs on it.
                WriteLogFile("Excp(sync_GetServerFolders()). -- Ex : " + ex.Message.ToString(), 0, 1);
            }

            // communicate with server 
            if (SambaFileRetryCNT < 5)
            {
                // Only an empty result triggers a retry; a partially filled list from an exception
                // is returned as it is.
                if (flServerFiles == null || flServerFiles.Count == 0)
                {
                    // Pauses one second before reconnecting so the server has time to drop the old
                    // session.
                    System.Threading.Thread.Sleep(1000); //Delay 1 second 
                    // Errors while disconnecting are ignored, because the client is replaced right
                    // after.
                    try
                    {
                        //connect ftp 
                        DisConnectFTP();
                    }
                    catch { };

                    // A new Ftp instance replaces the old one, so event handlers attached to the
                    // previous client do not carry over to it.
                    ftpClnt = new Ftp();

                    // ConnectHSFTP is called only when the new client reports no connection.
                    if (!ftpClnt.Connected)
                    {
                        ConnectHSFTP();
                    }
                    // The counter is incremented before recursing and is never reset here, so
                    // retries across all calls are capped. For example, starting from 0, calls at
                    // counts 0 to 4 recurse and the call at count 5 returns its list as it is.
                    SambaFileRetryCNT++;
                    // The recursive result, which may itself come from further retries, replaces
                    // the empty list.
                    flServerFiles = sync_GetServerFiles_Old(sFolderName);
                }
            } 
            return flServerFiles;
        }

        /// <summary>
        /// Lists the direct children of sFTPDirectory/sFolderName. bwithFileSize asks the server
        /// for the size of any entry whose listing shows 0, and bAllFiles false leaves out the log,
        /// session-info and database-backup files.
        /// </summary>
        public List<Files_List> sync_GetServerFiles(string sFolderName, bool bwithFileSize, bool bAllFiles)
        {
            Listing lsResults = null;

            List<Files_List> flServerFiles = new List<Files_List>();

            try
            {
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("sync_GetServerFiles(). --> Searching files on Server.", 0, 1);
                }

                // Step from the root folder
                lsResults = DoFTPListing(AppendFS(sFTPDirectory, sFolderName) + "*");

                if (lsResults != null)
                {
                    if (lsResults.Count > 0)
                    {
                        foreach (ListEntry i in lsResults)
                        {
                            // A child with the same name as the folder just resets flServerFiles
                            // to a new empty list in this pass; the collecting pass below decides
                            // the return value.
                            if (i.Name == sFolderName)
                            {
                                flServerFiles = new List<Files_List>();
                            }
                            else
                            {
                                // here dont search now.
                            }
                        }
                    }
                }

                // Falls back to the file-listing call with "*.*" only when the plain listing
                // returned null.
                if (lsResults == null)
                {
                    lsResults = sync_DoFTPFileListing(AppendFS(sFTPDirectory, sFolderName) + "*.*", "*.*");
                }
                if (lsResults != null)
                {
                    foreach (ListEntry lst1 in lsResults)
                    {
                        if (lst1.Name == sFolderName)
                        {
                            flServerFiles = new List<Files_List>();
                        }
                        else
                        {
                            // here dont search now.
                        }
                    }
                }

                // Last fallback, tried only if both earlier listing calls returned null.
                if (lsResults == null)
                {
                    // try another server method.
                    lsResults = DoFTPListing(AppendFS(sFTPDirectory, sFolderName) + "*.*");
                }
                if (lsResults != null)
                {
                    // A child named like the folder makes the method return an empty list here,
                    // before any record is built.
                    foreach (ListEntry lst1 in lsResults)
                    {
                        if (lst1.Name == sFolderName)
                        {
                            flServerFiles = new List<Files_List>();
                            return flServerFiles;
                        }
                        else
                        {
                            // here dont search now.
                        }
                    }
                }

                // Collecting pass: the three branches below differ only in where the size comes
                // from and whether excluded names are filtered.
                if (lsResults != null)
                {
                    foreach (ListEntry lst in lsResults)
                    {
                        if (lst.Name == sFolderName)
                        {
                            flServerFiles = new List<Files_List>();
                            return flServerFiles;
                        }
                        else
                        {
                            // With bwithFileSize false, listed sizes are kept as they are,
                            // including zeros.
                            if (bwithFileSize)
                            {
                                if (lst.Size == 0)
                                {
                                    // The size query returns 0 when it fails, so a failed lookup
                                    // still yields a record with size 0.
                                    long ulSize = 0;
                                    // Get file size in server
                                    ulSize = sync_GetFilesizeinServer(sFolderName, lst.Name);

                                    // bAllFiles true adds every child without name filtering.
                                    if (bAllFiles)
                                    {
                                        flServerFiles.Add(new Files_List(lst.Name, ulSize, lst.Type.ToString(), lst.TimeStamp, sFolderName));
                                    }
                                    else
                                    {
                                        // Names are compared in lowercase. For example, "Logs.ZIP"
                                        // matches exactly, and "old_backup!MDF{1}.bak" matches
                                        // through Contains. Matching entries are skipped by
                                        // continue and never added.
                                        if (lst.Name.ToLower() == "logs.zip" || lst.Name.ToLower() == "%session$info.ini" ||
                                           lst.Name.ToLower().Contains("backup!mdb{") || lst.Name.ToLower().Contains("backup!mdf{"))
                                        {
                                            // dont send log file.
                                            // dont send session info file.
                                            // dont send mdb file.
                                            // dont send mdf file
                                            continue;
                                        }
                                        flServerFiles.Add(new Files_List(lst.Name, ulSize, lst.Type.ToString(), lst.TimeStamp, sFolderName));
                                    }
                                }
                                else
                                {
                                    // Non-zero listed size: the same filter applies, using the
                                    // size from the listing directly.
                                    if (bAllFiles)
                                    {
                                        flServerFiles.Add(new Files_List(lst.Name, lst.Size, lst.Type.ToString(), lst.TimeStamp, sFolderName));
                                    }
                                    else
                                    {
                                        if (lst.Name.ToLower() == "logs.zip" || lst.Name.ToLower() == "%session$info.ini" ||
                                           lst.Name.ToLower().Contains("backup!mdb{") || lst.Name.ToLower().Contains("backup!mdf{"))
                                        {
                                            // dont send log file.
                                            // dont send session info file.
                                            // dont send mdb file.
                                            // dont send mdf file
                                            continue;
                                        }
                                        flServerFiles.Add(new Files_List(lst.Name, lst.Size, lst.Type.ToString(), lst.TimeStamp, sFolderName));
                                    }
                                }
                            } // bwithFileSize
                            else
                            {
                                // No size lookups in this branch; the same name filter applies
                                // when bAllFiles is false.
                                if (bAllFiles)
                                {
                                    flServerFiles.Add(new Files_List(lst.Name, lst.Size, lst.Type.ToString(), lst.TimeStamp, sFolderName));
                                }
                                else
                                {
                                    if (lst.Name.ToLower() == "logs.zip" || lst.Name.ToLower() == "%session$info.ini" ||
                                           lst.Name.ToLower().Contains("backup!mdb{") || lst.Name.ToLower().Contains("backup!mdf{"))
                                    {
                                        // dont send log file.
                                        // dont send session info file.
                                        // dont send mdb file.
                                        // dont send mdf file
                                        continue;
                                    }
                                    flServerFiles.Add(new Files_List(lst.Name, lst.Size, lst.Type.ToString(), lst.TimeStamp, sFolderName));
                                }
                            }// not bwithFileSize
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and whatever was collected so far is kept; the
                // empty-result retry below still applies.
                WriteLogFile("Excp(sync_GetServerFolders()). -- Ex : " + ex.Message.ToString(), 0, 1);
            }

            // communicate with server 
            if (SambaFileRetryCNT < 5)
            {
                // An empty result, whether from a missing folder, a name clash or an exception
                // before any record was added, triggers the shared reconnect-and-retry.
                if (flServerFiles == null || flServerFiles.Count == 0)
                {
                    System.Threading.Thread.Sleep(1000); //Delay 1 second 
                    try
                    {
                        //connect ftp 
                        DisConnectFTP();
                    }
                    catch { };

                    // The old client instance is dropped even if disconnecting failed.
                    ftpClnt = new Ftp();

                    if (!ftpClnt.Connected)
                    {
                        ConnectHSFTP();
                    }
                    // Shares SambaFileRetryCNT with sync_GetServerFiles_Old, so retries by either
                    // method count toward the same limit of 5.
                    SambaFileRetryCNT++;
                    // Recurses with the same flags so filtering and size lookup stay consistent
                    // across retries.
                    flServerFiles = sync_GetServerFiles(sFolderName, bwithFileSize, bAllFiles);
                }
            } 
            return flServerFiles;
        }

        /// <summary>
        /// Returns the server-reported size of one file in a subfolder. It reconnects through
        /// ConnectHSFTP if needed and returns 0 on any failure, so callers must check sync_Errormsg
        /// to tell an error from an empty file.
        /// </summary>
        public long sync_GetFilesizeinServer(string sSubFolder, string sFileName)
        {
            // Cleared first so a stale message from an earlier call cannot be taken as this call's
            // error.
            sync_Errormsg = "";

            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling sync_GetFilesizeinServer().", 0, 1);
                WriteLogFile("sync_GetFilesizeinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("sync_GetFilesizeinServer(). --> sFileName : " + sFileName, 0, 1);
            }

            try
            {
                long ulFileSize = 0;

                // Uses the current connection when one is live; otherwise it reconnects once
                // before querying.
                if (ftpClnt.Connected)
                {
                    ulFileSize = ftpClnt.GetSize(TransferLibrary.AppendFS(this.sFTPDirectory, sSubFolder) + sFileName);
                }
                else if (ConnectHSFTP())
                {
                    ulFileSize = ftpClnt.GetSize(TransferLibrary.AppendFS(this.sFTPDirectory, sSubFolder) + sFileName);
                }
                else
                {
                    // No exception is raised when reconnecting fails; the message and the 0 return
                    // are the only signal.
                    sync_Errormsg = "Unable to connect ftp server.";
                    return 0;
                }
                return ulFileSize;
            }
            catch (Exception ex)
            {
                // The exception text is stored for the caller and logged together with both path
                // parts.
                string strExMsg = ex.Message;

                sync_Errormsg = strExMsg;

                WriteLogFile("Excp(sync_GetFilesizeinServer()). -- Ex : " + strExMsg, 0, 1);
                WriteLogFile("sync_GetFilesizeinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("sync_GetFilesizeinServer(). --> sFileName : " + sFileName, 0, 1);

                return 0;
            }
        }

        // RBAdmin - Start
        public string IsPassive()
        {
            // Reports the client's passive flag as the text "Passive" or "Active"; any exception,
            // for example from a null ftpClnt, is logged and reported as "Active".
            string strPsv = "Active";
            try
            {
                if (ftpClnt.Passive == true)
                    return "Passive";
                else
                    return strPsv;
            }
            catch (Exception e)
            {
                WriteLogFile("Excp(IsPassive()). Ex -- " + e.Message.ToString(), 0, 1);
                return strPsv;
            }
        }
        // RBAdmin - End

        /* RBBackup - Start*/
        public bool TC_TransferFiletoServer(string sFile, string sSubFolder, string sDestFileName, int Throttle, int Timeout, string sOrgFilename, long lngTraPrepSize)
        {
            // Uploads sFile to sFTPDirectory/sSubFolder under sDestFileName plus the sFileExt
            // suffix. It returns true once Put completes, returns false on cancel or on a failed
            // reconnect, and hands other failures to RetryTransferFiletoServer.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling TC_TransferFiletoServer().", 0, 1);

                WriteLogFile("TC_TransferFiletoServer(). --> Restart Supported : " + bRestartSupported.ToString(), 0, 1);
            }

            // A cancelled backup stops before any handler is attached or any connection is made.
            if (this.BackupProgressStatus == "Cancel")
            {
                return false;
            }

            try
            {
                // progress
                ftpClnt.Progress += new Dart.PowerTCP.Ftp.FtpProgressEventHandler(ftpClient_Progress);
                // Progress, trace and connection-change handlers are attached with += on each
                // call, and any error while attaching them is ignored so the upload still
                // proceeds.
                ftpClnt.Trace += new SegmentEventHandler(ftpClnt_Trace);
                ftpClnt.ConnectedChanged += new EventHandler(ftpClnt_ConnectedChanged);
            }
            catch (Exception ex)
            {
            }

            try
            {
                // If the client is connected, the upload goes ahead on it; otherwise it reconnects
                // once through ConnectHSFTP.
                if (ftpClnt.Connected)
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Ftp connected.", 0, 1);
                    }

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("TC_TransferFiletoServer step 1.", 0, 1);
                        WriteLogFile("TC_TransferFiletoServer(). --> sFile : " + sFile, 0, 1);
                        WriteLogFile("TC_TransferFiletoServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                        WriteLogFile("TC_TransferFiletoServer(). --> sDestFileName : " + sDestFileName, 0, 1);
                        WriteLogFile("TC_TransferFiletoServer(). --> bUsePassive : " + bUsePassive.ToString(), 0, 1);
                    }

                    // RBBackup TIR 13/04/07 - Start
                    ftpClnt.Restart = true;
                    // RBBackup TIR 13/04/07 - End

                    if (Throttle > 0)
                    {
                        // A Throttle of 0 or less leaves MaxTransferRate unchanged, so a rate set
                        // by an earlier call on the same client stays in effect.
                        ftpClnt.MaxTransferRate = Throttle;
                    }

                    // The remote name is sDestFileName with the sFileExt field appended; the
                    // SendDB variant below uploads without this suffix.
                    ftpClnt.Put(sFile, TransferLibrary.AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName + sFileExt);

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("TC_TransferFiletoServer step 2.", 0, 1);
                    }

                    return true;
                }
                else
                {
                    WriteLogFile("TC_TransferFiletoServer(). --> Ftp is disconnected.", 0, 1);
                    WriteLogFile("TC_TransferFiletoServer(). --> Trying to reconnect ftp.", 0, 1);
                    // After a successful reconnect the upload is retried once; an exception here
                    // returns false directly and does not reach RetryTransferFiletoServer.
                    if (ConnectHSFTP())
                    {
                        WriteLogFile("TC_TransferFiletoServer(). --> Ftp is re-connected.", 0, 1);
                        try
                        {
                            ftpClnt.Restart = true;

                            if (Throttle > 0)
                            {
                                ftpClnt.MaxTransferRate = Throttle;
                            }

                            ftpClnt.Put(sFile, TransferLibrary.AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName + sFileExt);

                            return true;
                        }
                        catch (Exception e)
                        {
                            WriteLogFile("Excp(TC_TransferFiletoServer()).. Ex -- " + e.Message.ToString(), 0, 1);
                            WriteLogFile("TC_TransferFiletoServer(). File : " + sFile.ToString(), 0, 1);
                            return false;
                        }
                    }
                    else
                    {
                        // Reconnect failure returns false with no further retry.
                        WriteLogFile("TC_TransferFiletoServer(). --> Re-try failed.", 0, 1);
                        WriteLogFile("TC_TransferFiletoServer(). File : " + sFile.ToString(), 0, 1);
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                // The reaction depends on the exception text. A "150 Opening Binary mode" message
                // takes no action; a PASV request sends PASV; a closed control connection or a
                // failed connection attempt logs out; any other message is only logged when
                // tracing is on.
                if (!ex.Message.ToString().Contains("150 Opening Binary mode data connection"))
                {
                    if (ex.Message.ToString().Contains("Request: PASV"))
                    {
                        // The PASV command is sent in the catch block itself; an exception from
                        // this call is not caught here.
                        ftpClnt.SendCommand("PASV");
                    }
                    else if (ex.Message.ToString().Contains("Control connection unexpectedly closed"))
                    {
                        Logout(); // disconnect
                    }
                    else if (ex.Message.ToString().Contains("A connection attempt failed"))
                    {
                        Logout(); // disconnect
                    }
                    else if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Excp(TC_TransferFiletoServer()). Ex -- " + ex.Message.ToString(), 0, 1);
                        WriteLogFile("TC_TransferFiletoServer(). --> sFile : " + sFile, 0, 1);
                        WriteLogFile("TC_TransferFiletoServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                        WriteLogFile("TC_TransferFiletoServer(). --> sDestFileName : " + sDestFileName, 0, 1);
                    }
                }

                // Checked again after the failure, so a cancel raised during the transfer is
                // respected before any retry.
                if (this.BackupProgressStatus == "Cancel")
                {
                    return false;
                }

                // The retry receives the same arguments except lngTraPrepSize, and its result
                // becomes this method's result.
                if (RetryTransferFiletoServer(sFile, sSubFolder, sDestFileName, Throttle, Timeout, sOrgFilename) == true)
                {
                    return true;
                }
                else
                {
                    WriteLogFile("TC_TransferFiletoServer(). --> Re-try failed.", 0, 1);
                    WriteLogFile("TC_TransferFiletoServer(). File : " + sFile.ToString(), 0, 1);
                    return false;
                }
            }
        }

        /// <summary>
        /// Same upload flow as TC_TransferFiletoServer, but the remote name is sDestFileName
        /// exactly, with no sFileExt suffix, and the local file's existence is logged first.
        /// </summary>
        public bool TC_TransferFiletoServer_SendDB(string sFile, string sSubFolder, string sDestFileName, int Throttle, int Timeout, string sOrgFilename, long lngTraPrepSize)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling TC_TransferFiletoServer_SendDB().", 0, 1);

                WriteLogFile("TC_TransferFiletoServer_SendDB(). --> Restart Supported : " + bRestartSupported.ToString(), 0, 1);
            }

            // Only logs whether the local file exists, regardless of strNpLog; a missing file
            // still goes on to the upload attempt.
            if (!File.Exists(sFile))
                WriteLogFile("File Not Exists - " + sFile, 0, 1);
            else
                WriteLogFile("File Exists - " + sFile, 0, 1);


            // Cancellation is checked after the existence log, so a cancelled run still writes
            // that log line.
            if (this.BackupProgressStatus == "Cancel")
            {
                return false;
            }

            try
            {
                // progress
                ftpClnt.Progress += new Dart.PowerTCP.Ftp.FtpProgressEventHandler(ftpClient_Progress);
                // Handlers are attached with += on each call, as in the other upload method;
                // errors while attaching are ignored.
                ftpClnt.Trace += new SegmentEventHandler(ftpClnt_Trace);
                ftpClnt.ConnectedChanged += new EventHandler(ftpClnt_ConnectedChanged);
            }
            catch (Exception ex)
            {
            }

            try
            {
                if (ftpClnt.Connected)
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Ftp connected.", 0, 1);
                    }

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("TC_TransferFiletoServer_SendDB step 1.", 0, 1);
                        WriteLogFile("TC_TransferFiletoServer_SendDB(). --> sFile : " + sFile, 0, 1);
                        WriteLogFile("TC_TransferFiletoServer_SendDB(). --> sSubFolder : " + sSubFolder, 0, 1);
                        WriteLogFile("TC_TransferFiletoServer_SendDB(). --> sDestFileName : " + sDestFileName, 0, 1);
                        WriteLogFile("TC_TransferFiletoServer_SendDB(). --> bUsePassive : " + bUsePassive.ToString(), 0, 1);
                    }

                    // RBBackup TIR 13/04/07 - Start
                    ftpClnt.Restart = true;
                    // RBBackup TIR 13/04/07 - End

                    if (Throttle > 0)
                    {
                        ftpClnt.MaxTransferRate = Throttle;
                    }

                    // No sFileExt is appended here, so the server name matches sDestFileName
                    // exactly.
                    ftpClnt.Put(sFile, TransferLibrary.AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName);

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("TC_TransferFiletoServer_SendDB step 2.", 0, 1);
                    }

                    return true;
                }
                else
                {
                    WriteLogFile("TC_TransferFiletoServer_SendDB(). --> Ftp is disconnected.", 0, 1);
                    WriteLogFile("TC_TransferFiletoServer_SendDB(). --> Trying to reconnect ftp.", 0, 1);
                    // One reconnect through ConnectHSFTP; an upload failure after it returns false
                    // without calling the retry routine.
                    if (ConnectHSFTP())
                    {
                        WriteLogFile("TC_TransferFiletoServer_SendDB(). --> Ftp is re-connected.", 0, 1);
                        try
                        {
                            ftpClnt.Restart = true;

                            if (Throttle > 0)
                            {
                                ftpClnt.MaxTransferRate = Throttle;
                            }

                            ftpClnt.Put(sFile, TransferLibrary.AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName);

                            return true;
                        }
                        catch (Exception e)
                        {
                            WriteLogFile("Excp(TC_TransferFiletoServer_SendDB()).. Ex -- " + e.Message.ToString(), 0, 1);
                            WriteLogFile("TC_TransferFiletoServer_SendDB(). File : " + sFile.ToString(), 0, 1);
                            return false;
                        }
                    }
                    else
                    {
                        WriteLogFile("TC_TransferFiletoServer_SendDB(). --> Re-try failed.", 0, 1);
                        WriteLogFile("TC_TransferFiletoServer_SendDB(). File : " + sFile.ToString(), 0, 1);
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                // Same text-based reaction to the exception as the other upload method: send PASV,
                // log out, or log the details.
                if (!ex.Message.ToString().Contains("150 Opening Binary mode data connection"))
                {
                    if (ex.Message.ToString().Contains("Request: PASV"))
                    {
                        ftpClnt.SendCommand("PASV");
                    }
                    else if (ex.Message.ToString().Contains("Control connection unexpectedly closed"))
                    {
                        Logout(); // disconnect
                    }
                    else if (ex.Message.ToString().Contains("A connection attempt failed"))
                    {
                        Logout(); // disconnect
                    }
                    else if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Excp(TC_TransferFiletoServer_SendDB()). Ex -- " + ex.Message.ToString(), 0, 1);
                        WriteLogFile("TC_TransferFiletoServer_SendDB(). --> sFile : " + sFile, 0, 1);
                        WriteLogFile("TC_TransferFiletoServer_SendDB(). --> sSubFolder : " + sSubFolder, 0, 1);
                        WriteLogFile("TC_TransferFiletoServer_SendDB(). --> sDestFileName : " + sDestFileName, 0, 1);
                    }
                }

                if (this.BackupProgressStatus == "Cancel")
                {
                    return false;
                }

                // Falls back to the same retry routine as the non-DB upload, passing this method's
                // arguments.
                if (RetryTransferFiletoServer(sFile, sSubFolder, sDestFileName, Throttle, Timeout, sOrgFilename) == true)
                {
                    return true;
                }
                else
                {
                    WriteLogFile("TC_TransferFiletoServer_SendDB(). --> Re-try failed.", 0, 1);
                    WriteLogFile("TC_TransferFiletoServer_SendDB(). File : " + sFile.ToString(), 0, 1);
                    return false;
                }
            }
        }

        /// <summary>
        /// Confirms an upload by comparing the server's size with PrepSize. A PrepSize of 0 passes
        /// without contacting the server; otherwise it passes only when the server size is positive
        /// and equal to PrepSize. For example, PrepSize 1024 with server size 1024 gives true, and
        /// 1000 gives false.
        /// </summary>
        public bool TC_VerifyFileinServer(string sSubFolder, string sFileName, long PrepSize)
        { // RBBackup - TIR Security 3.2.27 Start
            sync_Errormsg = ""; // diCREdbSyncFTP

            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling TC_VerifyFileinServer().", 0, 1);
                WriteLogFile("TC_VerifyFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("TC_VerifyFileinServer(). --> sFileName : " + sFileName, 0, 1);
            }

            try
            {
                long ulFileSize = 0;

                // Returns before any server call, so an unreachable server still passes when
                // PrepSize is 0.
                if (PrepSize == 0)
                {
                    // file trapping is disabled. so no check.
                    return true;
                }

                // Reconnects through ConnectFTP here, not ConnectHSFTP as the listing and upload
                // methods do.
                if (ftpClnt.Connected)
                {
                    ulFileSize = ftpClnt.GetSize(TransferLibrary.AppendFS(this.sFTPDirectory, sSubFolder) + sFileName);
                }
                else if (ConnectFTP())
                {
                    ulFileSize = ftpClnt.GetSize(TransferLibrary.AppendFS(this.sFTPDirectory, sSubFolder) + sFileName);
                }
                else
                {
                    sync_Errormsg = "Unable to connect ftp server.";
                    return false;
                }

                // A server size of 0, whether the file is empty or missing, fails the check.
                if (ulFileSize > 0)
                {
                    if (PrepSize == ulFileSize)
                    {
                        return true;
                    }
                    else
                    {
                        // A size mismatch sets the same message text as a missing file, so the
                        // message alone does not separate the two cases.
                        sync_Errormsg = "File not exist in server.";
                        return false;
                    }
                }
                else
                {
                    sync_Errormsg = "File not exist in server.";
                    return false;
                }
            }
            catch (Exception ex)
            { // RBBackup - TIR Security 16.2.26 End
                // Any exception, such as GetSize failing for a missing remote file, is stored in
                // sync_Errormsg, logged, and reported as false.
                string strExMsg = ex.Message;

                sync_Errormsg = strExMsg;

                WriteLogFile("Excp(TC_VerifyFileinServer()). -- Ex : " + strExMsg, 0, 1);
                WriteLogFile("TC_VerifyFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("TC_VerifyFileinServer(). --> sFileName : " + sFileName, 0, 1);

                return false;
            }
        }

        /// <summary>
        /// Copies one server file from sFTPDirectory/sSubFolder to sLocalFileName, reconnecting
        /// through ConnectFTP if needed. It returns true once Get finishes and false, with
        /// sync_Errormsg set, on any failure.
        /// </summary>
        public bool TC_DownloadFileinServer(string sSubFolder, string sServerFileName, string sLocalFileName)
        {
            sync_Errormsg = ""; // diCREdbSyncFTP

            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling TC_DownloadFileinServer().", 0, 1);
                WriteLogFile("TC_DownloadFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("TC_DownloadFileinServer(). --> sServerFileName : " + sServerFileName, 0, 1);
                WriteLogFile("TC_DownloadFileinServer(). --> sLocalFileName : " + sLocalFileName, 0, 1);
            }

            try
            {
                // The live connection is used when available; otherwise there is one reconnect
                // attempt before giving up.
                if (ftpClnt.Connected)
                {
                    ftpClnt.Get(TransferLibrary.AppendFS(this.sFTPDirectory, sSubFolder) + sServerFileName, sLocalFileName);
                    return true;
                }
                else if (ConnectFTP())
                {
                    ftpClnt.Get(TransferLibrary.AppendFS(this.sFTPDirectory, sSubFolder) + sServerFileName, sLocalFileName);
                    return true;
                }
                else
                {
                    sync_Errormsg = "Unable to connect ftp server.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The exception text is kept for the caller, and both the remote and local names
                // are logged.
                string strExMsg = ex.Message;

                sync_Errormsg = strExMsg;

                WriteLogFile("Excp(TC_DownloadFileinServer()). -- Ex : " + strExMsg, 0, 1);
                WriteLogFile("TC_DownloadFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("TC_DownloadFileinServer(). --> sServerFileName : " + sServerFileName, 0, 1);
                WriteLogFile("TC_DownloadFileinServer(). --> sLocalFileName : " + sLocalFileName, 0, 1);

                return false;
            }
        }

        // RBT5UPG -- Start
        public bool TC_DeleteFileinServer(string sSubFolder, string sFileName)
        {
            // Deletes one server file in sFTPDirectory/sSubFolder. It follows the same connect,
            // then reconnect through ConnectFTP, then report-through-sync_Errormsg pattern as the
            // download method.
            sync_Errormsg = ""; // diCREdbSyncFTP

            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling TC_DeleteFileinServer().", 0, 1);
                WriteLogFile("TC_DeleteFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("TC_DeleteFileinServer(). --> sFileName : " + sFileName, 0, 1);
            }

            try
            {
                // Returns true as soon as Delete completes; a failed delete shows up only as an
                // exception caught below.
                if (ftpClnt.Connected)
                {
                    ftpClnt.Delete(TransferLibrary.AppendFS(this.sFTPDirectory, sSubFolder) + sFileName);
                    return true;
                }
                else if (ConnectFTP())
                {
                    ftpClnt.Delete(TransferLibrary.AppendFS(this.sFTPDirectory, sSubFolder) + sFileName);
                    return true;
                }
                else
                {
                    sync_Errormsg = "Unable to connect ftp server.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The failure text is stored in sync_Errormsg and logged with the subfolder and
                // file name; the method returns false.
                string strExMsg = ex.Message;

                sync_Errormsg = strExMsg;

                WriteLogFile("Excp(TC_DeleteFileinServer()). -- Ex : " + strExMsg, 0, 1);
                WriteLogFile("TC_DeleteFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("TC_DeleteFileinServer(). --> sFileName : " + sFileName, 0, 1);

                return false;
            }
        }

        // RBT5UPG -- End
        /* RBAdmin API - Start */

        public bool IsFTPConnected()
        {
            // Reads ftpClnt.Connected and returns false instead of throwing if the read fails, for
            // example when ftpClnt is null.
            bool bFTPC = false;
            try
            {
                bFTPC = ftpClnt.Connected;
            }
            catch (Exception e)
            {
                bFTPC = false;
            }
            return bFTPC;
        }

    }
}
