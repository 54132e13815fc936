/*
 * Tests the GnuPG and PGP wrappers of AsymmetricCryptographyManager. Keyring, an xUnit class
 * fixture, makes one temporary GnuPG home with a generated key for the whole class and deletes it
 * afterwards; because GNUPGHOME is process-wide and a test changes it, each test instance points
 * it back at that home. The gpg tests run real round trips and call the private stderr parsers
 * through reflection; the PGP test hands a sleep process over as the console and captures what is
 * typed by redirecting descriptor 2 through libc.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Xunit;

namespace RaldeZo.Tests
{
    /// <summary>
    /// A throwaway GnuPG home with one key whose passphrase is "secret"; gpg.exe is the stand-in
    /// in stubs/, which the test command puts on PATH.
    /// </summary>
    public sealed class Keyring : IDisposable
    {
        /// <summary>
        /// A new GUID per fixture, so no two runs share a keyring.
        /// </summary>
        public readonly string Home = Path.Combine(Path.GetTempPath(), "RaldeZo.Tests.gnupg." + Guid.NewGuid().ToString("N"));

        public Keyring()
        {
            Directory.CreateDirectory(Home);
            // Gpg runs any program; chmod 700 leaves the home to its owner, as GnuPG expects of
            // its home folder.
            Gpg("700 " + Home, "chmod");
            Environment.SetEnvironmentVariable("GNUPGHOME", Home);
            // Loopback pinentry takes the passphrase from the command line, so key generation runs
            // without a prompt and lands in the home just set.
            Gpg("--batch --pinentry-mode loopback --passphrase secret --quick-gen-key \"Somchai <somchai@company.example>\" future-default default never");
        }

        public static void Gpg(string arguments, string program = "gpg")
        {
            using (var gpg = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                // Standard error is drained before WaitForExit so a full pipe cannot stall the
                // child; its text and the exit code are discarded.
                gpg.StandardError.ReadToEnd();
                gpg.WaitForExit();
            }
        }

        public void Dispose()
        {
            // Stops the agent serving this home before its folder is removed.
            Gpg("--kill all", "gpgconf");
            Directory.Delete(Home, true);
        }
    }

    public class CryptographyTests : IClassFixture<Keyring>
    {
        private readonly Keyring keyring;
        private readonly AsymmetricCryptographyManager manager = new AsymmetricCryptographyManager();

        public CryptographyTests(Keyring keyring)
        {
            this.keyring = keyring;
            Environment.SetEnvironmentVariable("GNUPGHOME", keyring.Home);
        }

        private string Write(string name, string text)
        {
            // Inside the keyring home, so Dispose deletes the test files with it.
            string file = Path.Combine(keyring.Home, name);
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void GnuPGEncryptsAndDecryptsFiles()
        {
            string plain = Write("order.txt", "ใบสั่งซื้อ 1250.50 บาท");
            string encrypted = plain + ".gpg", decrypted = plain + ".out";

            var encryption = manager.gpgEncryptFile(plain, encrypted, "secret", "somchai@company.example");
            Assert.True(encryption.IsSuccess);
            // A successful encryption logs more than one line, and each of them as Information.
            Assert.True(encryption.Logs.Count > 1 && encryption.Logs.All(l => l.Type == GPGOutputLogType.Information));
            Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(encrypted));

            var decryption = manager.gpgDecryptFile(encrypted, decrypted, "secret");
            Assert.True(decryption.IsSuccess);
            Assert.Equal("ใบสั่งซื้อ 1250.50 บาท", File.ReadAllText(decrypted));
        }

        [Fact]
        public void DecryptingWithoutTheFileOrTheKeyFails()
        {
            var missing = manager.gpgDecryptFile(Path.Combine(keyring.Home, "none.gpg"), Path.Combine(keyring.Home, "none.txt"), "secret");
            Assert.False(missing.IsSuccess);
            // Messages keep the leading space left after the colon they were split at.
            Assert.Contains(missing.Logs, l => l.Type == GPGOutputLogType.Critical && l.Message == " No such file or directory");

            string plain = Write("key.txt", "x");
            manager.gpgEncryptFile(plain, plain + ".gpg", "secret", "somchai@company.example");
            string otherHome = Path.Combine(keyring.Home, "other");
            Directory.CreateDirectory(otherHome);
            // An empty home holds no secret key, so decrypting the file just encrypted must fail.
            Environment.SetEnvironmentVariable("GNUPGHOME", otherHome);
            try
            {
                var noKey = manager.gpgDecryptFile(plain + ".gpg", plain + ".out", "secret");
                Assert.False(noKey.IsSuccess);
                Assert.Contains(noKey.Logs, l => l.Type == GPGOutputLogType.Critical && l.Message == " No secret key");
            }
            finally
            {
                // Even when an assertion fails, the agent started for the other home is stopped
                // and the fixture's home is restored.
                Keyring.Gpg("--kill all", "gpgconf");
                Environment.SetEnvironmentVariable("GNUPGHOME", keyring.Home);
            }
        }

        private AsmCryptResult Parse(string parser, string stderr)
        {
            // Calls the named private parser on raw stderr text.
            return (AsmCryptResult)typeof(AsymmetricCryptographyManager).GetMethod(parser, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, new object[] { stderr });
        }

        [Theory]
        [InlineData("getDecryptResult")]
        [InlineData("getEncryptResult")]
        public void GpgOutputIsClassifiedLineByLine(string parser)
        {
            // A plain line keeps its whole text as Information, NOTE keeps what follows it,
            // WARNING keeps only the part up to the next colon, and a can't-check-signature line
            // becomes a Warning without its prefix.
            var result = Parse(parser, "gpg: first\r\ngpg: NOTE: note text\r\ngpg: WARNING: weak: key\r\ngpg: Can't check signature: x\r\n");
            Assert.True(result.IsSuccess);
            Assert.Equal(new[] { "Information:gpg: first", "Information: note text", "Warning: weak", "Warning: Can't check signature: x" },
                result.Logs.Select(l => l.Type + ":" + l.Message));

            // A failure line and a lone line both fail, while empty input succeeds.
            Assert.False(Parse(parser, "gpg: first\r\ngpg: write failed: disk full\r\n").IsSuccess);
            Assert.False(Parse(parser, "gpg: only line\r\n").IsSuccess);
            Assert.True(Parse(parser, "").IsSuccess);
        }

        [DllImport("libc")]
        private static extern int dup(int fd);

        [DllImport("libc")]
        private static extern int dup2(int fd, int fd2);

        /// <summary>
        /// What the call writes to standard error, where Mono's SendMessage stand-in prints each
        /// message.
        /// </summary>
        private string StandardError(Action call)
        {
            string file = Path.Combine(keyring.Home, "stderr.txt");
            // Saves descriptor 2 so it can be put back afterwards; dup2 then points it at the
            // file, so whatever the process writes to standard error during the call lands there.
            int saved = dup(2);
            using (var stream = File.OpenWrite(file))
            {
                dup2((int)stream.SafeFileHandle.DangerousGetHandle(), 2);
                try { call(); }
                finally { dup2(saved, 2); }
            }
            return File.ReadAllText(file);
        }

        [Fact]
        public void PgpCommandsAreTypedIntoTheConsole()
        {
            string input = Write("pgp.txt", "x"), stale = Write("pgp.txt.pgp", "old");
            // A long-running process given to the manager as its console window; its id is kept so
            // it can be reached again.
            var console = Process.Start(new ProcessStartInfo("sleep", "30") { UseShellExecute = false });
            int id = console.Id;
            try
            {
                string typed = StandardError(() => manager.pgpEncryptFile(input, "Somchai", console));
                // Encrypting first deletes an earlier output of the same name.
                Assert.False(File.Exists(stale));
                // One Enter after the command, "y", each of the 50 random letters and "exit".
                Assert.Equal(53, Regex.Matches(typed, "0x102, 0xd,").Count);
                // The call releases the Process object passed in, yet the sleep process keeps
                // running, as GetProcessById below shows.
                Assert.Throws<InvalidOperationException>(() => console.Id);

                console = Process.GetProcessById(id);
                // A missing input throws before the console is used, so the same console object
                // stays usable.
                Assert.Throws<FileNotFoundException>(() => manager.pgpDecryptFile(Path.Combine(keyring.Home, "missing.pgp"), "secret", console));
                Assert.Equal(id, console.Id);
                string armored = Write("doc.asc", "encrypted");
                manager.pgpDecryptFile(armored, "secret", console);
                // An .asc input is not deleted.
                Assert.True(File.Exists(armored));
                File.WriteAllText(stale, "encrypted");
                manager.pgpDecryptFile(stale, "secret", console);
                // Decrypting pgp.txt.pgp removes the existing pgp.txt that its output would
                // replace.
                Assert.False(File.Exists(input));
                string keys = Path.Combine(keyring.Home, "keys.pgp"), elsewhere = Path.Combine(keyring.Home, "keys", "doc.txt");
                Directory.CreateDirectory(keys);
                Directory.CreateDirectory(Path.GetDirectoryName(elsewhere));
                File.WriteAllText(elsewhere, "other");
                File.WriteAllText(Path.Combine(keys, "doc.txt"), "old");
                File.WriteAllText(Path.Combine(keys, "doc.txt.pgp"), "encrypted");
                manager.pgpDecryptFile(Path.Combine(keys, "doc.txt.pgp"), "secret", console);
                // Only the file name loses its extension: keys.pgp/doc.txt is removed, while
                // keys/doc.txt stays.
                Assert.False(File.Exists(Path.Combine(keys, "doc.txt")));
                Assert.True(File.Exists(elsewhere));
            }
            finally
            {
                // Uses the id, because the console variable may hold a released Process object.
                Process.GetProcessById(id).Kill();
            }
        }
    }
}
