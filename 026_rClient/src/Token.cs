// The restore session token (Token.Mode, Token.GenerateToken) that the main window writes to BackupSetUp.ini
// [NGClient] Token before it starts restore; VelreVel's TransferLibrary sends it to the server.
using System;

namespace rClient
{
    public class Token
    {
        /// <summary>The kind of session the token opens (2 restore).</summary>
        public static int Mode;

        public static string GenerateToken()
        {
            return Mode + "-" + Guid.NewGuid().ToString("N");
        }
    }
}
