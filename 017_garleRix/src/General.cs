// The server address and port that the Advanced dialog (ServerParam) edits, missing from the first commit.
namespace garleRix
{
    public static class General
    {
        public static string FTPURL;
        public static string FTPPort;
    }
}
