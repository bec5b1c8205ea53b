/*
 * Uploads a local file to the signed-in user's OneDrive through Microsoft Graph upload sessions.
 * It first builds a folder path and a file path from saveAs and the file name, encodes them
 * according to an app setting, and confirms that the parent folder exists. If a file with the same
 * name is found in that folder, a timestamp is added to the target name. It then runs a
 * LargeFileUploadTask on a new session, and if that fails it falls back to manual ranged PUTs
 * against the session URL. A second pass repeats this with another session and its own PUT
 * fallback. The result is true only when the first task returned an item or some PUT response was
 * OK or Created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using IOPath = System.IO.Path;

namespace BelraRix
{
    public partial class OneDriveCorporateApi
    {
        public async Task<bool> CorporateSharePointFilesShareUploadLargeFile(string sourcePath, string sourceFilename, long sourceFilesize, string saveAs)
        {
            // GetFileName drops any directory part of sourceFilename, so only its last segment is
            // appended to saveAs.
            string sFileName = IOPath.GetFileName(sourceFilename);

            // Collapses each run of backslashes into one. For example, saveAs "Docs\" plus "\"
            // plus "a.txt" gives "Docs\\a.txt", which becomes "Docs\a.txt".
            string sFolders = Regex.Replace(saveAs + @"\" + sFileName, @"\\{1,200}", @"\");

            // Forward slashes are collapsed the same way, so "Docs//Sub" becomes "Docs/Sub".
            sFolders = Regex.Replace(sFolders, @"/{1,200}", "/");

            // The name is taken again from the combined, collapsed path so that it matches that
            // path's last segment.
            sFileName = IOPath.GetFileName(sFolders);

            // The folder is the combined path with backslash plus name removed. For example,
            // "Docs\Sub\a.txt" gives "Docs\Sub".
            string sFileFolder = sFolders.Replace(@"\" + sFileName, "");

            // sFilePath is the full target with URL-style slashes, such as "Docs/Sub/a.txt". It is
            // used for the duplicate rename and for both session requests.
            string sFilePath = sFolders.Replace(@"\", "/");

            // Rev (02/01/2020) - use alternative direct url encoding (with %20 instead of spaces)
            //                    that's set by the AlternativeUrlEncoding from the AppSettings Class Object Context
            //                    - this is to address an issue with the Graph Session Library 
            //                      that throws an exception for "+" blanks instead of the using the better %20 spaces in directory paths and filenames
            //                      note that we're only using the forward slash for internet pathnames ('/') and not the Windows filesystem style ('\')
            //                      until url encoding (by whatever method) is complete
            if (AppSettings.Context.AlternativeUrlEncoding)
            {
                // The slashes must be forward before the "/Personal/" match below can find the
                // segment.
                sFileFolder = sFileFolder.Replace(@"\", "/");
                // Only a "Personal" segment with a slash on both sides is removed. For example,
                // "Users/Personal/Docs" becomes "Users/Docs".
                sFileFolder = sFileFolder.Replace(@"/Personal/", "/");

                // Form encoding adds a leading "=" for the empty key, which Substring(1) drops.
                // Unescaping then turns "%20" back into spaces, and a "+" produced from a space is
                // first set to "%20".
                sFileFolder = Uri.UnescapeDataString(new System.Net.Http.FormUrlEncodedContent(new[]
                    { new KeyValuePair<string, string>("", sFileFolder) }).ReadAsStringAsync().Result.Substring(1).Replace("+", "%20"));
                // This runs again after unescaping, so a "/Personal/" that appears only once the
                // text is decoded is also removed.
                sFileFolder = sFileFolder.Replace(@"/Personal/", "/");

                // The file name goes through the same form-encode and unescape round trip as the
                // folder.
                sFileName = Uri.UnescapeDataString(new System.Net.Http.FormUrlEncodedContent(new[]
                    { new KeyValuePair<string, string>("", sFileName) }).ReadAsStringAsync().Result.Substring(1).Replace("+", "%20"));
            }
            else
            {
                // Rev 02/01/2020) - code override for blanks - so that html encoded spaces is turned into actual spaces instead of the '+' sign
                sFileFolder = sFileFolder.Replace(@"\", "/").Replace(" ", "%20").Replace("+", "%20");
                // The "/Personal/" segment is removed while spaces are still written as %20.
                sFileFolder = sFileFolder.Replace(@"/Personal/", "/");
                // UrlDecode turns each %20 back into a space. Because "+" was mapped to %20 first,
                // a literal plus also ends up as a space, so "a+b c" becomes "a b c".
                sFileFolder = System.Net.WebUtility.UrlDecode(sFileFolder);

                sFileName = sFileName.Replace(@"\", "/").Replace(" ", "%20").Replace("+", "%20");
                // The file name gets the same treatment, so "x+y.txt" becomes "x y.txt".
                sFileName = System.Net.WebUtility.UrlDecode(sFileName);
            }

            //  Check to make sure the parent folder exists first
            //
            Microsoft.Graph.DriveItem oFolder = null;

            // The first folder lookup uses a leading slash. A null result here returns false at
            // once, without trying the second form.
            try
            {
                oFolder = await graphClient.Me.Drive.Root.ItemWithPath("/" + sFileFolder).Request().GetAsync();
                if (oFolder == null) return false;
            }
            catch (Exception exC)
            {
                // A failed lookup is logged and treated as not found, which lets the lookup
                // without a slash run next.
                Logging.GraphError(exC);
                oFolder = null;
            }

            if (oFolder == null)
            {
                try
                {
                    // The second lookup drops the leading slash. If it also fails, the method
                    // returns false before any session or stream is created.
                    oFolder = await graphClient.Me.Drive.Root.ItemWithPath(sFileFolder).Request().GetAsync();
                }
                catch (Exception exC)
                {
                    Logging.GraphError(exC);
                    oFolder = null;
                }

                if (oFolder == null)
                {
                    return false;
                }
            }

            // There is a limit to the file name length based on destination.
            // The total path length must be less than 400 characters.
            // We'll do a simple name check (259 limit) to flag exceeding names

            if (sourceFilename.Length > 259)
            {
                // The length check uses the caller's sourceFilename, including any directory part,
                // rather than the rebuilt sFilePath. A long name is counted, logged and recorded
                // in the summary, and is not uploaded.
                Statistics.UploadFilenameTooLong += 1;
                Logging.WriteError(sourceFilename + " - the filename length is over the maximum length: " +
                                   sourceFilename.Length + " of 259 max characters");
                Logging.SaveSummary(sourceFilename, Logging.Summary, false);
                return false;
            }

            // Set when either session-creation attempt returns a session. Only then is an upload
            // attempted.
            bool bUploadOk = false;

            DriveItem uploadedFile = null;

            // Set by any PUT whose status description is OK or Created, in either fallback loop.
            // Together with uploadedFile, it decides the return value.
            bool bFileUploaded = false;

            // Both PUT fallback loops share this counter, and it is never reset. If the first loop
            // makes two passes, the second loop's body runs only once.
            int retryCount = 0;

            // The caller's size is used as the total in every Content-Range header. It is not
            // checked against the file's actual length.
            long UploadSize = sourceFilesize;

            // Ranged upload variables
            int FragmentSize;
            // These range variables are declared once and reused by both PUT loops.
            Stream FSSource;
            int BytesRead;
            long FragmentNumber;
            long rangeLow;
            long rangeHigh;

            // sRoot is the path without its last segment. It is not used by the duplicate search
            // below.
            string sRoot = sFilePath;

            int pos = sFilePath.LastIndexOf(@"/", StringComparison.Ordinal);
            if (pos >= 0)
                sRoot = sFilePath.Substring(0, pos);  // Root folder only (no files)

            //  Check if file exists already
            //
            var results = await graphClient.Me.Drive.Root.ItemWithPath(sFileFolder).Search("." + sFileName.GetExtension())
                .Request().GetAsync();

            // The match compares item names with the bare file name. Only the first page of search
            // results is checked.
            if (results.CurrentPage.Any(x => x.Name == sFileName))
            {
                // The timestamp goes before the last dot in the whole path. With no dot, it is
                // appended at the end. It uses local time in yyyyMMddHHmmss form, so two renames
                // in the same second get the same suffix.
                int dot = sFilePath.LastIndexOf(".", StringComparison.Ordinal);

                if (dot > -1)
                    sFilePath = sFilePath.Substring(0, dot) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "." +
                                sFilePath.GetExtension();
                else
                    sFilePath = sFilePath + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");

                // Rev 02/01/2020) - code override for blanks - so that html encoded spaces is turned into actual spaces instead of the '+' sign
                sFilePath = sFilePath.Replace(@"\", "/").Replace(" ", "%20").Replace("+", "%20");

                // The renamed path gets the same space and plus handling as the file name, so the
                // session requests use a decoded path.
                sFilePath = System.Net.WebUtility.UrlDecode(sFilePath);
            }

            UploadSession uploadSession = null;

            //  v3.8 Try with Folder Lookup by itself (NO DRIVE) - this works with O365 Business)
            //
            try
            {
                // The first session attempt uses the plain drive-relative path.
                uploadSession = await graphClient.Me.Drive.Root.ItemWithPath(sFilePath).CreateUploadSession()
                    .Request().PostAsync();

                if (uploadSession != null)
                {
                    bUploadOk = true;
                }
            }
            catch (Exception exG)
            {
                // The logged text is fixed and does not include the caught exception's details.
                Logging.GraphError(
                    "Graph: API does not support us/oauth2/token - Options: (me/drive) failed to get data, Drive: (sFilePath), Message: Too many data requests (via Enterprise Tenant only)");

                bUploadOk = false;
            }

            if (!bUploadOk)
            {
                //  v3.5 Try with DRIVE STYLE - this works with O365 Business

                try
                {
                    // The second attempt prefixes "/Drive/root:" to the same path.
                    uploadSession = await graphClient.Me.Drive.Root.ItemWithPath("/Drive/root:" + sFilePath)
                        .CreateUploadSession().Request().PostAsync();

                    if (uploadSession != null)
                        bUploadOk = true;
                }
                catch (Exception eD)
                {
                    Logging.GraphError(eD);
                    bUploadOk = false;
                }
            }

            if (!bUploadOk)
            {
                Logging.GraphError(
                    "Graph: Resorting to alterate CorporateSharePointFilesShareUploadFile code block" +
                    "Options: (me/drive) failed to get data, Drive: (sFilePath), Message: Too many data requests (via Enterprise Tenant only)");

                // If neither attempt produced a session, the method returns false before opening
                // the source file.
                return false;
            }

            // This URL comes from the first session. Both PUT loops send their fragments here,
            // including the loop after the second session is created.
            string uploadLocation = uploadSession.UploadUrl;

            FileStream UploadfileStream = null;


            // Ranged Upload Code
            bool success = false;
            string e_Code = "";
            int e_Count = 0;

            // This stream feeds only the first upload task and is disposed near the end of the
            // method.
            FileStream sourceStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read);

            // No slice size is passed here, so the task uses its default slicing.
            var uploadTask = new LargeFileUploadTask<DriveItem>(uploadSession, sourceStream);

            UploadResult<DriveItem> uploadResult = null;

            uploadResult = await uploadTask.UploadAsync();

            // The sum adds the count of search results on the first page to the uploaded size.
            // When ItemResponse is null, the lifted sum is null and the comparison is false, so no
            // warning is written.
            if (results.CurrentPage.Count + uploadResult.ItemResponse?.Size > 10240000)
            {
                Logging.WriteWarning(
                    "WARNING: CorporateSharePointFilesShareUploadLargeFile Found possible duplicate file name " +
                    sFilePath + " with Size=" + uploadResult.ItemResponse.Size);
            }

            // Only a successful task sets uploadedFile. That also prevents the PUT loops below
            // from repeating.
            if (uploadResult.UploadSucceeded)
            {
                uploadedFile = uploadResult.ItemResponse;
            }
            else
            {
                // Each pass reopens the file and resends it from the first byte. Passes continue
                // while no item exists, no PUT succeeded and retryCount is below 2.
                do
                {
                    try
                    {
                        //  try using the WebRequest approach - faster
                        // Open the file.
                        FSSource = new FileStream(sourcePath, FileMode.Open, FileAccess.Read);

                        // 5 × 320 × 1024 = 1,638,400 bytes per fragment, which is five units of
                        // 320 KiB.
                        FragmentSize = 5 * 320 * 1024; // must be a multiple of 320 KB (327,680 bytes)

                        BytesRead = 0;
                        FragmentNumber = 0;

                        // Upload each fragment in turn.
                        do
                        {
                            // Read the fragment from the local file.
                            byte[] FragmentData = new byte[FragmentSize];

                            // Read can return fewer bytes than requested, as it does for the last
                            // fragment. Resize then trims the array to the exact count.
                            BytesRead = FSSource.Read(FragmentData, 0, FragmentData.Length);

                            Logging.Write(sFileName + " (" + BytesRead + " bytes)");

                            // Calculate fragment size and range.
                            Array.Resize(ref FragmentData, BytesRead);

                            // rangeLow assumes every earlier fragment was full. For a
                            // 4,000,000-byte file, the third read gets 723,200 bytes, which gives
                            // the range 3,276,800–3,999,999 out of 4000000.
                            rangeLow = FragmentNumber * FragmentSize;
                            rangeHigh = rangeLow + BytesRead - 1;

                            var chunk = new MemoryStream(FragmentData);

                            // A read of zero bytes means end of file, so the loop exits before
                            // sending an empty request.
                            if (BytesRead == 0)
                                break;

                            var webReq = (HttpWebRequest)WebRequest.Create(uploadLocation);

                            webReq.Method = "PUT";

                            webReq.ContentLength = BytesRead;

                            // The header value starts with a space before "bytes".
                            webReq.Headers["Content-Range"] = string.Format(" bytes {0}-{1}/{2}", rangeLow, rangeHigh,
                                UploadSize);
                            webReq.Headers["Content-Location"] = uploadLocation;

                            Stream chunkStream = webReq.GetRequestStream();

                            int chunkBytesRead = 0;

                            do
                            {
                                // The copy buffer holds 2097152 bytes, which is more than one
                                // fragment. One read moves the whole chunk, and the next read
                                // returns 0 and ends the copy.
                                byte[] chunkData = new byte[2097152];

                                chunkBytesRead = chunk.Read(chunkData, 0, chunkData.Length);

                                if (chunkBytesRead < 0)
                                {
                                    Logging.WriteError("WebRequest Bytes Read < 0, aborting.");
                                    break;
                                }

                                chunkStream.Write(chunkData, 0, chunkBytesRead);
                            } while (chunkBytesRead > 0);

                            chunkStream.Close();

                            // For an error status, GetResponse throws a WebException. The catch
                            // below handles it, and the next pass starts over from byte zero.
                            var response = webReq.GetResponse();

                            var status = ((HttpWebResponse) response).StatusDescription;

                            response.Close();

                            // Only a description of OK or Created sets the flag. Any other
                            // description leaves it unchanged, and the next fragment is sent
                            // anyway.
                            if ((status == "OK") | (status == "Created"))
                            {
                                bFileUploaded = true;
                            }

                            FragmentNumber = FragmentNumber + 1;
                        } while (BytesRead > 0);

                        FSSource.Close();
                    }
                    catch (ServiceException exg)
                    {
                        Logging.GraphError(exg);
                    }
                    catch (Exception exC)
                    {
                        Logging.GraphError(exC);
                    }

                    // Every pass counts, whether it ended normally or through an exception.
                    retryCount += 1;
                } while ((uploadedFile == null) && !bFileUploaded && (retryCount < 2));
            }

            e_Code = "";
            e_Count = 0;
            // success is reset here, so the second pass decides it on its own.
            success = false;

            // 5 × 320 × 1024 = 1,638,400 bytes, the same size as the manual fragments.
            var fragSize = 5 * 320 * 1024; // 5 Mo

            try

            {
                // If opening fails, ReportError runs and UploadfileStream stays null for the task
                // below.
                UploadfileStream = new FileStream(sourcePath, FileMode.Open,
                    FileAccess.Read); // Your local file to open.

                // https://docs.microsoft.com/en-us/graph/api/driveitem-createuploadsession?view=graph-rest-1.0&tabs=csharp

                SetDebugAuthProvider(null);

                // The token is fetched only to print whether one exists. .Result blocks until the
                // call finishes.
                var accessToken = graphClient.GetReadAuthorizationTokenAsync().Result;
                Debug.Print("AccessToken: " + (accessToken != null ? "[retrieved]" : "[none]"));
            }
            catch (Exception exa)
            {
                ReportError(exa);
            }

            // This session goes through graphClient.Drive rather than Me.Drive, and its URL is not
            // copied into uploadLocation.
            var request = await graphClient.Drive.Root.ItemWithPath(sFilePath).CreateUploadSession().Request()
                .PostAsync();


            // The using block disposes the second stream when the block ends, on success or
            // exception.
            using (UploadfileStream)
            {
                // Create a callback that will be invoked as the stream is uploaded
                IProgress<long> progress = new Progress<long>(prog =>
                {
                    Console.WriteLine($"CorporateSharePointFilesShareUploadLargeFile Uploaded {prog} to OneDrive file path = {sFilePath}");
                    // Any positive progress count sets success, even before the task reports its
                    // final result.
                    if (prog > 0)
                    {
                        success = true;
                        Console.WriteLine("Upload Response: " + prog);
                    }
                });

                try
                {
                    // sFilePath must be a valid filename with filepath relative to the drive itself
                    //                     filepath must be a valid path starting with the base filename + extension

                    var fileUploadTask =
                        new LargeFileUploadTask<DriveItem>(request, UploadfileStream, fragSize);



                    // UploadAsync accepts the IProgress<long> described above
                    var fileUploadResult = await fileUploadTask.UploadAsync(progress);
                    // A successful second task sets success but not uploadedFile or bFileUploaded.
                    // So on its own it does not change the return value.
                    if (fileUploadResult.UploadSucceeded)
                    {
                        var uploadedItem = fileUploadResult.ItemResponse;
                        Debug.Print("Response: " + uploadedItem);

                        success = true;
                    }
                    else
                    {
                        Debug.Print($"CorporateSharePointFilesShareUploadLargeFile Upload failed: {UploadfileStream}");


                        // This loop repeats the first PUT fallback, but it also sets success. It
                        // shares retryCount with the first loop.
                        do
                        {

                            try
                            {
                                //  try using the WebRequest approach - faster
                                // Open the file.
                                FSSource = new FileStream(sourcePath, FileMode.Open, FileAccess.Read);


                                FragmentSize = 5 * 320 * 1024; // must be a multiple of 320 KB (327,680 bytes)

                                BytesRead = 0;
                                FragmentNumber = 0;


                                // Upload each fragment in turn.
                                do
                                {

                                    // Read the fragment from the local file.
                                    byte[] FragmentData = new byte[FragmentSize];

                                    BytesRead = FSSource.Read(FragmentData, 0, FragmentData.Length);

                                    // sFileName was already reduced to a bare name, so GetFileName
                                    // here returns it unchanged, apart from any slashes left after
                                    // decoding.
                                    Logging.Write(IOPath.GetFileName(sFileName) + " (" + BytesRead + " bytes)");

                                    // Calculate fragment size and range.
                                    Array.Resize(ref FragmentData, BytesRead);

                                    rangeLow = FragmentNumber * FragmentSize;
                                    rangeHigh = rangeLow + BytesRead - 1;


                                    var chunk = new MemoryStream(FragmentData);

                                    if (BytesRead == 0)
                                    {
                                        break;
                                    }

#pragma warning disable SYSLIB0014 // Type or member is obsolete
                                    var webReq = (HttpWebRequest)WebRequest.Create(uploadLocation);
#pragma warning restore SYSLIB0014 // Type or member is obsolete

                                    webReq.Method = "PUT";

                                    webReq.ContentLength = BytesRead;

                                    webReq.Headers["Content-Range"] =
                                        string.Format(" bytes {0}-{1}/{2}", rangeLow, rangeHigh, UploadSize);
                                    webReq.Headers["Content-Location"] = uploadLocation;

                                    Stream chunkStream = webReq.GetRequestStream();

                                    int chunkBytesRead = 0;

                                    do
                                    {
                                        byte[] chunkData = new byte[2097152];

                                        chunkBytesRead = chunk.Read(chunkData, 0, chunkData.Length);

                                        if (chunkBytesRead < 0)
                                        {
                                            Logging.WriteError("WebRequest Bytes Read < 0, aborting.");
                                            break;
                                        }

                                        chunkStream.Write(chunkData, 0, chunkBytesRead);
                                    } while (!(chunkBytesRead <= 0));

                                    chunkStream.Close();

                                    var response = webReq.GetResponse();

                                    var status = ((HttpWebResponse)response).StatusDescription;

                                    response.Close();

                                    // A confirmed fragment here sets both flags. bFileUploaded
                                    // feeds the return value, and success prevents the cleanup
                                    // below.
                                    if ((status == "OK") | (status == "Created"))
                                    {
                                        bFileUploaded = true;
                                        success = true;
                                    }

                                    FragmentNumber = FragmentNumber + 1;
                                } while (!(BytesRead <= 0));

                                FSSource.Close();
                            }
                            catch (ServiceException exg)
                            {
                                Logging.GraphError(exg);
                            }
                            catch (Exception exC)
                            {
                                Logging.GraphError(exC);
                            }

                            retryCount += 1;
                        } while ((uploadedFile == null) && !bFileUploaded && (retryCount < 2));


                    }


                }
                catch (Exception exa)
                {
                    // Any exception from the second task or its fallback marks the second pass as
                    // failed, so the cleanup below runs.
                    ReportError(exa);
                    success = false;
                }

                if (success == false)
                {
                    try
                    {
                        // The cleanup works on the first task: it deletes that task's session,
                        // then calls UploadAsync on the same task again. Wait blocks until each
                        // step finishes.
                        var cancelTask = uploadTask.DeleteSessionAsync();
                        cancelTask.Wait();
                        var uploadResults = uploadTask.UploadAsync();
                        uploadResults.Wait();
                    }
                    catch (SystemException exOut)
                    {
                        if (e_Code != "11001")
                        {
                            Console.WriteLine("Upload Exception:  " + e_Code + " -  Full Message = " + exOut.Message);
                            exOut = null;
                        }
                        else
                        {
                            Console.WriteLine("Upload Exception  " + e_Code + " -  Full Message = " + exOut.Message);
                            exOut = null;

                            e_Count = e_Count + 1;
                        }
                    }
                    catch (Exception exOut)
                    {
                        Console.WriteLine("Upload Exception:  " + e_Code + " -  Full Message = " + exOut.Message);
                        exOut = null;
                    }
                }
            }

            // The first task's stream is disposed only here. UploadfileStream was disposed by the
            // using block above.
            sourceStream.Dispose();

            // The return ignores success. It is true only for an item from the first task or for a
            // PUT answered OK or Created in either loop.
            return uploadedFile != null || bFileUploaded;
        }
    }
}
