/*
 * Opens Explorer with one file selected: report.rtf becomes the argument /select, "report.rtf".
 */
using System.Diagnostics;

namespace DorriNo.StandaloneApp.Frontend
{
    public class ExplorerUtils
    {
        public static void SelectFile(string filePath)
        {
            const string explorerExe = "explorer.exe";
            const string selectArg = "/select";
            var argument = $@"{selectArg}, ""{filePath}""";
            Process.Start(explorerExe, argument);
        }
    }
}
