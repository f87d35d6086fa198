/*
 * Runs netsh.exe once, synchronously, inside the constructor, with the argument string supplied by
 * a derived command, so constructing the object executes the command. The constructor records
 * whether the process started, its exit code and its trimmed standard output and error, and the
 * properties only read that fixed state. Diagnostics turns this into log text, and CheckReturnCode
 * logs it at a level set by the outcome and the caller's flag.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

using log4net;

namespace DorriNoInstaller.Netsh
{
    public class NetshBaseCommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NetshBaseCommand));
        private readonly Process process;
        private const string FileName = "netsh.exe";

        protected NetshBaseCommand(String arguments)
        {
            process = new Process
            {
                StartInfo =
                {
                    FileName = FileName,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };

            log.Info($"Running: \"{FileName}\" with arguments: {arguments}");
            Task<string> outputTask = null, errorTask = null;
            try
            {
                var givenProcess = process.Start();
                if (givenProcess)
                {
                    // Both reads start before WaitForExit so the pipes drain while netsh runs;
                    // waiting first can stall the child once a pipe buffer fills.
                    outputTask = process.StandardOutput.ReadToEndAsync();
                    errorTask = process.StandardError.ReadToEndAsync();
                    process.WaitForExit();
                    ExitCode = process.ExitCode;
                    // Set only after exit, so a true Started means ExitCode and both read tasks
                    // are valid; if Start returns false or throws, Output and Error stay null.
                    Started = true;
                }
                else
                {
                    log.Error($"Failed to start \"{FileName}\".");
                }
            }
            catch (Exception e)
            {
                log.Error($"Failed to run \"{FileName}\": Process caught unknown exception: ",
                    e);
            }

            if (Started)
            {
                try
                {
                    // A faulted read leaves this property null instead of failing construction.
                    Output = outputTask.Result.Trim();
                }
                catch (Exception e)
                {
                    log.Error($"Failed to read standard output from \"{FileName}\": Caught unknown exception: ",
                        e);
                }

                try
                {
                    Error = errorTask.Result.Trim();
                }
                catch (Exception e)
                {
                    log.Error($"Failed to read standard error from \"{FileName}\": Caught unknown exception: ",
                        e);
                }
            }
        }

        public string Diagnostics
        {
            get
            {
                if (!Started) return $"\"{FileName}\" did not run";

                var outputString = "";
                // The no-output note appears only when both streams are blank; with blank output
                // but some error text, only the error block is shown.
                if (String.IsNullOrWhiteSpace(Output))
                {
                    if (String.IsNullOrWhiteSpace(Error))
                        outputString = $"(no output from \"{FileName}\")";
                }
                else
                {
                    outputString = "\r\nStandard output:\r\n***\r\n" + Output + "\r\n***";
                }

                var errorString = "";
                if (!String.IsNullOrWhiteSpace(Error))
                {
                    errorString = "\r\nStandard error:\r\n***\r\n" + Error + "\r\n***";
                }

                // Example: a run exiting with 1 and error text "x" gives "Failed", the error block
                // holding x, then "Exit code: 1".
                if (Success) return $"Success{outputString}{errorString}\r\nExit code: {ExitCode}";

                return $"Failed{outputString}{errorString}\r\nExit code: {ExitCode}";
            }
        }

        public bool CheckReturnCode(Boolean showErrors = true)
        {
            if (Success)
            {
                log.Info(Diagnostics);
                return true;
            }

            // A process that never started is always logged as an error; with showErrors false, a
            // run that did start logs only its exit code at info level.
            if (showErrors || !Started)
            {
                log.Error(Diagnostics);
            }
            else
            {
                log.Info($"***\r\nExit code: {ExitCode}");
            }

            return false;
        }

        public string Output { get; }

        public string Error { get; }

        public int ExitCode { get; private set; }

        /// <summary>
        /// Started is checked because ExitCode keeps its default of 0 when netsh never ran.
        /// </summary>
        public bool Fail => !Started || ExitCode != 0;

        public bool Success => !Fail;

        public bool Started { get; private set; }
    }
}
