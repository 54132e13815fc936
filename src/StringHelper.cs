/*
 * String extension helpers for a Latin-1 check, null-tolerant trimming and file extension
 * extraction.
 */
using System;
using System.IO;
using System.Text;

namespace RaldeZo {
    public static class StringHelper {
        public static bool IsValidLatin1(this string input) {
            // Round-trips the string through ISO-8859-1; any character outside that set changes on
            // the way, so "é" passes and "ก" fails.
            byte[] probeBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(input);
            string result = Encoding.GetEncoding("ISO-8859-1").GetString(probeBytes);
            return String.Equals(input, result);
        }

        public static string TrimOrNull(this string str) {
            if (str == null) return null;
            else
                return str.Trim();
        }

        /// <returns>ไม่รวม .</returns>
        public static string ToFileExt(this string str) {
            if (str == null) return string.Empty;
            else {
                // Example: "docs/report.pdf" gives "pdf"; a name without a dot gives an empty
                // string.
                var ext = new FileInfo(str).Extension;
                if (!string.IsNullOrEmpty(ext))
                    return ext.Substring(1);
                else
                    return ext;
            }
        }
    }
}
