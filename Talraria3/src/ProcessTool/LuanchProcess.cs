/*
 * Opens a file or a directory through Process.Start with a maximized window and reports the
 * outcome as a bool. A missing path is only logged to the console and returns false. A start
 * failure is logged, shown in an error message box, and also returns false.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace Talraria3.ProcessTool
{
    class LuanchProcess
    {
        public static bool luanch(string path)
        {
            string p_pathProcess = Path.Combine(path);

            // Either kind of path is accepted; only a path that is neither an existing file nor an
            // existing directory is rejected.
            if (
                (File.Exists(p_pathProcess) == false) 
                && (Directory.Exists(p_pathProcess) == false)
                )
            {
                Console.WriteLine("LuanchProcess : Path or file not fide (" + p_pathProcess + ")");
                return false;
            }

            ProcessStartInfo psinfo = new ProcessStartInfo(p_pathProcess);

            psinfo.WindowStyle = ProcessWindowStyle.Maximized;

            try
            {
                Process.Start(psinfo);
            }
            catch (Exception ex)
            {
                Console.WriteLine("LuanchProcess : " + ex.Message);
                MessageBox.Show("Error : " + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }
    }
}
