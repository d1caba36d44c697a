using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Talraria3.Tests
{
    /// <summary>
    /// Runs the programs as the README starts them, against the handset emulator of stubs/ where
    /// they use the handset.
    /// </summary>
    public class HandsetJobTests
    {
        /// <summary>
        /// Found once and shared by every test class that needs the repository folder.
        /// </summary>
        internal static readonly string Root = FindRoot();

        /// <summary>
        /// Walks up from the test binaries until the folder holding Talraria3.sln. If no parent
        /// holds it, GetDirectoryName reaches null and Path.Combine throws.
        /// </summary>
        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Talraria3.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>
        /// Starts the emulator on a script and, once it is plugged, the program (its application
        /// data folder and working folder workDir, on the X display given, if any); returns the
        /// program's output followed by the emulator's.
        /// </summary>
        internal static string RunWithHandset(string script, string workDir, int seconds, string display, params string[] command)
        {
            // The emulator and the program find each other only through this state file, passed to
            // both as TALRARIA_HANDSET.
            string state = Path.Combine(workDir, "handset-state");
            string scriptFile = Path.Combine(workDir, "handset-script");
            File.WriteAllText(scriptFile, script);
            Process emulator = Start("python3", workDir, state, null, Path.Combine(Root, "stubs", "handset", "handset.py"), scriptFile);
            // Blocks until the emulator prints its first line, so the program starts only once the
            // handset is plugged.
            string plugged = emulator.StandardOutput.ReadLine();
            Process program = Start(command[0], workDir, state, display, command.Skip(1).ToArray());
            // Read in the background so the program never stalls on a full output pipe while the
            // emulator runs.
            Task<string> output = program.StandardOutput.ReadToEndAsync();
            // The run goes on even if the emulator is still running after the given seconds.
            emulator.WaitForExit(seconds * 1000);
            // Closing standard input ends the program's input. It is killed if it has not exited 3
            // s later.
            program.StandardInput.Close();
            if (!program.WaitForExit(3000)) program.Kill();
            // The program's output comes first, then the emulator's first line, then the rest.
            // ReadToEnd waits for the emulator to close its output.
            return output.Result + plugged + "\n" + emulator.StandardOutput.ReadToEnd();
        }

        static Process Start(string file, string workDir, string state, string display, params string[] args)
        {
            // Arguments are joined by spaces without quoting, so no argument may contain a space.
            ProcessStartInfo info = new ProcessStartInfo(file, string.Join(" ", args));
            info.WorkingDirectory = workDir;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardInput = true;
            info.EnvironmentVariables["TALRARIA_HANDSET"] = state;
            // Mono places application data under XDG_CONFIG_HOME and temporary files under TMPDIR,
            // so both land in workDir.
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = workDir;
            info.EnvironmentVariables["TMPDIR"] = workDir;
            // Without a display the child keeps the DISPLAY of the test run.
            if (display != null) info.EnvironmentVariables["DISPLAY"] = display;
            return Process.Start(info);
        }

        /// <summary>
        /// Runs stubs/talraria3.sh with these switches on an X display of its own, while the shell
        /// commands clicks, if any, run on that display.
        /// </summary>
        static string RunTalraria3(string script, string workDir, string clicks, params string[] switches)
        {
            // A random display number from 100 to 899 makes clashes with other X servers unlikely,
            // not impossible.
            string display = ":" + new Random().Next(100, 900);
            // Not waited for; the click script relies on xdotool --sync to wait for its windows.
            Process xvfb = Process.Start("Xvfb", display + " -screen 0 1024x768x24");
            try
            {
                if (clicks != null)
                {
                    File.WriteAllText(Path.Combine(workDir, "clicks"), clicks);
                    // Started without waiting, so the clicks run alongside the handset script.
                    Start("bash", workDir, Path.Combine(workDir, "handset-state"), display, Path.Combine(workDir, "clicks"));
                }
                return RunWithHandset(script, workDir, 60, display, new[] { Path.Combine(Root, "stubs", "talraria3.sh") }.Concat(switches).ToArray());
            }
            finally
            {
                // Runs even when the run throws, so no Xvfb is left behind.
                xvfb.Kill();
            }
        }

        internal static string NewFolder()
        {
            // Every call gives a new, empty folder; none is deleted afterwards.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ExamplePrintsKeysAndSequencesOfTheHandset()
        {
            string dir = NewFolder();
            string output = RunWithHandset("sleep 3\npress A1\nrelease\npress M_LEFT\nrelease\npress A1\nrelease\nsleep 1\nquit\n",
                dir, 30, null, Path.Combine(Root, "stubs", "start.sh"), "mono", Path.Combine(Root, "examples", "bin", "Debug", "net48", "DalvoVioExample.exe"));
            Assert.Contains("handset found", output);
            Assert.Contains("key change: M_LEFT", output);
            // Must be found after the "handset found" line, so the index is above zero.
            int first = output.IndexOf("sequence: A1\n");
            Assert.True(first > 0, output);
            // Searching from the first match proves the combined sequence comes after the single
            // A1.
            Assert.True(output.IndexOf("sequence: A1 . M_LEFT", first) > first, output);
        }

        [Fact]
        public void ExampleSearchGoesOnAfterAHandsetThatCannotBeOpened()
        {
            string dir = NewFolder();
            string state = Path.Combine(dir, "handset-state");
            // Lists a device path that does not exist, so the first handset the search meets
            // cannot be opened.
            File.WriteAllText(state, Path.Combine(dir, "no-such-pty") + " 1209 3a03\n");
            Process program = Start(Path.Combine(Root, "stubs", "start.sh"), dir, state, null, "mono", Path.Combine(Root, "examples", "bin", "Debug", "net48", "DalvoVioExample.exe"));
            // Skips output up to the start of the search thread. ReadLine returns null if the
            // program ends first, and the loop then throws.
            while (!program.StandardOutput.ReadLine().Contains("thrFindTalraRia.Start()")) { }
            Task<string> output = program.StandardOutput.ReadToEndAsync();
            // Gives the search a second with only the unopenable entry before the emulator starts.
            System.Threading.Thread.Sleep(1000);
            File.WriteAllText(Path.Combine(dir, "handset-script"), "sleep 7\npress A1\nrelease\nsleep 1\nquit\n");
            Start("python3", dir, state, null, Path.Combine(Root, "stubs", "handset", "handset.py"), Path.Combine(dir, "handset-script")).WaitForExit(30000);
            program.StandardInput.Close();
            if (!program.WaitForExit(3000)) program.Kill();
            Assert.Contains("sequence: A1\n", output.Result);
        }

        [Fact]
        public void ServiceFindsTheHandsetLogsItsRemovalAndFindsItAgain()
        {
            string dir = NewFolder();
            string output = RunWithHandset("await\nsleep 1\nunplug\nsleep 1\nplug\nawait\nsleep 1\nquit\n", dir, 40, null,
                Path.Combine(Root, "stubs", "start.sh"), "mono-service", "--no-daemon", "-l:" + Path.Combine(dir, "lock"), "-d:" + dir,
                Path.Combine(Root, "Talraria3Service", "bin", "Debug", "net48", "Talraria3Service.exe"));
            Assert.Contains("received ask characteristics", output);
            string log = File.ReadAllText(Path.Combine(dir, "Talraria3.log.txt"));
            // These three log lines must appear together and in this order.
            Assert.Contains("Talraria find !\nKeySenderTreatment.OnSendKeysList != null\nCharacteristics changed !", log);
            int removed = log.IndexOf("Talraria removed !");
            Assert.True(removed > 0, log);
            // A "Characteristics changed !" after the removal shows the handset was found again.
            Assert.True(log.IndexOf("Characteristics changed !", removed) > removed, log);
        }

        /// <summary>A new folder whose user profiles have the first listed profile as default.</summary>
        static string DefaultProfileFolder()
        {
            string dir = NewFolder();
            string appData = Path.Combine(dir, "Elmevia", "Talraria3");
            Directory.CreateDirectory(appData);
            string list = File.ReadAllText(Path.Combine(Root, "Talraria3", "data", "DefaultProfileList.aml2"));
            // The root tag matches only without attributes. Every ProcessName "Office" becomes
            // "Default", the name set as DefaultProfile.
            File.WriteAllText(Path.Combine(appData, "UserProfiles.aml2"), list.Replace("<TalraRiaProfiles>", "<TalraRiaProfiles DefaultProfile=\"Default\">").Replace("ProcessName=\"Office\"", "ProcessName=\"Default\""));
            return dir;
        }

        [Fact]
        public void HandsetKeysRunTheDefaultProfileActionsThroughTheHandsetAfterAHiddenStart()
        {
            // Rotor turns give no key report, so exactly two press and release pairs are expected.
            string output = RunTalraria3("await\nsleep 1\npress A1\nrelease\npress C3\nrelease\nrotor clock 3\nsleep 2\nquit\n", DefaultProfileFolder(), null, "-H");
            string[] reports = output.Split('\n').Where(line => line.StartsWith("received HID key report")).ToArray();
            Assert.Equal(new[] {
                "received HID key report modifiers [LCtrl] usages [0x06]", "received HID key report modifiers [] usages []",
                "received HID key report modifiers [] usages [0x51]", "received HID key report modifiers [] usages []" }, reports);
        }

        [Fact]
        public void HandsetWindowShownThenClosedLeavesTheHandsetToBeFoundAgain()
        {
            string output = RunTalraria3("await\nsleep 8\nunplug\nsleep 1\nplug\nawait\nsleep 1\nquit\n", DefaultProfileFolder(),
                "w=$(xdotool search --sync --onlyvisible --name '^Talraria3, Version')\nsleep 2\nxdotool mousemove --window $w 467 239 click 1\n" +
                "d=$(xdotool search --sync --onlyvisible --name '^TalraRia handset$')\nxdotool mousemove --window $d 238 227 click 1\n");
            // One handset query at the start and one after the replug, after the window was
            // closed.
            Assert.Equal(2, output.Split('\n').Count(line => line == "received ask characteristics"));
        }

        [Fact]
        public void ServiceSwitchRunsTheServiceClassOnTheHandset()
        {
            // This log lives in the program's build folder, not the work folder. It is deleted
            // first so an earlier run cannot satisfy the check.
            string log = Path.Combine(Root, "Talraria3", "bin", "Debug", "net48", "Talraria3.log.txt");
            File.Delete(log);
            string output = RunTalraria3("await\nsleep 1\nquit\n", NewFolder(), null, "-S");
            Assert.Contains("received ask characteristics", output);
            Assert.Contains("Talraria find !\nKeySenderTreatment.OnSendKeysList != null\nCharacteristics changed !", File.ReadAllText(log));
        }

        [Fact]
        public void SetupStepMovesTheUserProfilesUpAndRemovesTheOldDataFolder()
        {
            string dir = NewFolder();
            string data = Path.Combine(dir, "Elmevia", "Talraria3", "data");
            // Builds the older layout with profiles, the default list and language files under
            // data.
            Directory.CreateDirectory(Path.Combine(data, "language", "fr"));
            File.WriteAllText(Path.Combine(data, "UserProfiles.aml2"), "<TalraRiaProfiles />");
            File.WriteAllText(Path.Combine(data, "DefaultProfileList.aml2"), "<TalraRiaProfiles />");
            File.WriteAllText(Path.Combine(data, "language", "fr", "Talraria3.fr.resx"), "");
            ProcessStartInfo info = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe Talraria3SetupUpdateAppDataStuct.dll");
            info.WorkingDirectory = Path.Combine(Root, "Talraria3SetupUpdateAppDataStucture", "bin", "Debug", "net48");
            info.UseShellExecute = false;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = dir;
            Process.Start(info).WaitForExit();
            Assert.Equal("<TalraRiaProfiles />", File.ReadAllText(Path.Combine(dir, "Elmevia", "Talraria3", "UserProfiles.aml2")));
            // The whole data folder goes, including the default list and the language files.
            Assert.False(Directory.Exists(data));
        }
    }
}
