/*
 * Writes one or more files into a new zip archive with SharpZipLib. The three shorter overloads
 * wrap a single file in an array, pass an empty password, or both, and call the full overload.
 * That overload builds the output path, creates the archive, streams each source file into an
 * entry, and reports any exception as text in errMsg instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Path = System.IO.Path;

namespace RaldeZo
{
    public class ZipFileHelper
    {
        public static void GenerateZipFile(string path, string zipFileName, string sourceFile, out string errMsg)
        {
            GenerateZipFile(path, zipFileName, new[] { sourceFile }, String.Empty, out errMsg);
        }

        public static void GenerateZipFile(string path, string zipFileName, IEnumerable<string> sourceFile, out string errMsg)
        {
            GenerateZipFile(path, zipFileName, sourceFile, string.Empty, out errMsg);
        }

        public static void GenerateZipFile(string path, string zipFileName, string sourceFile, string password, out string errMsg)
        {
            GenerateZipFile(path, zipFileName, new[] { sourceFile }, password, out errMsg);
        }

        public static void GenerateZipFile(string path, string zipFileName, IEnumerable<string> sourceFile, string password, out string errMsg)
        {
            try
            {
                // The extension is dropped and .zip appended, and path is joined by plain
                // concatenation, so it needs its trailing separator: path C:\out\ with report.csv
                // gives C:\out\report.zip.
                string extension = Path.GetExtension(zipFileName);
                if (!string.IsNullOrEmpty(extension))
                    zipFileName = zipFileName.Substring(0, zipFileName.Length - extension.Length);
                zipFileName = string.Format("{0}{1}.zip", path, zipFileName);

                using (ZipOutputStream s = new ZipOutputStream(File.Create(zipFileName)))
                {
                    s.UseZip64 = UseZip64.Off;
                    // A whitespace-only password leaves the archive unencrypted; a null password
                    // throws here and ends up in errMsg.
                    if (!string.IsNullOrEmpty(password.Trim()))
                    {
                        s.Password = password;
                    }

                    s.SetLevel(4); // 0-9  

                    byte[] buffer = new byte[4096];

                    foreach (var fileName in sourceFile)
                    {

                        // Entries are named by file name alone, so two sources with the same name
                        // in different folders give two entries with that name. Each entry is
                        // stamped with the current time, not the file's own.
                        ZipEntry entry = new ZipEntry(Path.GetFileName(fileName))
                        {
                            DateTime = DateTime.Now
                        };

                        s.PutNextEntry(entry);

                        using (FileStream fs = File.OpenRead(fileName))
                        {
                            int sourceBytes;
                            do
                            {
                                // The final Read returns 0, and the zero-length Write ends the
                                // loop without effect.
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                s.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                            fs.Close();
                        }
                    }
                    s.Finish();
                    s.Close();
                }
                errMsg = string.Empty;
            }
            catch (Exception ex)
            {
                // Any failure is caught here, including a missing source file; an archive file
                // already created by File.Create is not removed.
                errMsg = string.Format("Exception during processing.\n{0}", ex.Message);
            }
        }
    }
}
