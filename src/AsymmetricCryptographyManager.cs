/*
 * Wraps two command-line encryption tools. For GnuPG, each public method starts gpg.exe with the
 * file paths (and the recipient, for encryption) in its arguments, writes the passphrase to its
 * standard input, waits for it to exit, and passes its standard error text to a private parser
 * that turns gpg's lines into GPGLog entries inside an AsmCryptResult. For PGP, pgpInitial starts
 * a cmd.exe console and returns it, and pgpEncryptFile or pgpDecryptFile then types commands into
 * that console's main window one character at a time through SendMessage. The PGP methods close
 * the Process they are given, so each PGP operation needs its own pgpInitial call first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

namespace RaldeZo
{
    // Class for capturing the standard error and output
    public class GPGLog
    {
        public GPGLog(GPGOutputLogType type, string message) { Type = type; Message = message;  }

        public GPGOutputLogType Type { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Carries the outcome of one gpg run; IsSuccess is worked out by the parser from Logs alone,
    /// never from gpg's exit code, which these methods don't read.
    /// </summary>
    public class AsmCryptResult
    {
        public bool IsSuccess { get; set; }
        public List<GPGLog> Logs { get; set; }
    }

    public class AsymmetricCryptographyManager
    {
        /// <summary>
        /// Used only by transferText, which passes each character code as wParam and the string "0"
        /// as lParam to the target window handle.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern Int32 SendMessage(IntPtr hWnd, int uMsg, Int32 wParam, string lParam);

        #region GNU Privacy Guard (GPG or GnuPG)
        #region decrypt
        /// <summary>
        /// --passphrase-fd 0 tells gpg to read the passphrase from standard input, --batch stops it
        /// prompting, and --yes lets it overwrite an existing output file; both paths are wrapped
        /// in double quotes and gpg runs in the input file's folder.
        /// </summary>
        public AsmCryptResult gpgDecryptFile(string inputFilePath, string outputFilePath, string keyPassPhrase)
        {
            var processInfo = new ProcessStartInfo("gpg.exe") { Arguments = "--passphrase-fd 0 --batch --verbose --yes" + " --output \"" + outputFilePath + "\"" + " --decrypt \"" + inputFilePath + "\"", CreateNoWindow = true, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Path.GetDirectoryName(inputFilePath) };

            //// Redirect the output stream of the child process.
            var runProc = Process.Start(processInfo);
            StringBuilder output = new StringBuilder();
            runProc.OutputDataReceived += (outsender, outevent) =>
            {
                if (outevent.Data != null)
                    output.AppendLine(outevent.Data);
            };

            // The passphrase goes in as a single line and stdin is then closed so gpg reaches end
            // of input right after it; write, flush and close must come before WaitForExit or gpg
            // could still be waiting on stdin.
            runProc.StandardInput.WriteLine(keyPassPhrase);
            runProc.StandardInput.Flush();
                      

            runProc.StandardInput.Close();
            runProc.WaitForExit();


            var stdOut = runProc.StandardOutput.ReadToEnd();//stdOUT
            var error = runProc.StandardError.ReadToEnd();//stdERR                      

            runProc.Close();

            // Only the standard error text decides the result; for example a run with empty stderr
            // parses to no logs and counts as success.
            return getDecryptResult(error);
        }

        /// <summary>
        /// Each "\r\ngpg:" becomes a comma, other line breaks are dropped, and the text is split on
        /// commas, so "gpg: A\r\ngpg: NOTE: B\r\n" becomes the pieces "gpg: A" and " NOTE: B"; the
        /// first piece keeps its "gpg:" prefix, and a comma inside a message splits it into further
        /// pieces.
        /// </summary>
        private AsmCryptResult getDecryptResult(string result)
        {
            List<GPGLog> logs = new List<GPGLog>();
            result = result.Replace("\r\ngpg:", ",");
            result = result.Replace("\r\n", "");
            foreach (var log in result.Split(','))
            {
                // Pieces after the first keep the space that followed "gpg:", which is why "
                // NOTE:" is matched with it; cutting six characters leaves " B" from " NOTE: B".
                if (log.Length >= 6 && log.Substring(0, 6) == " NOTE:") // Start with NOTE:
                {
                    logs.Add(new GPGLog(GPGOutputLogType.Information, log.Substring(6, log.Length - 6)));
                }
                else if (log.Contains(" Can't check signature:"))
                {
                    logs.Add(new GPGLog(GPGOutputLogType.Warning, log));
                }
                else if (log.Contains("WARNING:"))
                {                    
                    // Keeps only the text between the first and second colon, e.g. " WARNING: bad
                    // thing: detail" gives " bad thing"; text after any further colon is dropped.
                    logs.Add(new GPGLog(GPGOutputLogType.Warning, log.Split(':')[1]));
                }
                else if (log.Contains("failed:"))
                {
                    // Critical is the one severity that decides failure; its text is again the
                    // part between the first two colons, e.g. " decryption failed: Bad session
                    // key" gives " Bad session key".
                    logs.Add(new GPGLog(GPGOutputLogType.Critical, log.Split(':')[1]));
                }
                else if(log!="")
                {
                    logs.Add(new GPGLog(GPGOutputLogType.Information, log));  
                }
            }
            bool success = true;
            // Failure is any Critical entry or exactly one entry of any kind; zero entries, as
            // from empty stderr, count as success, as do two or more entries with no Critical
            // among them.
            if (logs.Count(a => a.Type == GPGOutputLogType.Critical) != 0 || logs.Count == 1)
                success = false;
            return new AsmCryptResult() { IsSuccess = success, Logs = logs };
        }
        #endregion
        #region encrypt

        /// <summary>
        /// Same process flow as gpgDecryptFile with --recipient userId and --encrypt; the
        /// passphrase is still fed through standard input, and the result comes only from
        /// getEncryptResult on standard error.
        /// </summary>
        public AsmCryptResult gpgEncryptFile(string inputFilePath, string outputFilePath, string keyPassPhrase, string userId)
        {            

            var processInfo = new ProcessStartInfo("gpg.exe") { Arguments = "--passphrase-fd 0 --batch --verbose --yes" + " --recipient \"" + userId + "\"" + " --output \"" + outputFilePath + "\"" + " --encrypt \"" + inputFilePath + "\"", CreateNoWindow = true, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Path.GetDirectoryName(inputFilePath) };

            //// Redirect the output stream of the child process.
            var runProc = Process.Start(processInfo);
            StringBuilder output = new StringBuilder();
            runProc.OutputDataReceived += (outsender, outevent) =>
            {
                if (outevent.Data != null)
                    output.AppendLine(outevent.Data);
            };         


            runProc.StandardInput.WriteLine(keyPassPhrase);
            runProc.StandardInput.Flush();
                      

            runProc.StandardInput.Close();
            runProc.WaitForExit();


            var stdOut = runProc.StandardOutput.ReadToEnd();//stdOUT
            var error = runProc.StandardError.ReadToEnd();//stdERR

            
            runProc.Close();

            return getEncryptResult(error);
        }

        /// <summary>
        /// Applies the very same splitting and classification rules as getDecryptResult, so the two
        /// methods have to be changed together to keep encrypt and decrypt results alike.
        /// </summary>
        private AsmCryptResult getEncryptResult(string result)
        {
            List<GPGLog> logs = new List<GPGLog>();
            result = result.Replace("\r\ngpg:", ",");
            result = result.Replace("\r\n", "");
            foreach (var log in result.Split(','))
            {
                if (log.Length >= 6 && log.Substring(0, 6) == " NOTE:") // Start with NOTE:
                {
                    logs.Add(new GPGLog(GPGOutputLogType.Information, log.Substring(6, log.Length - 6)));
                }
                else if (log.Contains(" Can't check signature:"))
                {
                    logs.Add(new GPGLog(GPGOutputLogType.Warning, log));
                }
                else if (log.Contains("WARNING:"))
                {
                    logs.Add(new GPGLog(GPGOutputLogType.Warning, log.Split(':')[1]));
                }
                else if (log.Contains("failed:"))
                {
                    logs.Add(new GPGLog(GPGOutputLogType.Critical, log.Split(':')[1]));
                }
                else if (log != "")
                {
                    logs.Add(new GPGLog(GPGOutputLogType.Information, log));
                }
            }
            bool success = true;
            if (logs.Count(a => a.Type == GPGOutputLogType.Critical) != 0 || logs.Count == 1)
                success = false;
            return new AsmCryptResult() { IsSuccess = success, Logs = logs };
        }
        
        #endregion     
        #endregion
        #region Pretty Good Privacy (PGP)
        #region decrypt
        /// <summary>
        /// Sends the text one character per SendMessage call and then one call with code 13, so
        /// each call enters one line; SendMessage waits for the window to handle each message
        /// before the next is sent.
        /// </summary>
        private void transferText(string text, IntPtr handle)
        {
            foreach (char key in text.ToCharArray())
            {
                SendMessage(handle, 0x0102, key, "0");
            }
            SendMessage(handle, 0x0102, 13, "0");
        }

        /// <summary>
        /// Starts cmd.exe in the fixed PGPcmdln folder and hands back the Process, whose
        /// MainWindowHandle becomes the target for the commands typed by pgpEncryptFile and
        /// pgpDecryptFile.
        /// </summary>
        public Process pgpInitial()
        {
            var procInfo = new ProcessStartInfo
            {
                CreateNoWindow = true,
                WorkingDirectory = @"C:\Program Files (x86)\Network Associates\PGPcmdln",
                FileName = "cmd.exe",
                WindowStyle = ProcessWindowStyle.Minimized,
            };
            return Process.Start(procInfo);
        }

        /// <summary>
        /// Types a pgp encrypt command into the console started by pgpInitial, then closes the
        /// Process handle. The logs list is never returned to the caller; a missing input file
        /// throws FileNotFoundException.
        /// </summary>
        public void pgpEncryptFile(string inputFilePath, string receiverName, Process runProc)
        {
            List<GPGLog> logs = new List<GPGLog>();
            logs.Add(new GPGLog(GPGOutputLogType.Information, "If checkOutput is set to false. This is useless log."));
            if (File.Exists(inputFilePath))
            {
                // The output expected at the input path plus ".pgp" is deleted first, so a file
                // left there earlier doesn't remain when the new command runs.
                if (File.Exists(inputFilePath + ".pgp"))
                {
                    File.Delete(inputFilePath + ".pgp"); // This is bad workaround
                }
                Thread.Sleep(50);
                transferText("pgp -e \"" + inputFilePath + "\" \"" + receiverName + "\"", runProc.MainWindowHandle);
                Thread.Sleep(50);
                // A lone "y" is typed after the command as its own line.
                transferText("y", runProc.MainWindowHandle);
                var rand = new RNGCryptoServiceProvider();
                byte[] randomByte = new byte[1];
                // Types 5 * 10 = 50 random lowercase letters, each as its own line and 15 ms
                // apart; a random byte of 27 gives 27 % 26 = 1, which is 'b'.
                for (int i = 1; i <= 5 * 10; i++)
                {
                    rand.GetBytes(randomByte);
                    char letter = (char)('a' + randomByte[0] % 26);
                    transferText(letter.ToString(), runProc.MainWindowHandle);
                    Thread.Sleep(15);
                }
                Thread.Sleep(50);
                // Typing exit ends the console; Close then only releases this Process object, so
                // runProc can't be used for another call.
                transferText("exit", runProc.MainWindowHandle);
                runProc.Close();
                Thread.Sleep(50);
                return;
            }
            logs.Add(new GPGLog(GPGOutputLogType.Critical, "Input file path not found."));            
            throw new FileNotFoundException("Input file path not found.", inputFilePath);
        }

        /// <summary>
        /// Types a pgp decrypt command, then the passphrase and "exit", into the console window. The
        /// output file is assumed to be the input path with its trailing ".pgp" removed; a missing
        /// input file throws FileNotFoundException.
        /// </summary>
        public void pgpDecryptFile(string inputFilePath, string passphase, Process runProc)
        {
            List<GPGLog> logs = new List<GPGLog>();
            logs.Add(new GPGLog(GPGOutputLogType.Information, "If checkOutput is set to false. This is useless log."));
            if (File.Exists(inputFilePath))
            {
                // Only a ".pgp" input has an output of another name to clear; any other would be the
                // input itself.
                string outputFilePath = Regex.Replace(inputFilePath, @"\.pgp$", "");
                if (inputFilePath.EndsWith(".pgp") && File.Exists(outputFilePath))
                {
                    File.Delete(outputFilePath); // This is bad work around
                }
                Thread.Sleep(50);
                // Only the input path is passed on the command; the passphrase follows as the next
                // typed line.
                transferText("pgp.exe \"" + inputFilePath + "\"", runProc.MainWindowHandle);
                Thread.Sleep(50);
                transferText(passphase, runProc.MainWindowHandle);                
                Thread.Sleep(50);                
                transferText("exit", runProc.MainWindowHandle);
                runProc.Close();
                Thread.Sleep(50);
                return;
            }
            logs.Add(new GPGLog(GPGOutputLogType.Critical, "Input file path not found."));
            throw new FileNotFoundException("Input file path not found.", inputFilePath);
        }
        #endregion
        #endregion
    }
}
