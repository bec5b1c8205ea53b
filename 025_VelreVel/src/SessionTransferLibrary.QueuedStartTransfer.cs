/*
 * Polls an FTP server directory in a background task and copies each listed entry into the local
 * folder. Each pass empties the shared transfer queue, lists the remote names and maps every name
 * to a path under localPath through ResolveLocalFile. An entry is queued as an FtpTransfer when
 * ShouldTransfer returns false; otherwise it is downloaded at once, after its Files row and
 * scheduled route are read. Passes repeat while database.advanceDirectory accepts remotePath, and
 * that result is also stored in advanceToNextDirectory.
 */
using System;
using System.Text;
using System.Data;
using System.IO;
using System.Threading;
using System.Collections.Concurrent;
using System.Linq;

using RBSysLibNet82;
using DESBytes;
using RBRBPostTransfer;

using System.Security.Cryptography;


using Dart.Ftp;
using Dart.PowerTCP.Ftp;


using System.Threading.Tasks;
using Xceed.Zip;
using Xceed.FileSystem;
using Xceed.Compression;
using System.Reflection.Emit;
using Delimon.Win32.IO;
using System.Net.Mail;


namespace VelreVel
{
    public partial class SessionTransferLibrary
    {
        /// <summary>
        /// The returned task runs the whole polling loop, sharing transferQueue with callers;
        /// whatever sits in the queue is discarded at the start of each pass.
        /// </summary>
        private Task StartTransfer(Dart.Ftp.Ftp ftp, ConcurrentQueue<FtpTransfer> transferQueue, string remotePath)

        {
            // Logging happens only for the exact values "True", "Trans" or "Session", compared
            // case-sensitively.
            if (this.strNpLog == "True" || this.strNpLog == "Trans" || this.strNpLog == "Session")
                WriteLogFile("Calling StartTransfer()...", 0, 1, 0, "");


            int iRecCount = 0;
            string sBBOrigName = "";
            long lngBBCatID = 0;
            int iMMPCount = 1000;
            string sDestFileName = "", sSourcePath = "", sorgFilePath = "", sTfrSubFolder = "";
            int intFileID = 0;
            long intLPathID = 0, lngTraOrigSize = 0, lngTraPrepSize = 0;
            string sProcessStage = "", sFilePathforDrateRel = "", Extension = "";
            bool bRetryInteg = false;
            bool IsPluginFile = false;
            string sPlugin = "";
            string sBatchConnStrMDB = string.Empty;
            string sTransConnStr = string.Empty;
            DataTable dtSplt = new DataTable();
            long CatID = 0;
            String sBasePatchName = "";
            int intPatchCount = 0;
            int intPatchStatus = 0;
            String sLastBaseName = "";
            int intPatchCount1 = 0;

            return Task.Run(() =>
            {
                do
                {

                    // Draining first means that after a pass the queue holds only entries from the
                    // latest listing.
                    FtpTransfer throwAway;
                    while (transferQueue.TryDequeue(out throwAway)) ;

                    string[] remote_files = ftp.GetNameList(remotePath);

                    // A null listing ends the task outright, without asking the database whether
                    // to advance.
                    if (remote_files == null) return;

                    foreach (string file in remote_files)
                    {
                        // Names that are empty or resolve outside localPath give null and are
                        // skipped, neither queued nor downloaded.
                        string localFile = ResolveLocalFile(localPath, file);
                        if (localFile == null)
                            continue;

                        if (!ShouldTransfer(file))
                        {
                            transferQueue.Enqueue(new FtpTransfer
                            {
                                RemoteFile = file,
                                LocalFile = localFile
                            });
                        }
                        else
                        {
                            string strPreZipFirst = "N";
                            string currentPath = "";
                            long intFiletPIfID = 0;
                            string sIsSchedRmt = "";

                            // Doubling single quotes keeps a name such as a'b.txt inside the SQL
                            // literal as a''b.txt; a null remotePath is matched as an empty
                            // string.
                            DataSet dsFiles = database.DBGetDataSet("Select FileID, PreZipJobs from Files where DirectoryPath = '" + (remotePath ?? "").Replace("'", "''") + "' and filename = '" + (file ?? "").Replace("'", "''") + "'");

                            if (dsFiles != null)
                            {
                                // Only the first matching row is read; with no row the file ID
                                // stays 0 and strPreZipFirst stays "N".
                                if (dsFiles.Tables[0].Rows.Count > 0)
                                {

                                    intFiletPIfID = Convert.ToInt64(dsFiles.Tables[0].Rows[0]["FileID"]);

                                    if (dsFiles.Tables[0].Rows[0]["PreZipJobs"].ToString() == "1")
                                        strPreZipFirst = "Y";
                                }
                            }

                            // If construction fails the error is logged and audTemp stays null, so
                            // the next block throws, logs again, and the download still goes
                            // ahead.
                            both.RBCK_AuditLibrary audTemp = null;
                            try
                            {
                                audTemp = new both.RBCK_AuditLibrary(database.sConnType, database.sDBServer, database.sDatabaseName, database.sLoginName, database.sLoginPwd);
                            }
                            catch (Exception e)
                            {
                                WriteLogFile(e.Message);
                            }

                            try
                            {
                                DataSet schDtSet = audTemp.GetPlatfOpts(Convert.ToInt64(BatchJobRow["SystemID"]), intFileID);
                                if (schDtSet != null)
                                {
                                    string sSchedDirLoc = "";
                                    string sSchedRemDirLoc = "";
                                    string sSchedTransID = "";

                                    // Route 10 fills the local and remote directory locations by
                                    // reference.
                                    audTemp.GetScheduledRoute(10, ref sSchedDirLoc, ref sSchedRemDirLoc, schDtSet, ref sSchedTransID);

                                    // Exact, case-sensitive matches on both paths give "Y"; when
                                    // no options come back sIsSchedRmt keeps its empty value.
                                    if ((localPath == sSchedDirLoc) && (remotePath == sSchedRemDirLoc))
                                    {
                                        sIsSchedRmt = "Y";
                                    }
                                    else
                                        sIsSchedRmt = "N";
                                }
                            }
                            catch (Exception e)
                            {
                                WriteLogFile(e.Message);
                            }

                            // FileMode.Create replaces any existing local file, and the whole
                            // response is held in memory before it is written.
                            var response = ftp.GetFile(file);
                            var _temp = new System.IO.FileStream(localFile, System.IO.FileMode.Create);
                            // The bytes are written out as they came from the server.
                            byte[] data = response.GetData();
                            _temp.Write(data, 0, data.Length);

                            _temp.Close();
                            _temp.Dispose();
                        }
                    }

                    // Each pass except one on the root path waits five seconds before the loop
                    // condition is checked.
                    if (remotePath != "/")
                    {
                        Thread.Sleep(5000);
                    }

                } while (advanceToNextDirectory = database.advanceDirectory(remotePath));

            });

        }

        /// <summary>
        /// Returns baseDir joined with name, or null when name is empty or its full path falls
        /// outside baseDir; with base C:\data, sub\a.txt gives C:\data\sub\a.txt, but ..\x.txt
        /// resolves to C:\x.txt and gives null.
        /// </summary>
        private static string ResolveLocalFile(string baseDir, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // The trailing separator stops a sibling such as C:\data2 from passing the prefix test
            // for C:\data.
            string prefix = root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? root : root + System.IO.Path.DirectorySeparatorChar;
            string full = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, name));
            // Comparison ignores case; a rooted name makes Combine return that name alone, so it
            // passes only when it already lies inside root.
            if (!full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                return null;
            // The result keeps the caller's form of baseDir rather than the resolved root.
            return System.IO.Path.Combine(baseDir ?? "", name);
        }
    }
}
