/*
 * Downloads a file over HTTP to a local path and resumes from the bytes already on disk by sending
 * a Range request. The one download method loops, retrying failed requests, failed reads and size
 * mismatches against a shared retry counter. Each pass re-requests from the current file length.
 * Callers follow the download through three events: resumability once per response, progress after
 * every chunk written, and completion. StopDownload sets the shared stop flag, which ends the read
 * loop and the retry loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;


namespace lorlanix
{
    public class Downloader
    {
        /// <summary>
        /// Stop flag shared by StopDownload and DownloadFileHTTP2; the read loop checks it before
        /// every read and the retry loop at the top of every pass.
        /// </summary>
        public bool stop = true;

        public Downloader()
        {
        }

	    /// <summary>
	    /// Raised once per server response, telling whether the server answered with a partial
	    /// range (append) or the whole file (overwrite).
	    /// </summary>
	    public event EventHandler<DownloadStatusChangedEventArgs> ResumablityChanged;
        public event EventHandler<DownloadProgressChangedEventArgs> ProgressChanged;
        public event EventHandler Completed;


        /// <summary>
        /// Blocks until the file on disk has lngFileSize bytes, retries run out, StopDownload is
        /// called, or an error outside the retry path is logged. existingLength is the number of bytes already at
        /// filePath.
        /// </summary>
        public void DownloadFileHTTP2(string downloadLink, string filePath, long lngFileSize, long existingLength)
        {
            int retryCounter = 0;
            // Cleared once for the call, so a StopDownload made before it does not carry over,
            // and one made during it is not undone by a retry.
            stop = false;
            // Each pass is one request. Retry paths use continue to start a new pass, and the
            // break at the bottom ends the call after success or a logged failure.
            while (true)
            {
                try
                {
                    if (stop)
                        break;
                    bool readFailed = false;
                    FileInfo fileInfo = new FileInfo(filePath);
                    // Returns without raising Completed when the file is already full size, on the
                    // first pass or after a retry re-reads the length.
                    if (existingLength == lngFileSize)
                        return;
                    // A file larger than expected is deleted and downloaded from zero. If the
                    // delete throws, existingLength keeps its value.
                    if (existingLength > lngFileSize)
                    {
                        try
                        {
                            File.Delete(filePath);
                            existingLength = 0;
                        }
                        catch (Exception )
                        {
                        }
                    }
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(downloadLink);
                    httpWebRequest.Timeout = lorlanix.HttpTimeOut; //milliseconds
                    httpWebRequest.ReadWriteTimeout = lorlanix.HttpReadWriteTimeout; //milliseconds
                    // Null proxy makes the request skip any default system proxy.
                    httpWebRequest.Proxy = null;
                    // Asks for bytes from existingLength to the end (Range: bytes=N-). With 0 the
                    // whole file is requested as a range.
                    httpWebRequest.AddRange(existingLength);
                    try
                    {
                        using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                        {
                            // Total size is the bytes on disk plus what this response carries,
                            // e.g. 1000 on disk and a 500-byte 206 response gives 1500.
                            long contentLength = existingLength + httpWebResponse.ContentLength;
                            bool supportsContentRange;
                            // Only 206 Partial Content lets the file be appended to. Any other
                            // success status means the body is the whole file, so the file is
                            // opened with Create, which truncates it.
                            switch (httpWebResponse.StatusCode)
                            {
                                case HttpStatusCode.PartialContent:
                                    supportsContentRange = true;
                                    break;
                                default:
                                    existingLength = 0;
                                    supportsContentRange = false;
                                    break;
                            }
                            OnResumabilityChanged(new DownloadStatusChangedEventArgs(supportsContentRange));
                            using (FileStream fileStream = fileInfo.Open(supportsContentRange ? FileMode.Append : FileMode.Create,FileAccess.Write))
                            {
                                using (System.IO.Stream responseStream = httpWebResponse.GetResponseStream())
                                {
                                    byte[] array = new byte[4096];
                                    int contentReadSize = 0;
                                    // Progress counts from the bytes already on disk, so the
                                    // reported position is relative to the whole file and not to
                                    // this response.
                                    long readtotalsize = contentReadSize + existingLength;
                                    System.Diagnostics.Stopwatch speedWatcher = System.Diagnostics.Stopwatch.StartNew();
                                    try
                                    {
                                        while (!stop && (contentReadSize = responseStream.Read(array, 0, array.Length)) > 0)
                                        {
                                            fileStream.Write(array, 0, contentReadSize);
                                            readtotalsize += contentReadSize;
                                            double speed = readtotalsize / speedWatcher.Elapsed.TotalSeconds;
                                            OnProgressChanged(new DownloadProgressChangedEventArgs(readtotalsize, contentLength, (long)speed));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        try
                                        {
                                            // The file stream is closed here so bytes written so
                                            // far reach the disk before the length is re-read
                                            // below.
                                            fileStream.Close();
                                            fileStream.Dispose();
                                        }
                                        catch
                                        {
                                        }
                                        // All three retry paths share retryCounter, which starts
                                        // at 0, so a failure is retried while the counter is at
                                        // most HttpRetryCount. With HttpRetryCount 2, failures at
                                        // counts 0, 1 and 2 retry, and the fourth is logged.
                                        if(lorlanix.HttpRetryCount < retryCounter)
                                        {
                                            lorlanix.WriteLog("Excp(DownloadFileHTTP2()) Ex: " + ex.Message.ToString(), 0);
                                            readFailed = true;
                                        }
                                        else
                                        {
                                            retryCounter++;
                                            // Refresh is needed because FileInfo caches the length
                                            // it read when created; the next pass resumes from the
                                            // refreshed length.
                                            fileInfo.Refresh();
                                            existingLength = fileInfo.Exists ? fileInfo.Length : 0;
                                            continue;
                                        }
                                            
                                    }
                                    speedWatcher.Stop();
                                    try
                                    {
                                        responseStream.Close();
                                        responseStream.Dispose();
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        // Completed is raised as soon as the stream ends without a stop or a
                        // logged read failure; the size check below runs after it.
                        if (!stop && !readFailed)
                            OnCompleted(EventArgs.Empty);
                    }
                    catch (Exception ex)
                    {
                        // Covers failures from GetResponse and opening the streams, such as a
                        // WebException on an error status, with the same retry rule.
                        if (lorlanix.HttpRetryCount < retryCounter)
                            lorlanix.WriteLog("Excp(DownloadFileHTTP2(1)) Ex: " + ex.Message.ToString(), 0);
                        else
                        {
                            retryCounter++;
                            continue;
                        }                    
                    }                
                    // Compares the final length on disk with lngFileSize. A mismatch triggers
                    // another pass resuming from that length until retries run out.
                    if (System.IO.File.Exists(filePath))                
                    {
                        FileInfo fi = new FileInfo(filePath);
                        if (fi.Exists) existingLength = fi.Length;                    
                        if (existingLength != lngFileSize)
                        {
                            if (lorlanix.HttpRetryCount < retryCounter)
                                lorlanix.WriteLog("Excp(DownloadFileHTTP2(2)) File not dowloaded in actual size.", 0);
                            else
                            {
                                retryCounter++;
                                continue;
                            }
                        }                                      
                    }
                    else
                    {
                        // A missing file is logged and not retried.
                        lorlanix.WriteLog("Excp(DownloadFileHTTP2(3)) File not exist in destination", 0);
                    }
                }
                catch (Exception ex)
                {
                    // Errors raised outside the inner try, such as a malformed link or path, are
                    // logged and end the call without a retry.
                    lorlanix.WriteLog("Excp(DownloadFileHTTP2(4)) Ex: " + ex.Message.ToString(), 0);
                }
                break;
            }
        }

        

        /// <summary>
        /// Only sets the flag. The download stops at its next check, and the current read or
        /// request is not aborted.
        /// </summary>
        public void StopDownload()
        {
            stop = true;
        }

        public virtual void OnResumabilityChanged(DownloadStatusChangedEventArgs e)
        {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler<DownloadStatusChangedEventArgs> resumablityChanged = ResumablityChanged;
            if (resumablityChanged != null)
            {
                resumablityChanged(this, e);
            }

        }

        public virtual void OnProgressChanged(DownloadProgressChangedEventArgs e)
        {
            // Raised once per 4096-byte buffer read, with position, expected total and speed.
            EventHandler<DownloadProgressChangedEventArgs> progressChanged = ProgressChanged;
            if (progressChanged != null)
            {

                progressChanged(this, e);
            }

        }

        public virtual void OnCompleted(EventArgs e)
        {
            // Raised from within DownloadFileHTTP2 after a pass whose stream ended without a stop
            // or a logged read failure.
            EventHandler completed = Completed;
            if (completed != null)
            {
                completed(this, e);
            }
        }

    }
}
