using System;
using System.ServiceProcess;
using System.Threading;

using DalvoVio;
using DebugHelpper;

namespace Talraria3Service
{
    public class Talraria3 : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;
        private TalraRiaHandsetDeviceManager m_oTalraRiaDevice = null;
        private TalraRiaCharacteristics m_talraRiaCharacteristics;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }

        public Talraria3()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            LoggerFile.WriteLine("OnStart");

            m_oTalraRiaDevice = TalraRiaHandsetDeviceManager.Instance;
            m_oTalraRiaDevice.OnTalraRiaFound += new TalraRiaFoundEventHandler( TalraRiaDevice_OnTalraRiaFound );

            // Searching starts only after the found handler is attached above, so a handset
            // already plugged in is not missed.
            CheckIfTalraRiaIsPresent();
            // OnStart waits five seconds before reporting the service as started.
            Thread.Sleep(5000);
        }

        /// <summary>
        /// Closes the log file; the device manager is left as it is.
        /// </summary>
        protected override void OnStop()
        {
            LoggerFile.WriteLine("OnStop");
            LoggerFile.NewLine(1);
            LoggerFile.CloseFile();
        }

        private void CheckIfTalraRiaIsPresent()
        {
            m_oTalraRiaDevice.FindTalraRiaHandset();
        }

        /// <summary>
        /// Connects to the handset: the removal and characteristics handlers are attached before
        /// data reception starts and settings are requested, so the reply is caught.
        /// </summary>
        private void TalraRiaDevice_OnTalraRiaFound(Object sender, TalraRiaFoundEventArgs talraRiaFoundEventArgs)
        {
            LoggerFile.WriteLine("Talraria find !");
            m_oTalraRiaDevice.setConnectionToOnDeviceRemoved(new EventHandler(this.TalraRiaDevice_OnDeviceRemoved));
            m_oTalraRiaDevice.setConnectionToOnCharacteristicsChangeEvent( new TalraRiaCharateristicsChangedEventHandler( TalraRiaDevice_OnTalraRiaCharacteristicsChanged ));

            m_oTalraRiaDevice.StartReceiveData();
            m_oTalraRiaDevice.askCharacteristics();
        }

        /// <summary>
        /// After removal the service searches again; the found handler then attaches the removal
        /// and characteristics handlers anew.
        /// </summary>
        private void TalraRiaDevice_OnDeviceRemoved(object sender, EventArgs e)
        {
            LoggerFile.WriteLine("Talraria removed !");
            CheckIfTalraRiaIsPresent();
        }

        private void TalraRiaDevice_OnTalraRiaCharacteristicsChanged(Object sender, TalraRiaCharateristicsChangedEventArgs e)
        {
            LoggerFile.WriteLine("Characteristics changed !");
            // Keeps a new object built from the event data rather than the event's own instance.
            m_talraRiaCharacteristics = new TalraRiaCharacteristics(e.talraRiaCharacteristics);
            LoggerFile.WriteLine("m_talraRiaCharacteristics");
            // The characteristics themselves follow their label in the log.
            LoggerFile.WriteLine(m_talraRiaCharacteristics.ToString());
        }
    }
}
