using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Graph;

namespace BelraRix
{
    // The helpers CorporateSharePointFilesShareUploadLargeFile (OneDriveCorporateApi.UploadLargeFile.cs) reports through.
    internal static class Logging
    {
        public static List<string> Summary = new List<string>();

        public static void Write(string sMessage) => Trace.WriteLine("OneDrive upload: " + sMessage);
        public static void WriteWarning(string sMessage) => Write("WARNING: " + sMessage);
        public static void WriteError(string sMessage) => Write("ERROR: " + sMessage);
        public static void GraphError(string sMessage) => WriteError("Graph: " + sMessage);
        public static void GraphError(Exception excp) => GraphError(excp.Message);

        public static void SaveSummary(string sFile, List<string> summary, bool bUploaded) =>
            summary.Add((bUploaded ? "UPLOADED: " : "NOT UPLOADED: ") + sFile);
    }

    internal static class Statistics
    {
        public static int UploadFilenameTooLong;
    }

    internal class AppSettings
    {
        public static AppSettings Context { get; } = new AppSettings();

        // Folder and file names are form-encoded and then unescaped, instead of having spaces and '+' turned into %20.
        public bool AlternativeUrlEncoding { get; set; }
    }

    internal static class UploadExtensions
    {
        // The extension of a path, without its dot.
        public static string GetExtension(this string sPath) => System.IO.Path.GetExtension(sPath).TrimStart('.');

        // The bearer token the client's authentication provider puts on a request.
        public static async Task<string> GetReadAuthorizationTokenAsync(this GraphServiceClient client)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, client.BaseUrl);
            await client.AuthenticationProvider.AuthenticateRequestAsync(request).ConfigureAwait(false);
            return request.Headers.Authorization?.Parameter;
        }
    }
}
