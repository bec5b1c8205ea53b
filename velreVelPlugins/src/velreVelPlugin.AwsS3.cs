// Amazon S3 and Wasabi through AWSSDK.S3: store files go to <bucket>/<FtpUsernName>/<subfolder>/<store name>.
using System;
using System.Linq;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Transfer;

namespace velreVelPlugins
{
    public partial class velreVelPlugin
    {
        /// <summary>
        /// Public upload entry for store files. It hands its arguments unchanged to
        /// UploadFileToAwsS3 and returns true only when the transfer finished without an exception.
        /// </summary>
        public bool TransferUtilityUploadFileToAwsS3(string sKeyName, string sFilePath, string sSubFolder, string sOriginalFileName)
        {
            return UploadFileToAwsS3(sKeyName, sFilePath, sSubFolder, sOriginalFileName);
        }

        // 014 sends its catalog, logs and session info this way; the upload is the same.
        public bool TransferUtilityUploadFileToAwsS3TestConnection(string sKeyName, string sFilePath, string sSubFolder, string sOriginalFileName)
        {
            return UploadFileToAwsS3(sKeyName, sFilePath, sSubFolder, sOriginalFileName);
        }

        /// <summary>
        /// Deletes the object at the key that S3Key builds from sSubFolder and sKeyName, which is
        /// the same key an upload with the same arguments wrote to. sOriginalFileName is used only
        /// in the log line. Any failure is logged and returned as false instead of being thrown.
        /// </summary>
        public bool DeleteFileFromAwsS3(string sKeyName, string sSubFolder, string sOriginalFileName)
        {
            string sKey = S3Key(sSubFolder, sKeyName);
            try
            {
                // Each call builds its own client from the static settings, and the using block
                // disposes it once the request is done.
                using (AmazonS3Client client = GetS3Client())
                {
                    client.DeleteObject(rbAWSBucketName, sKey);
                }
                WriteLog("S3: deleted " + rbAWSBucketName + "/" + sKey + " (" + sOriginalFileName + ")", 2, DebugLog);
                return true;
            }
            catch (Exception ex)
            {
                WriteLog("Excp(DeleteFileFromAwsS3) - " + sOriginalFileName + ": " + Describe(ex), 0, DebugLog);
                return false;
            }
        }

        /// <summary>
        /// Shared upload path. It builds the key, sends the file through TransferUtility, and
        /// mirrors the progress into rbAWSUploadStatus while the transfer runs. It returns false on
        /// any exception.
        /// </summary>
        private bool UploadFileToAwsS3(string sKeyName, string sFilePath, string sSubFolder, string sOriginalFileName)
        {
            string sKey = S3Key(sSubFolder, sKeyName);
            try
            {
                using (AmazonS3Client client = GetS3Client())
                using (TransferUtility transfer = new TransferUtility(client))
                {
                    TransferUtilityUploadRequest request = new TransferUtilityUploadRequest { BucketName = rbAWSBucketName, Key = sKey, FilePath = sFilePath };
                    // Every progress event overwrites the shared status string, for example with
                    // "store.bak (40%)" when 40 percent has been sent.
                    request.UploadProgressEvent += (s, e) => rbAWSUploadStatus = sOriginalFileName + " (" + e.PercentDone + "%)";
                    transfer.Upload(request);
                }
                WriteLog("S3: uploaded " + sOriginalFileName + " to " + rbAWSBucketName + "/" + sKey, 2, DebugLog);
                return true;
            }
            catch (Exception ex)
            {
                // Upload failures go to BackupLog as well as DebugLog, while delete failures go
                // only to DebugLog.
                WriteLog("Excp(TransferUtilityUploadFileToAwsS3) - " + sOriginalFileName + ": " + Describe(ex), 0, BackupLog, DebugLog);
                return false;
            }
            finally
            {
                // The finally block clears the status whether the upload completed or threw, so no
                // stale percentage is left behind.
                rbAWSUploadStatus = "";
            }
        }

        private static AmazonS3Client GetS3Client()
        {
            // Checksums only where S3 requires them, as S3-compatible services (Wasabi) expect.
            AmazonS3Config config = new AmazonS3Config
            {
                RequestChecksumCalculation = RequestChecksumCalculation.WHEN_REQUIRED,
                ResponseChecksumValidation = ResponseChecksumValidation.WHEN_REQUIRED,
            };
            // An absolute URL is treated as a custom service endpoint with path-style addressing,
            // which puts the bucket in the path rather than in the host name. Any other value is
            // looked up as a region system name such as "us-east-1".
            if (Uri.IsWellFormedUriString(rbAWSRegionEndpoint, UriKind.Absolute))
            {
                config.ServiceURL = rbAWSRegionEndpoint;
                config.ForcePathStyle = true;
            }
            else
            {
                config.RegionEndpoint = RegionEndpoint.GetBySystemName(rbAWSRegionEndpoint);
            }
            return new AmazonS3Client(rbAWSAccessKey, rbAWSSecretKey, config);
        }

        // Empty parts are left out; the subfolder loses its slashes, as the callers strip them on upload.
        private static string S3Key(string sSubFolder, string sKeyName)
        {
            // Example: with FtpUsernName "shop1", sSubFolder "daily/", and NameOnly returning
            // "store.bak", the key is "shop1/daily/store.bak". A null sSubFolder gives
            // "shop1/store.bak", and a sSubFolder of "a/b" collapses to "ab".
            return string.Join("/", new[] { FtpUsernName, (sSubFolder ?? "").Replace("/", ""), NameOnly(sKeyName) }.Where(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>
        /// Unwraps the exception through Inner, then prefers the service error code, as in
        /// "NoSuchBucket - message". When the code is missing or empty, or the exception is not a
        /// service error, it falls back to the plain message.
        /// </summary>
        private static string Describe(Exception ex)
        {
            ex = Inner(ex);
            AmazonServiceException aws = ex as AmazonServiceException;
            return aws != null && !string.IsNullOrEmpty(aws.ErrorCode) ? aws.ErrorCode + " - " + aws.Message : ex.Message;
        }
    }
}
