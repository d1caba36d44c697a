using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

using Talraria3.WinHook;

namespace Talraria3.ProcessTool
{
    /// <summary>
    /// Le programme au premier plan, lu par user32
    /// </summary>
    public class CurrentProcess
    {
        private static CurrentProcess m_Instance;

        private CurrentProcess()
        {
        }

        public static CurrentProcess Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new CurrentProcess();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Nom de processus et classe de la fenetre au premier plan, vides s'il n'y en a pas
        /// </summary>
        public static ProcessInfo GetCurrentProcessInfo
        {
            get
            {
                IntPtr hWnd = User32.GetForegroundWindow();
                if (hWnd == IntPtr.Zero)
                {
                    return new ProcessInfo(string.Empty, string.Empty);
                }
                uint processId;
                User32.GetWindowThreadProcessId(hWnd, out processId);
                StringBuilder className = new StringBuilder(256);
                User32.GetClassName(hWnd, className, className.Capacity);
                string processName = string.Empty;
                try
                {
                    processName = Process.GetProcessById((int)processId).ProcessName;
                }
                catch (ArgumentException)
                {
                    // processus termine entre temps
                }
                return new ProcessInfo(processName, className.ToString());
            }
        }

        public static string GetCurrentProcessName
        {
            get { return GetCurrentProcessInfo.ProcessName; }
        }

        /// <summary>
        /// Appelee quand le programme au premier plan change : rien n'y est retenu, il se lit par
        /// GetCurrentProcessInfo
        /// </summary>
        public void SetCurrentProcess()
        {
        }

        /// <summary>
        /// Nombre de processus en cours portant ce nom
        /// </summary>
        public static int GetNbInstence(string processName)
        {
            return Process.GetProcessesByName(processName).Length;
        }
    }

    public class ProcessInfo
    {
        private readonly string m_ProcessName;
        private readonly string m_ClassName;

        public ProcessInfo(string processName, string className)
        {
            m_ProcessName = processName;
            m_ClassName = className;
        }

        public string ProcessName { get { return m_ProcessName; } }
        public string ClassName { get { return m_ClassName; } }

        public static implicit operator string(ProcessInfo processInfo)
        {
            return processInfo.ToString();
        }

        public override string ToString()
        {
            return m_ProcessName + " (" + m_ClassName + ")";
        }
    }

    public class OnProcessInfoChangeArgs : EventArgs
    {
        private readonly ProcessInfo m_ProcessInfo;

        public OnProcessInfoChangeArgs(ProcessInfo processInfo)
        {
            m_ProcessInfo = processInfo;
        }

        public ProcessInfo ProcessInfo { get { return m_ProcessInfo; } }
    }

    /// <summary>
    /// Surveille le programme au premier plan dans son propre thread et annonce chaque changement
    /// </summary>
    public class LastProcessInfo
    {
        public delegate void delegateOnProcessInfoChange(OnProcessInfoChangeArgs args);
        public event delegateOnProcessInfoChange OnProcessInfoChangeEvent;

        private const int PollInterval = 250;

        public LastProcessInfo()
        {
            Thread thread = new Thread(watch);
            thread.Name = "thrLastProcessInfo";
            thread.IsBackground = true;
            thread.Start();
        }

        private void watch()
        {
            string last = null;
            while (true)
            {
                ProcessInfo processInfo = CurrentProcess.GetCurrentProcessInfo;
                if (processInfo.ToString() != last)
                {
                    try
                    {
                        if (OnProcessInfoChangeEvent != null)
                        {
                            OnProcessInfoChangeEvent(new OnProcessInfoChangeArgs(processInfo));
                        }
                        last = processInfo.ToString();
                    }
                    catch (Exception ex)
                    {
                        // la fenetre n'est peut etre pas encore prete : le thread continue et
                        // annonce de nouveau le changement
                        Console.WriteLine("LastProcessInfo : " + ex.Message);
                    }
                }
                Thread.Sleep(PollInterval);
            }
        }
    }
}
