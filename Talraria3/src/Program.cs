/*
 * Entry point that reads command-line switches, sets the language folder for NorsaFen
 * translations, refuses to start a second instance, and then runs either as a Windows service or
 * as the FrmMain window. Switches are matched case-insensitively and may appear in any order. -L
 * takes the next argument as a culture name. The Testing flag set here is exposed read-only to the
 * rest of the program.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace Talraria3
{
    static class Program
    {
		private static bool p_Testing = false;
		public static bool Testing
		{
			get 
			{
				return p_Testing;
			} 
		}
        private static bool isRunningAsService = false; // The application isn't running as a service

        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
		{
			bool hidden = false;
            // Every argument is checked against every switch, so the culture name after -L is also
            // tested as a switch. For example, "-l fr-FR -h" sets the fr-FR culture and starts
            // hidden.
            for (int x = 0; x < args.Count(); x++)
            {
                if (args[x].ToUpper() == "-T" || args[x].ToUpper() == "-TEST")
                {
                    p_Testing = true;
                }

                //Gestion de la langue
                if (args[x].ToUpper() == "-L" || args[x].ToUpper() == "-LANGUAGE")
                {
                    // A -L given as the last argument is ignored. An unknown culture name makes
                    // the CultureInfo constructor throw.
                    if (x + 1 < args.Count())
                    {
                        ///si Parametre de langue et supperieur a la langue actuel
                        System.Windows.Forms.Application.CurrentCulture = new System.Globalization.CultureInfo(args[x + 1]);
                        
                    }
                }

                //si le programme doit start hidden
                if (args[x].ToUpper() == "-H" || args[x].ToUpper() == "-HIDE")
                {
                    hidden = true;
                }

                if (args[x].ToUpper() == "-S" || args[x].ToUpper() == "-SERVICE")
                {
                    isRunningAsService = true;
                }
            }

            Thread.CurrentThread.Name = "Main";

            string f_PathSetting = string.Empty;
            // Uses the 32-bit Program Files folder when it exists and otherwise the regular one.
            // The language folder then becomes that folder plus CompanyName, ProductName and
            // "language".
            if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)) == true)
            {
                f_PathSetting = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            }
            else
            {
                f_PathSetting = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }
            NorsaFen.WinFormGlobalizator.Path = System.IO.Path.Combine(f_PathSetting, System.Windows.Forms.Application.CompanyName, System.Windows.Forms.Application.ProductName, "language");

            // More than one process with this product name means another copy is already running.
            // The translated "Program.evenRunning" text is used as a format string with the
            // product name as {0}, shown as a warning, and then Main returns.
            if (ProcessTool.CurrentProcess.GetNbInstence(Application.ProductName) > 1)
            {
                string strMessageBoxText = NorsaFen.TextGlobalizator.GetMessageString("Program.evenRunning", Application.ProductName, Application.CurrentCulture);
                string strMessageBoxFormat = string.Format(strMessageBoxText, Application.ProductName);
                MessageBox.Show(strMessageBoxFormat, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // -S alone decides the mode; -H only has an effect in window mode.
            if (isRunningAsService) // L'application est elle lancée en tant que service ?
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] { new Talraria3Service.Talraria3() };
                ServiceBase.Run(ServicesToRun);
            }
            else
            {
                // Both calls come before Application.Run so that they apply before the first form
                // is created.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                if (hidden) Application.Run(new FrmMain(true));
                else Application.Run(new FrmMain(false));
            }
        }


    }
}
