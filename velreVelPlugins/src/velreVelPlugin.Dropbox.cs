// Dropbox through its .NET client: store files go to /<subfolder>/<store name>, in upload-session chunks of
// Dropbox_ChunkSize bytes.
using System;
using System.IO;
using System.Threading.Tasks;
using Dropbox.Api;
using Dropbox.Api.Files;

namespace velreVelPlugins
{
    public partial class velreVelPlugin
    {
        /// <summary>
        /// Uploads through an upload session. The first chunk starts the session, each later chunk
        /// is appended at the running offset, and the finish call commits the file at sPath in
        /// overwrite mode. It logs and returns false on any exception.
        /// </summary>
        public async Task<bool> UploadFileToDropboxAsync(string sSubFolder, string sFilePath, string sOriginalFileName)
        {
            string sPath = DropboxPath(sSubFolder, sFilePath);
            try
            {
                using (DropboxClient client = GetDropboxClient())
                using (FileStream stream = new FileStream(sFilePath, FileMode.Open, FileAccess.Read))
                {
                    byte[] buffer = new byte[Dropbox_ChunkSize];
                    int iRead = ReadChunk(stream, buffer);
                    // The session is started even when the first read returns 0 bytes. An empty
                    // file therefore still runs through start and finish, and the finish call is
                    // made at offset 0.
                    UploadSessionStartResult session = await client.Files.UploadSessionStartAsync(body: new MemoryStream(buffer, 0, iRead));
                    ulong lngOffset = 0;
                    int iChunk = 1;
                    while (true)
                    {
                        WriteLog("Dropbox: " + sPath + " chunk " + iChunk + " at " + lngOffset + " (" + iRead + " bytes)", 2, DebugLog);
                        // The offset counts the bytes already sent, and it has to grow before the
                        // next append because the cursor tells the service where that chunk
                        // belongs. Example: with Dropbox_ChunkSize 4 and a 10-byte file, start
                        // sends 4 bytes, appends go at offsets 4 (4 bytes) and 8 (2 bytes), and
                        // finish runs at 10.
                        lngOffset += (ulong)iRead;
                        iRead = ReadChunk(stream, buffer);
                        if (iRead == 0) break;
                        await client.Files.UploadSessionAppendV2Async(new UploadSessionCursor(session.SessionId, lngOffset), body: new MemoryStream(buffer, 0, iRead));
                        iChunk++;
                    }
                    // Finish sends an empty body because every byte has already gone out in start
                    // or append. Its cursor offset equals the total length sent.
                    await client.Files.UploadSessionFinishAsync(new UploadSessionCursor(session.SessionId, lngOffset), new CommitInfo(sPath, WriteMode.Overwrite.Instance), body: new MemoryStream());
                }
                WriteLog("Dropbox: uploaded " + sOriginalFileName + " to " + sPath, 2, DebugLog);
                return true;
            }
            catch (Exception ex)
            {
                WriteLog("Excp(UploadFileToDropboxAsync) - " + sOriginalFileName + ": " + Inner(ex).Message, 0, BackupLog, DebugLog);
                return false;
            }
        }

        /// <summary>
        /// Builds the path the same way the upload does, then blocks on the async delete. Failures
        /// are logged and returned as false.
        /// </summary>
        public bool DeleteFileFromDropbox(string sFileName, string sSubFolder, string sOriginalFileName)
        {
            string sPath = DropboxPath(sSubFolder, sFileName);
            try
            {
                using (DropboxClient client = GetDropboxClient())
                {
                    client.Files.DeleteV2Async(sPath).GetAwaiter().GetResult();
                }
                WriteLog("Dropbox: deleted " + sPath + " (" + sOriginalFileName + ")", 2, DebugLog);
                return true;
            }
            catch (Exception ex)
            {
                WriteLog("Excp(DeleteFileFromDropbox) - " + sPath + ": " + Inner(ex).Message, 0, DebugLog);
                return false;
            }
        }

        private static DropboxClient GetDropboxClient()
        {
            // A new client is built on every call from the static tokens and keys, with
            // Dropbox_RetryCount as the retry limit. The caller's using block disposes it.
            return new DropboxClient(Dropbox_AccessToken, Dropbox_RefreshToken, Dropbox_AccessKey, Dropbox_SecretKey,
                new DropboxClientConfig("Remote Backup") { MaxRetriesOnError = Dropbox_RetryCount });
        }

        private static string DropboxPath(string sSubFolder, string sFileName)
        {
            string sFolder = (sSubFolder ?? "").Replace("/", "");
            // Example: sSubFolder "daily/" with NameOnly returning "store.bak" gives
            // "/daily/store.bak". A null or empty subfolder gives "/store.bak".
            return "/" + (sFolder == "" ? "" : sFolder + "/") + NameOnly(sFileName);
        }

        // Fills the buffer unless the file ends first; the count read.
        private static int ReadChunk(Stream stream, byte[] buffer)
        {
            // Stream.Read may return fewer bytes than requested, so the loop repeats until the
            // buffer is full or a read returns 0. As a result every chunk except the last is
            // exactly buffer.Length bytes long.
            int iTotal = 0, iRead;
            while (iTotal < buffer.Length && (iRead = stream.Read(buffer, iTotal, buffer.Length - iTotal)) > 0) iTotal += iRead;
            return iTotal;
        }
    }
}
