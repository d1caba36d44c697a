using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Talraria3.Tests
{
    /// <summary>
    /// Runs the programs as the README starts them, against the handset emulator of stubs/.
    /// </summary>
    public class HandsetJobTests
    {
        internal static readonly string Root = FindRoot();

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Talraria3.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>Starts the emulator on a script and the program through stubs/start.sh; returns the program's output.</summary>
        internal static string RunWithHandset(string script, string workDir, int seconds, params string[] command)
        {
            string state = Path.Combine(workDir, "handset-state");
            string scriptFile = Path.Combine(workDir, "handset-script");
            File.WriteAllText(scriptFile, script);
            Process emulator = Start("python3", workDir, state, Path.Combine(Root, "stubs", "handset", "handset.py"), scriptFile);
            string plugged = emulator.StandardOutput.ReadLine();
            Process program = Start(Path.Combine(Root, "stubs", "start.sh"), workDir, state, command);
            System.Threading.Tasks.Task<string> output = program.StandardOutput.ReadToEndAsync();
            emulator.WaitForExit(seconds * 1000);
            program.StandardInput.Close();
            if (!program.WaitForExit(3000)) program.Kill();
            return output.Result + plugged + emulator.StandardOutput.ReadToEnd();
        }

        static Process Start(string file, string workDir, string state, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, string.Join(" ", args));
            info.WorkingDirectory = workDir;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardInput = true;
            info.EnvironmentVariables["TALRARIA_HANDSET"] = state;
            return Process.Start(info);
        }

        internal static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ExamplePrintsKeysAndSequencesOfTheHandset()
        {
            string dir = NewFolder();
            string output = RunWithHandset("sleep 3\npress A1\nrelease\npress M_LEFT\nrelease\npress A1\nrelease\nsleep 1\nquit\n",
                dir, 30, "mono", Path.Combine(Root, "examples", "bin", "Debug", "net48", "DalvoVioExample.exe"));
            Assert.Contains("handset found", output);
            Assert.Contains("key change: M_LEFT", output);
            int first = output.IndexOf("sequence: A1\n");
            Assert.True(first > 0, output);
            Assert.True(output.IndexOf("sequence: A1 . M_LEFT", first) > first, output);
        }

        [Fact]
        public void ServiceFindsTheHandsetLogsItsRemovalAndFindsItAgain()
        {
            string dir = NewFolder();
            string output = RunWithHandset("sleep 8\nunplug\nsleep 1\nplug\nsleep 8\nquit\n", dir, 40,
                "mono-service", "--no-daemon", "-l:" + Path.Combine(dir, "lock"), "-d:" + dir,
                Path.Combine(Root, "005_Talraria3Service", "bin", "Debug", "net48", "Talraria3Service.exe"));
            Assert.Contains("received ask characteristics", output);
            string log = File.ReadAllText(Path.Combine(dir, "Talraria3.log.txt"));
            Assert.Contains("Talraria find !\nKeySenderTreatment.OnSendKeysList != null\nCharacteristics changed !", log);
            int removed = log.IndexOf("Talraria removed !");
            Assert.True(removed > 0, log);
            Assert.True(log.IndexOf("Characteristics changed !", removed) > removed, log);
        }
    }
}
