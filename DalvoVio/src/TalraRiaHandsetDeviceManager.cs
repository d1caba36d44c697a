using System;
using System.Threading;
using System.Collections.Concurrent;
using DebugHelpper;
namespace DalvoVio {
    public class TalraRiaFoundEventArgs : EventArgs {}
    /// <summary>
    /// Manage the connection to the Talraria device, and manage the multiple usage of the device
    /// </summary>
    public class TalraRiaHandsetDeviceManager {
        private static TalraRiaHandsetDevice talraRiaHandsetDevice;
        private TalraRiaKeyChangedEventHandler collectiveAccess = null, singleAccess = null;
        private EventHandler collectiveAccessOnDeviceRemoved;
        private static object lockTalraRiaHandsetDevice = new object();

        public event TalraRiaFoundEventHandler OnTalraRiaFound;
        public event TalraRiaCharateristicsChangedEventHandler OnCharacteristicsChanged;

        /// <summary>
        /// Copy of the characteristics of the device
        /// </summary>
        public TalraRiaCharacteristics TalraRiaCharacteristics {
            get { 
                // A copy is returned, so callers cannot change the stored characteristics.
                return new TalraRiaCharacteristics(talraRiaCharacteristics); 
            }
        }

        public void askCharacteristics() {
            bool gotLock = false;
            try {
                // Held until the send, so a removal cannot clear the device in between.
                Monitor.Enter(lockTalraRiaHandsetDevice, ref gotLock);
                if (talraRiaHandsetDevice == null) {
                    return;
                }

                // The device's report is cast to TalraRiaOutputReport, so the device must create
                // reports of that type.
                TalraRiaOutputReport report = (TalraRiaOutputReport)talraRiaHandsetDevice.CreateOutputReport();
                report.Trame = TalraRiaTrame.createAskCharacteristicsTrame();
                talraRiaHandsetDevice.SendReport(report);
            }
            finally {
                if (gotLock) {
                    Monitor.Exit(lockTalraRiaHandsetDevice);
                }
            }
        }
        #region Implementation of the singleton
        private TalraRiaHandsetDeviceManager() { }
        private static TalraRiaHandsetDeviceManager instance = null;
        /// <summary>
        /// Gives the unic instance of the TalraRiaHandsetDeviceManager
        /// </summary>
        public static TalraRiaHandsetDeviceManager Instance {
            get {
                // Creation is not locked, so two threads reaching this at once can build two
                // instances.
                if (instance == null) {
                    instance = new TalraRiaHandsetDeviceManager();
                }
                return instance;
            }
        }

        #endregion 

        /// <summary>
        /// Returns the state of the TalraRia device I.e. whether the device is conneted or not
        /// </summary>
        public bool isConnected {
            get {
                bool gotLock = false;
                try {
                    Monitor.Enter(lockTalraRiaHandsetDevice, ref gotLock);
                    return talraRiaHandsetDevice != null;//must not return a copy of the object
                }
                finally {
                    if (gotLock) {
                        Monitor.Exit(lockTalraRiaHandsetDevice);
                    }
                }
            }
        }

        /// <summary>
        /// Start reading input data
        /// </summary>
        public void StartReceiveData() {

            // Once started, further calls return at once until a device removal clears the flag.
            if (receivingData) {
                return;
            }

            // The search thread is only forgotten, not stopped.
            if (thrFindTalraRia != null) {
                endThrFindTalraRia();
            }

            bool gotLock = false;
            try {
                Monitor.Enter(lockTalraRiaHandsetDevice, ref gotLock);
                if (talraRiaHandsetDevice != null) {
                    Console.WriteLine("TalraRiaHandsetDeviceManager.startReceiveData " + Thread.CurrentThread.Name);
                    talraRiaHandsetDevice.StartReceivedData();
                    receivingData = true;
                }
            }
            finally {
                if (gotLock) {
                    Monitor.Exit(lockTalraRiaHandsetDevice);
                }
            }
        }

        public void skipNext(TalraRiaKeyPress toskip) {
        }


        /// <summary>
        /// Private event trigged when changes jnvolve characteristic object
        /// </summary>
        private void TalraRiaHandsetDeviceManager_OnCharacteristicsChanged(object sender, TalraRiaCharateristicsChangedEventArgs talraRiaCharateristicsChangedEventArgs) {

            // The stored value is replaced by a copy of the event data, and listeners get that
            // copy, not the device's object.
            talraRiaCharacteristics = null;
            talraRiaCharacteristics = new TalraRiaCharacteristics(talraRiaCharateristicsChangedEventArgs.talraRiaCharacteristics);
            if (OnCharacteristicsChanged != null) {
                OnCharacteristicsChanged(this, new TalraRiaCharateristicsChangedEventArgs(talraRiaCharacteristics));
            }
        }


        /// <summary>
        /// Loop to find an TalraRia Device
        /// When a TalraRia device is found call an event OnTalraRiaFound
        /// The interval between two tries is of 5000 ms
        /// </summary>
        private void thrFindTalraRiaHandset() {
            // The device field is shared and static; this loop writes it without taking the lock
            // that the other members use.
            while (talraRiaHandsetDevice == null) {
                try {
                    if (talraRiaHandsetDevice == null) {
                        talraRiaHandsetDevice = TalraRiaHandsetDevice.FindTalraRiaHandset();
                    }
                }
                catch (HIDDeviceException hidde) {
                    if (talraRiaHandsetDevice != null) {
                        talraRiaHandsetDevice.Dispose();
                    }
                    talraRiaHandsetDevice = null;
                    // The device is disposed and cleared, so the next try starts from a clean
                    // state; the search goes on after the usual wait.
                    Console.WriteLine("TalraRiaHandsetDeviceManager.thrFindTalraRiaHandset : " + hidde.Message);
                }
                if (talraRiaHandsetDevice != null) {
                    // Handlers are attached before OnTalraRiaFound is raised, so a removal or
                    // characteristics change is already caught when listeners react.
                    talraRiaHandsetDevice.OnDeviceRemoved += TalraRiaHandsetDeviceManager_OnDeviceRemoved;
                    talraRiaHandsetDevice.OnCharacteristicsChanged += TalraRiaHandsetDeviceManager_OnCharacteristicsChanged;
                    if (OnTalraRiaFound != null) {
                        OnTalraRiaFound(this, new TalraRiaFoundEventArgs());
                    }
                }
                else {
                    // Searching again every 5000 ms until a device is found.
                    Thread.Sleep(5000);
                }
            }
        }


        /// <summary>
        /// Forget the thread thrFindTalraRia
        /// </summary>
        private void endThrFindTalraRia() {
            thrFindTalraRia = null;
        }


        private Thread thrFindTalraRia = null;
        /// <summary>
        /// Find a TalraRia Device, if the device is found then the even TalrariaFond is trigged
        /// </summary>
        public void FindTalraRiaHandset() {


            // A search is started only when no device is held and no search thread is recorded; a
            // thread that ended keeps its field set until endThrFindTalraRia or Dispose clears it.
            if (talraRiaHandsetDevice == null && thrFindTalraRia == null) {
                Console.WriteLine("TalraRiaHandsetDeviceManager.FindTalraRiaHandset : thrFindTalraRia.Start();");               
                Console.WriteLine("TalraRiaHandsetDeviceManager.FindTalraRiaHandset : Thread.CurrentThread.Name = " + Thread.CurrentThread.Name);
                try {
                    thrFindTalraRia = new Thread(thrFindTalraRiaHandset);
                    thrFindTalraRia.Name = "thrFindTalraRia";
                    thrFindTalraRia.Start();
                }
                catch (System.Threading.ThreadStateException tse) {
                    Console.WriteLine("TalraRiaHandsetDeviceManager.FindTalraRiaHandset : Thread thrFindTalraRia is ever running! ({0})", tse.ToString());
                }
                catch (Exception e) {
                    Console.WriteLine("TalraRiaHandsetDeviceManager.FindTalraRiaHandset : e.Message {0}", e.Message);
                    thrFindTalraRia.Abort();
                    thrFindTalraRia = null;
                    Thread.Sleep(250);
                    // Retried after 250 ms with no limit on the number of tries.
                    FindTalraRiaHandset();
                }
            }
        }


        /// <summary>
        /// Create an input report object to decode input report
        /// </summary>
        /// <returns>The input report, if the device is not connected the return is null</returns>
        public InputReport CreateInputReport() {
            bool gotLock = false;
            try {
                Monitor.Enter(lockTalraRiaHandsetDevice, ref gotLock);
                if (talraRiaHandsetDevice != null) {
                    return talraRiaHandsetDevice.CreateInputReport();
                }
            }
            finally {
                if (gotLock) {
                    Monitor.Exit(lockTalraRiaHandsetDevice);
                }
            }
            return null;
        }


        private void TalraRiaHandsetDeviceManager_OnDeviceRemoved(object sender, EventArgs e) {
            bool gotLock = false;
            try {
                Monitor.Enter(lockTalraRiaHandsetDevice, ref gotLock);
                // Every key handler is detached from the removed device and both access fields are
                // cleared, so listeners must connect again after a new device is found.
                talraRiaHandsetDevice.OnDeviceRemoved -= TalraRiaHandsetDeviceManager_OnDeviceRemoved;
                talraRiaHandsetDevice.OnKeyChanged -= collectiveAccess;
                collectiveAccess = null;
                if (singleAccess != null) {
                    talraRiaHandsetDevice.OnKeyChanged -= singleAccess;
                }
                singleAccess = null;
                talraRiaHandsetDevice = null;
                talraRiaCharacteristics = null;

            }
            finally {
                if (gotLock) {
                    Monitor.Exit(lockTalraRiaHandsetDevice);
                }
            }
            // The removal handlers run outside the lock, so they can call back into the manager,
            // for example to start a new search, without deadlocking.
            LoggerFile.WriteLine("send collectiveAccessOnDeviceRemoved");
            if (collectiveAccessOnDeviceRemoved != null) {
                collectiveAccessOnDeviceRemoved(sender, e);
            }
            // Removal listeners are dropped after one notification and must be registered again
            // for the next device.
            collectiveAccessOnDeviceRemoved = null;
            receivingData = false;
        }
        /// <summary>
        /// For adding features to the listener talking the disconnection of the talraria keyboard
        /// </summary>
        public bool setConnectionToOnDeviceRemoved(EventHandler funcToAdd) {
            // Removal listeners are accepted only while a device is connected; false means the
            // handler was not stored.
            if (isConnected) {
                collectiveAccessOnDeviceRemoved += funcToAdd;
                return true;
            }
            return false;
        }
        /// <summary>
        /// For removing features to the listener talking the disconnection of the talraria keyboard
        /// </summary>
        public bool unSetConnectionToOnDeviceRemoved(EventHandler funcToAdd) {
            if (isConnected) {

                collectiveAccessOnDeviceRemoved -= funcToAdd;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Add a new handler for change Key event. The key pressed are return in the TalraRiaKeyChangedEventArgs
        /// </summary>
        /// <param name="funcToAdd">The handler to the callback</param>
        /// <returns>true if the operation is realized</returns>
        public bool setCollectiveConnectionToOnKeyChangeEvent(TalraRiaKeyChangedEventHandler funcToAdd) {
            bool gotLock = false;
            try {
                Monitor.Enter(lockTalraRiaHandsetDevice, ref gotLock);

                if (talraRiaHandsetDevice != null) {
                    // The handler is kept in collectiveAccess as well, so it can be detached and
                    // reattached as a group around a single listener; while a single listener
                    // holds the device, it is attached only when that listener is removed.
                    collectiveAccess += funcToAdd;
                    if (singleAccess == null) {
                        talraRiaHandsetDevice.OnKeyChanged += funcToAdd;
                    }
                    return true;
                }
            }
            finally {
                if (gotLock) {
                    Monitor.Exit(lockTalraRiaHandsetDevice);
                }
            }
            return false;
        }
        /// <summary>
        /// For removing a feature of A listener to OnKeyChanged
        /// </summary>
        public bool unSetCollectiveConnectionToOnKeyChangeEvent(TalraRiaKeyChangedEventHandler funcToAdd) {
            bool gotLock = false;
            try {
                Monitor.Enter(lockTalraRiaHandsetDevice, ref gotLock);
                if (talraRiaHandsetDevice != null) {
                    collectiveAccess -= funcToAdd;
                    talraRiaHandsetDevice.OnKeyChanged -= funcToAdd;
                    return true;
                }
            }
            finally {
                if (gotLock) {
                    Monitor.Exit(lockTalraRiaHandsetDevice);
                }
            }
            // Returns true even when no device is connected and nothing was removed.
            return true;
        }
        /// <summary>
        /// For adding a feature to OnCharacteristicsChanged
        /// </summary>
        public void setConnectionToOnCharacteristicsChangeEvent(TalraRiaCharateristicsChangedEventHandler funcToAdd) {
            if (talraRiaHandsetDevice != null) {
                talraRiaHandsetDevice.OnCharacteristicsChanged += funcToAdd;
            }
        }

        public void unSetConnectionToOnCharacteristicsChangeEvent(TalraRiaCharateristicsChangedEventHandler funcToRemove) {
            if (talraRiaHandsetDevice != null) {
                talraRiaHandsetDevice.OnCharacteristicsChanged -= funcToRemove;
            }
        }

        /// <summary>
        /// Add a new handler for change Key event. The key pressed are return in the TalraRiaKeyChangedEventArgs
        /// The difference whith setConnectionToOnKeyChangeEvent is that it's only one listener how can be added.
        /// It's not possible to add a new listener without removing crumpled the previous.
        /// </summary>
        /// <param name="funcToAdd">The handler to the callback</param>
        /// <returns>true if the operation is realized</returns>
        public bool setSingleConnectionToOnKeyChangeEvent(TalraRiaKeyChangedEventHandler funcToAdd) {
            bool gotLock = false;
            try {
                Monitor.Enter(lockTalraRiaHandsetDevice, ref gotLock);
                // Only one single listener at a time; a second call fails until the first is
                // removed.
                if (talraRiaHandsetDevice != null && singleAccess == null) {
                    singleAccess = funcToAdd;
                    // Collective listeners are detached so that only the single listener receives
                    // keys while it holds the device.
                    unConnectionCollectiveAccess();
                    talraRiaHandsetDevice.OnKeyChanged += funcToAdd;
                    return true;
                }
            }
            finally {
                if (gotLock) {
                    Monitor.Exit(lockTalraRiaHandsetDevice);
                }
            }
            return false;
        }
        /// <summary>
        ///  for removing the feature addeed by  setSingleConnectionToOnKeyChangeEvent
        /// </summary>
        public bool unSetSingleConnectionToOnKeyChangeEvent(TalraRiaKeyChangedEventHandler funcToAdd) {
            bool gotLock = false;
            try {
                Monitor.Enter(lockTalraRiaHandsetDevice, ref gotLock);
                if (funcToAdd == singleAccess) {
                    // Assumes a device is still connected; after removal singleAccess is null, so
                    // this branch is reached only with a null argument.
                    talraRiaHandsetDevice.OnKeyChanged -= funcToAdd;
                    singleAccess = null;
                    // The collective listeners stored in collectiveAccess are reattached once the
                    // single listener is gone.
                    connectionCollectiveAccess();
                    return true;
                }
            }
            finally {
                if (gotLock) {
                    Monitor.Exit(lockTalraRiaHandsetDevice);
                }
            }
            return false;
        }

        /// <summary>
        /// Send a USB keyboard report to the TalraRia device, and the device will transmit the input 
        /// report to the USB host
        /// </summary>
        /// <param name="usbKeyMessage">The USB report</param>
        public void sendUSBKey(byte[] usbKeyMessage) {
            sendTrame(TalraRiaTrame.createHIDKeyTrame(usbKeyMessage));
        }

        /// <summary>
        ///Send an TalraRia  trame to the device, and the device will perform the command in the trame 
        /// </summary>
        /// <param name="trame">The TalraRia trame</param>
        public void sendTrame(TalraRiaTrame trame) {
            bool gotLock = false;
            try {
                // The lock keeps a removal from clearing the device between the check and the
                // send; the report is built with whatever device is held, possibly none.
                Monitor.Enter(lockTalraRiaHandsetDevice, ref gotLock);
                TalraRiaOutputReport report = new TalraRiaOutputReport(talraRiaHandsetDevice);
                report.Trame = trame;
                if (talraRiaHandsetDevice != null) {
                    talraRiaHandsetDevice.SendReport(report);
                }
            }
            finally {
                if (gotLock) {
                    Monitor.Exit(lockTalraRiaHandsetDevice);
                }
            }
        }

        /// <summary>
        /// Disconnect the Talraria device, you should call the funtion if you want to communicate
        /// with an other device, because disconnecting the device release the HID device.
        /// the OnDeviceRemoved will be trigged by the function,it's possible to recreate a new connectionto the device 
        /// from the OnDeviceRemoved listener
        /// </summary>
        public void Dispose() {
            // The search thread is aborted first so it cannot store a new device after this one is
            // released.
            if (thrFindTalraRia != null) {//evite le blocage d'usb
                if (thrFindTalraRia.IsAlive) {
                    thrFindTalraRia.Abort();
                }
                thrFindTalraRia = null;
            }
            bool gotLock = false;
            try {
                Monitor.Enter(lockTalraRiaHandsetDevice, ref gotLock);
                if (talraRiaHandsetDevice != null) {
                    // Disposing releases the HID device so another program or manager can open it.
                    talraRiaHandsetDevice.Dispose();
                    talraRiaHandsetDevice = null;
                }
            }
            finally {
                if (gotLock) {
                    Monitor.Exit(lockTalraRiaHandsetDevice);
                }
            }
        }

        /// <summary>
        /// Used to remove the handler that represent the all the application .
        /// This handler is present when a specific controller is present
        /// It's not possible to discuss with all the object lock that access to
        /// talraRiaHandsetDevice.OnKeyChanged must be able to execute itself
        /// And must gain the access to remove the collectiveAccess 
        /// 
        /// This function is used when the reading is operated by a specific controller. 
        /// </summary>
        private void unConnectionCollectiveAccess() {
            bool gotLock = false;
            try {
                // Monitor is reentrant, so taking the lock again from inside
                // setSingleConnectionToOnKeyChangeEvent does not block.
                Monitor.Enter(lockTalraRiaHandsetDevice, ref gotLock);
                talraRiaHandsetDevice.OnKeyChanged -= collectiveAccess;
            }
            finally {
                if (gotLock) {
                    Monitor.Exit(lockTalraRiaHandsetDevice);
                }
            }
        }

        /// <summary>
        /// Used to restore the TalraRiaHandsetDeviceManager_OnKeyChanged, it's in priciple when a listener
        /// went to simulate user reading of the input report.
        /// 
        /// This function could be usefull when a specific controller listen, and released the event.
        /// </summary>
        private void connectionCollectiveAccess() {
            bool gotLock = false;
            try {
                Monitor.Enter(lockTalraRiaHandsetDevice, ref gotLock);
                talraRiaHandsetDevice.OnKeyChanged += collectiveAccess;
            }
            finally {
                if (gotLock) {
                    Monitor.Exit(lockTalraRiaHandsetDevice);
                }
            }
        }

        public bool IsAbleToSendHidKey {
            get {
                // False until the characteristics have been received from the device, and again
                // after a removal.
                if (talraRiaCharacteristics == null) {
                    return false;
                }
                string strFirmwareVersion = talraRiaCharacteristics.DeviceFramewareVersion;
                // The major version, before the first dot, is read, so a major version above 2
                // allows HID keys: "3.1" and "10.0" give true, "2.9" or no number gives false.
                string strIsAbleToSendHidKey = strFirmwareVersion.Split('.')[0];
                Int16 value;
                Int16.TryParse(strIsAbleToSendHidKey, out value);

                return value > 2;
            }
        }

        private bool receivingData = false;
        private TalraRiaCharacteristics talraRiaCharacteristics = null;
    }
    #region eventClass
    public class TalraRiaKeyChangedEventArgs : EventArgs {
        public readonly TalraRiaKeyPress talraRiaKeyPress;
        public TalraRiaKeyChangedEventArgs(TalraRiaKeyPress p_talraRiaKeyPress) {
            talraRiaKeyPress = p_talraRiaKeyPress;
        }
    }


    public class TalraRiaCharateristicsChangedEventArgs : EventArgs {
        public readonly TalraRiaCharacteristics talraRiaCharacteristics;
        public TalraRiaCharateristicsChangedEventArgs(TalraRiaCharacteristics p_talraRiaCharacteristics) {
            talraRiaCharacteristics = p_talraRiaCharacteristics;
        }
    }
    #endregion
}
