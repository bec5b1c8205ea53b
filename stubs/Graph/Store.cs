// Stand-in for the Microsoft cloud behind Microsoft Graph and its sign-in (linked into stubs/Graph/Graph and
// stubs/Graph/Identity). A folder plays the tenant; GRAPH_DRIVE_ROOT names it (default: graph/ beside the program):
//   apps.txt                     the registered applications, one a line: <tenant id> <client id> <client secret>
//   users/<user id>/             that user's OneDrive (the folder is the drive root)
//   users/<user id>.shared       the items shared with the user, one a line, as a path under the root folder
//   sites/<site id>/<library>/   a SharePoint site's document libraries ("Documents" is the site's default drive)
// An access token is "<tenant|client|expiry ticks in base64>.<HMAC-SHA256 of it keyed by the client secret>".
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GraphStandIn
{
    internal static class Store
    {
        internal static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("GRAPH_DRIVE_ROOT");
                return string.IsNullOrEmpty(root) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "graph") : root;
            }
        }

        // The registered applications as { tenant, client, secret }.
        internal static string[][] Apps()
        {
            var file = Path.Combine(Root, "apps.txt");
            if (!File.Exists(file)) return new string[0][];
            return File.ReadAllLines(file).Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(f => f.Length == 3).ToArray();
        }

        internal static string[] FindApp(string tenant, string client) =>
            Apps().FirstOrDefault(a => Same(a[0], tenant) && Same(a[1], client));

        internal static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        internal static string Sign(string payload, string secret)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(payload)));
        }
    }
}
