/*
 * Runs the built PasswordHasher.exe as a child process and checks its output and exit codes: a
 * hash that Passwords accepts only for the given password, usage text for /?, and distinct codes
 * for missing and invalid arguments.
 */
using System.Diagnostics;
using System.IO;
using DorriNo.Common.Authorization;
using Xunit;

namespace DorriNo.Tests
{
    public class PasswordHasherTests
    {
        private static (int Code, string Output) Run(string args)
        {
            var exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "PasswordHasher.exe");
            // Under Mono the exe is not started directly, so mono is launched with the quoted exe
            // path placed ahead of the arguments.
            var onMono = System.Type.GetType("Mono.Runtime") != null;
            var info = new ProcessStartInfo(onMono ? "mono" : exe, onMono ? "\"" + exe + "\" " + args : args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(info))
            {
                // Both streams are joined, so the text serves as the hash on success and as the
                // assertion message on failure.
                var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        [Fact]
        public void HashesThePasswordGiven()
        {
            var (code, output) = Run("/p=secret");
            Assert.True(code == 0, output);
            Assert.True(Passwords.ValidatePassword("secret", output.Trim()));
            Assert.False(Passwords.ValidatePassword("Secret", output.Trim()));
        }

        [Fact]
        public void ExitCodesForHelpMissingAndInvalidArguments()
        {
            var help = Run("/?");
            Assert.True(help.Code == 0, help.Output);
            Assert.Contains("/p[assword]=<password>", help.Output);
            // No arguments exits with 1, while an unknown switch or a bare word without a switch
            // exits with 2.
            Assert.Equal(1, Run("").Code);
            Assert.Equal(2, Run("/x=1").Code);
            Assert.Equal(2, Run("secret").Code);
        }
    }
}
