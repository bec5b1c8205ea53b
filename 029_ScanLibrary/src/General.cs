/*
 * Clears a file's archive attribute, detects filename characters that are above code 255 or
 * forbidden by Windows, and replaces those characters with an underscore. The forbidden characters
 * are \ / : * ? " < > |. ContainsUnicodeCharacter and ReplacedUnicodeFilename test the same
 * character set, so any name the first flags is one the second changes. LastError is a plain
 * string slot with a getter and setter.
 */
using System;
using System.IO;
using Microsoft.VisualBasic;

namespace ScanLibrary
{
    /// <summary>
    /// Summary description for General.
    /// </summary>
    public class General
    {
        private const int SESSION_LOG = 0;
        private const int BACKUP_LOG = 1;
        //' The local variable for the error no in setting backup options while getting for the backup activity
        private string strLastError;

        public string LastError
        {
            get { return strLastError; }
            set { strLastError = value; }
        }

        /// <summary>
        /// Clears only the Archive bit and keeps every other attribute. A missing file is not an
        /// error and still returns true. Any exception, such as an invalid path or denied access,
        /// is written to the backup log (log type 1) at level 0, and the method then returns false.
        /// </summary>
        public bool ResetArchive(string Filename)
        {
            try
            {
                FileInfo oFileName = new FileInfo(Filename);
                if (oFileName.Exists)
                {
                    // Example: ReadOnly|Archive masked with ~Archive leaves ReadOnly alone.
                    var sAttribute = oFileName.Attributes & ~FileAttributes.Archive;
                    oFileName.Attributes = sAttribute;
                }
                return true;
            }
            catch (Exception ex)
            {
                clsLog.WriteLog("Excp(ResetArchive()): " + ex.Message, 0, 1);
                return false;
            }
        }

        /// <summary>
        /// To check weather the files has unicode character
        /// </summary>
        public bool ContainsUnicodeCharacter(string input)
        {
            const int MaxAnsiCode = 255;

            // Null input throws here, since nothing in this method catches it. The method returns
            // true at the first character above 255 or the first of the nine forbidden characters.
            foreach (char c in input.ToCharArray())
            {
                if (c > MaxAnsiCode)
                    return true;
                if ((c == Convert.ToChar(@"\")) || (c == Convert.ToChar(@"/")) || (c == Convert.ToChar(@":")) || (c == Convert.ToChar(@"*")) || (c == Convert.ToChar(@"?")) || (c == Convert.ToChar(@"""")) || (c == Convert.ToChar(@"<")) || (c == Convert.ToChar(@">")) || (c == Convert.ToChar(@"|")))
                    return true;
            }

            return false;
        }

        public string ReplacedUnicodeFilename(string input)
        {
            const int MaxAnsiCode = 255;

            try
            {
                int iLen = Strings.Len(input);
                int j = 0;
                // The output is exactly as long as the input, because each character is copied or
                // replaced one for one. For example, "a:b?.txt" becomes "a_b_.txt", and 'é' (233)
                // is kept because it is not above 255.
                char[] chrArray = new char[iLen];
                Char Replacechar = Convert.ToChar(@"_");

                foreach (char c in input.ToCharArray())
                {
                    if (c > MaxAnsiCode)
                    {
                        //replace unicode character to _
                        chrArray[j] = Replacechar;
                        j = j + 1;
                    }
                    else if ((c == Convert.ToChar(@"\")) || (c == Convert.ToChar(@"/")) || (c == Convert.ToChar(@":")) || (c == Convert.ToChar(@"*")) || (c == Convert.ToChar(@"?")) || (c == Convert.ToChar(@"""")) || (c == Convert.ToChar(@"<")) || (c == Convert.ToChar(@">")) || (c == Convert.ToChar(@"|")))
                    {
                        chrArray[j] = Replacechar;
                        j = j + 1;
                    }
                    else
                    {
                        //set same character
                        chrArray[j] = c;
                        j = j + 1;
                    }
                }

                return new string(chrArray);
            }
            catch (Exception)
            {
                // Null input fails at ToCharArray and ends here, so the caller gets an empty
                // string rather than an exception.
                return "";
            }
        }
    }
}
