/*
 * Holds the build's version label and release date as static strings, plus static StringBuilder
 * buffers for a change log, developer notes and ten numbered note slots, all shared across the
 * process.
 */
using System.Text;

namespace build {
    public partial class clVersions {
        /// <summary>
        /// Public, static and not readonly, so any code can change the version text at runtime.
        /// </summary>
        public static string strCurrentVersion = "V 13.000.002";
        public static string strVerRelDate = "04-21-2023";

        public static StringBuilder strChangeLog = new StringBuilder();

        public static StringBuilder strDevNotes = new StringBuilder();

        public static StringBuilder strOtherNotes1 = new StringBuilder();

        public static StringBuilder strOtherNotes2 = new StringBuilder();

        public static StringBuilder strOtherNotes3 = new StringBuilder();

        public static StringBuilder strOtherNotes4 = new StringBuilder();

        public static StringBuilder strOtherNotes5 = new StringBuilder();

        public static StringBuilder strOtherNotes6 = new StringBuilder();

        public static StringBuilder strOtherNotes7 = new StringBuilder();

        public static StringBuilder strOtherNotes8 = new StringBuilder();

        public static StringBuilder strOtherNotes9 = new StringBuilder();

        public static StringBuilder strOtherNotes10 = new StringBuilder();

        /// <summary>
        /// Replaces strOtherNotes1 with a new empty builder and returns it, dropping any text
        /// appended before. Callers still holding the old builder keep its old text.
        /// </summary>
        public StringBuilder GetOtherNotes1() {
            strOtherNotes1 = new StringBuilder();

            return strOtherNotes1;
        }
    }
}
