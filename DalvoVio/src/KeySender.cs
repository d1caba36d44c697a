using System.Threading;
using DebugHelpper;
namespace DalvoVio {
    public class KeySender {
        private Thread threadSendKey;                        

        /// <summary>
        /// Constructeur chargé d'instancier les thread
        /// </summary>
        public KeySender(TalraRiaHandsetDevice talrariadevice) {
            // The handler is subscribed before the thread starts, so a report sent at once is queued
            // and not dropped; Initialise then finds it set.
            if (KeySenderTreatment.OnSendKeysList == null) {
                KeySenderTreatment.OnSendKeysList += new KeySenderTreatment.ReceivedKeysList(KeySenderTreatment.keysReceived);
            }
            // The sending thread starts as soon as the object is built and gets the device as its
            // start argument.
            threadSendKey = new Thread(new ParameterizedThreadStart(KeySenderTreatment.SendKeyTreatment));
            threadSendKey.Name= "threadSendKey";
            threadSendKey.Start(talrariadevice);
        }

        /// <summary>
        /// Methode d'envoie des touches
        /// </summary>
        public void SendKeys(TalraRiaOutputReport talraRiaOutputReport) {
            // Nothing is sent while no handler is attached to OnSendKeysList.
            if (KeySenderTreatment.OnSendKeysList != null) {
                LoggerFile.WriteLine("KeySenderTreatment.OnSendKeysList != null");
                KeySenderTreatment.OnSendKeysList(talraRiaOutputReport);
            }
        }

        public void Dispose() {
            // Only clears the run flag; the thread is not joined here.
            KeySenderTreatment.ChangeRunValue(false);
        }
    }
}
