/*
 * Runs the main window, which turns key presses from a handset device into actions chosen by the
 * profile of the foreground process and lets the user edit those profiles. FrmMain_Load reads the
 * profiles from the user's XML file into the profiles dictionary, fills the profile combo box,
 * subscribes to the device manager's found event and to the sequence collector
 * m_haveCompleteSequence, then starts a device scan. Device handlers arrive on other threads and
 * re-enter through Invoke. Raw key changes go to the collector, whose completed sequences reach
 * callAction (rotor filtering, profile lookup, execution) and whose quick-assignment requests
 * reach callQuickAssignment. The button handlers change the selected profile's action lists in
 * memory and, through XTalraRiaActionList, in the file, then rebuild the list box. When the user
 * closes the window it hides to the tray, and the quit commands end the application.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Timers;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Resources;
using System.Xml;

using Talraria3.XMLSaver;
using Talraria3.ProcessTool;

using DalvoVio;
using DalvoVio.CompleteSequence;

using NorsaFen;

namespace Talraria3
{
    public partial class FrmMain : UsbAwareForm
    {
        #region private fields

        private ResourceManager RM;

        /// <summary>
        /// Milliseconds a tray balloon stays up for the scanning, connected and disconnected
        /// notices, so 7000 gives seven seconds. The testing balloon in
        /// lastProcessInfo_OnProcessInfoChangeEvent uses its own 250.
        /// </summary>
        static private int ShowBalloonTip_timeout = 7000;

        /// <summary>
        /// Device manager singleton, assigned in FrmMain_Load only after the profiles load. It
        /// stays null when Load exits early, which is why FrmMain_FormClosed and Dispose test it
        /// before use.
        /// </summary>
        private TalraRiaHandsetDeviceManager m_oTalraRiaDevice = null;
        /// <summary>
        /// Own copy of the last characteristics the device reported, built in
        /// TalraRiaDevice_OnTalraRiaCharacteristicsChanged and set back to null on removal.
        /// updateTitle and the characteristics dialog read it.
        /// </summary>
        private TalraRiaCharacteristics m_talraRiaCharacteristics = null;

        /// <summary>
        /// Profiles keyed by process name. loadProfile fills it from the user file, with the
        /// default profile stored under TalraRiaProfile.NoProcessName. SeletctProfileFromContext
        /// falls back to that entry, and FrmManageProfile receives this same dictionary.
        /// </summary>
        private Dictionary<string, TalraRiaProfile> profiles = new Dictionary<string, TalraRiaProfile>();

        /// <summary>
        /// Profile of the default process name found by loadProfile. callAction falls back to it
        /// when the foreground process has no profile or its profile lacks the pressed key.
        /// </summary>
        public TalraRiaProfile defaultProfile;
        /// <summary>
        /// Profile used by the last callAction. It starts equal to defaultProfile and is swapped
        /// whenever the foreground process name differs from its ProcessName.
        /// </summary>
        public TalraRiaProfile currentProfile;

        private CurrentProcess m_CurrentProcess = CurrentProcess.Instance;
        /// <summary>
        /// Direction of the rotor turn being counted by applyRotorSensibility, or NO_KEY when no
        /// turn is under way. It is reset whenever the profile changes or the device is removed.
        /// </summary>
        private TalraRiaKeyPress rotorSence = TalraRiaKey.NO_KEY;
        /// <summary>
        /// Rotor events counted in the current direction since the last one let through;
        /// applyRotorSensibility compares it with twice the profile's RotorSensiblity.
        /// </summary>
        private int nbRotorEvent = 0;
        /// <summary>
        /// After each rotor event, lastRotorUse is set this far ahead (250 ms). A non-rotor press
        /// arriving before then is discarded by applyRotorSensibility.
        /// </summary>
        private TimeSpan rotorInterval = new TimeSpan(0, 0, 0, 0, 250);

        /// <summary>
        /// Window title as set by the resources and translation in build, captured once so
        /// updateTitle can append it to each new title without piling up earlier additions.
        /// </summary>
        private readonly string InitializedTitle;
        /// <summary>
        /// Moment until which a non-rotor press is still treated as part of a rotor turn. It holds
        /// DateTime.MinValue until the first rotor event, so nothing is cancelled before then.
        /// </summary>
        private DateTime lastRotorUse;
        /// <summary>
        /// Collects raw key changes from TalraRiaDevice_OnKeyChanged into complete sequences and
        /// raises the two events handled by OnCompleteTalraRiaKeySequence and OnQuickAssignment.
        /// callQuickAssignment sets its keyToskip.
        /// </summary>
        private HaveCompleteSequence m_haveCompleteSequence = new HaveCompleteSequence();

        /// <summary>
        /// True while the window lives only in the tray, where device notices are also shown as
        /// balloons. It is set by the constructor and FrmMain_FormClosing, and cleared by the tray
        /// Restore item and in testing mode.
        /// </summary>
        private bool IsHidden = false;

        /// <summary>
        /// Source of foreground process changes. Its event drives the profile selection in
        /// lastProcessInfo_OnProcessInfoChangeEvent.
        /// </summary>
        private Talraria3.ProcessTool.LastProcessInfo lastProcessInfo;
        /// <summary>
        /// Last process info received from that event, also shown in txtProcess.
        /// </summary>
        private Talraria3.ProcessTool.ProcessInfo curentUserProcessInfo;


        #endregion

        #region Constructor

        /// <summary>
        /// Hidden starts the application in the tray, because FrmMain_Shown then hides the window
        /// right after its first display. build must run before Text is read, since the title comes
        /// from the resources it applies.
        /// </summary>
        public FrmMain(bool Hidden = false)
        {
            this.IsHidden = Hidden;
            this.build();
            this.InitializedTitle = this.Text;
            this.updateTitle();
        }

        #endregion

        #region private void

        /// <summary>
        /// Builds the title from the product name and version, adds the firmware version when a
        /// device has reported a non-empty one, and always ends with InitializedTitle. It runs from
        /// the constructor, after each characteristics report and after device removal, so the
        /// firmware part comes and goes with the device.
        /// </summary>
        private void updateTitle()
        {
            string newTitle;
            if (null != m_talraRiaCharacteristics && m_talraRiaCharacteristics.DeviceFramewareVersion != string.Empty)
            {
                // usbTemplate yields "{ProductName}, Version {ProductVersion}, Frameware
                // {firmware} - {InitializedTitle}".
                string template = "{0}, Version {1}, Frameware {2}";
                string usbTemplate = template + " - {3}";

                newTitle = string.Format(usbTemplate, Application.ProductName, Application.ProductVersion, m_talraRiaCharacteristics.DeviceFramewareVersion, this.InitializedTitle);
            }
            else
            {
                // The translated "Title" template receives the product name and version as {0} and
                // {1}, and the appended " - {2}" places InitializedTitle after it.
                string template = BaseForm.TranslateString(this, "Title");
                newTitle = string.Format(template + " - {2}", Application.ProductName, Application.ProductVersion, this.InitializedTitle);
            }

            this.Text = newTitle;
        }

        /// <summary>
        /// Sets the thread's UI culture to the installed one before build calls
        /// InitializeComponent, because ApplyResources picks localized texts and layout by the
        /// current UI culture.
        /// </summary>
        private void InitializeValue()
        {
            RM = new ResourceManager("TalraRia2.FrmMain", System.Reflection.Assembly.GetExecutingAssembly());
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InstalledUICulture;
        }

        /// <summary>
        /// load the profile in the comboBox and the action List box.
        /// </summary>
        private void loadLstBoxProfileAndLstBoxAction ()
        {
            // Display and value members are set before any item is added, so the combo box and
            // list box show each item's DisplayMember from the first fill.
            this.comboProfile.DisplayMember = "DisplayMember";
            this.comboProfile.ValueMember   = "ValueMember";

            this.lstBoxAction.DisplayMember = "DisplayMember";
            this.lstBoxAction.ValueMember   = "ValueMember";

            this.reloadLstBoxProfileAndLstBoxAction();

            // Starts on the default profile by asking for a process name that maps to the
            // NoProcessName entry.
            this.SeletctProfileFromContext(new ProcessInfo(TalraRiaProfile.NoProcessName, TalraRiaProfile.NoProcessName));
        }

        /// <summary>
        /// Allow to empty the comboBox and the ListBox associat to the profiles
        /// and to charge the profile and the action list of the current profile
        /// </summary>
        private void reloadLstBoxProfileAndLstBoxAction()
        {
            // The action list is emptied here but not refilled. It is rebuilt only when
            // comboProfile_SelectedIndexChanged runs, so callers set or restore the combo
            // selection afterwards. Combo items are display profiles in the dictionary's
            // enumeration order.
            this.comboProfile.Items.Clear();
            this.lstBoxAction.Items.Clear();

            // BeginUpdate and EndUpdate keep the combo box from repainting once per added item.
            comboProfile.BeginUpdate();

            foreach (KeyValuePair<string, TalraRiaProfile> keyValPair in profiles)
            {
                this.comboProfile.Items.Add(keyValPair.Value.ToDisplayProfile());
            }

            comboProfile.EndUpdate();
        }

        /// <summary>
        /// Charge les différent profiles di l'utilisateur
        /// </summary>
        private bool loadProfile()
        {
            // Reads the user profiles into the profiles dictionary and sets defaultProfile and
            // currentProfile. It returns false after showing an error when the file cannot be
            // read. A missing directory, a missing file and bad XML surface as the same exception
            // types, rebuilt from the message alone, for FrmMain_Load to catch.
            XAccess xAccessToUserProfiles;

            try
            {
                xAccessToUserProfiles = XAccessManager.GetUserProfilesXAccess();
            }
            catch(DirectoryNotFoundException dnfEx)
            {
                throw new DirectoryNotFoundException(dnfEx.Message);
            }
            catch(FileNotFoundException fnfEx)
            {
                throw new FileNotFoundException(fnfEx.Message);
            }
            catch (XmlException xmlEx)
            {
                throw new XmlException(xmlEx.Message);
            }



            // One XTalraRiaProfile over the user file serves both the first-run default setup and
            // the full read below.
            XTalraRiaProfile xTalraRiaProfile = new XTalraRiaProfile(xAccessToUserProfiles);

            
            // An empty default name marks a first run, in which the user picks a default from the
            // profiles of the default list file.
            string defaultProcesseName = xTalraRiaProfile.GetDefalutProfile ();

            ///
            /// Si c'est une nouvelle installation, le default profile 
            /// n'est pas encore definie.
            ///
            if (defaultProcesseName == string.Empty)
            {
                // Show FrmChoise et choisir le profile par defaut

                FrmDefaultProfile choiceDefaultProfile = new FrmDefaultProfile();
                // The choices come from a separate default profile list, read into a temporary
                // dictionary, not from the user file.
                Dictionary<string, TalraRiaProfile> defaultProfiles = new Dictionary<string, TalraRiaProfile>();
                new XTalraRiaProfile(XAccessManager.GetDefaultProfileListXAccess()).readProfiles(defaultProfiles);
                choiceDefaultProfile.Profiles = defaultProfiles;
                choiceDefaultProfile.ShowDialog();

                // The chosen profile gets NoProcessName as both name and process name, so it
                // becomes the entry that SeletctProfileFromContext falls back to and that
                // loadProfile turns into defaultProfile.
                TalraRiaProfile chosen = choiceDefaultProfile.DefaultProfile;

                chosen.ProcessName = TalraRiaProfile.NoProcessName;
                chosen.Name = TalraRiaProfile.NoProcessName; 

                // Any profile already stored under that identity is removed first, so the file
                // holds a single default entry after the Add.
                if (xTalraRiaProfile.IsProfileExist(chosen))
                {
                    xTalraRiaProfile.Remove(chosen, true);                    
                }

                xTalraRiaProfile.Add(chosen, false);
                xTalraRiaProfile.SetDefalutProfile(chosen, true);

                // The read below then finds the default under NoProcessName.
                defaultProcesseName = chosen.ProcessName;
            }


            // The dictionary is cleared before the read so repeated loads do not mix old and new
            // entries.
            profiles.Clear();
            bool valueReturned = xTalraRiaProfile.readProfiles(profiles);

            // On a failed read the error names the file's full path, and the method returns false
            // without touching defaultProfile or currentProfile; FrmMain_Load then exits.
            if (valueReturned == false)
            {
                string template = string.Format(BaseForm.TranslateString(this, "messageUserProfileFile"), xTalraRiaProfile.XAccess.ComplitePath);
                MessageBox.Show(template, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return valueReturned;
            }

            // The default profile has to be among what was read, and the current profile starts on
            // it.
            this.defaultProfile = profiles[defaultProcesseName];
            this.currentProfile = this.defaultProfile;

            return true;
        }



        /// <summary>
        /// Filters rotor presses by the profile's RotorSensiblity and may rewrite the press the
        /// caller passes. Only every (2 × RotorSensiblity)th consecutive rotor event in one
        /// direction keeps its key, and the others become NO_KEY. Example with RotorSensiblity 2:
        /// events 1 to 3 are suppressed, event 4 is let through and the count starts over. A
        /// sensibility of 0 lets every event through, and turning the other way restarts the count
        /// in the new direction.
        /// </summary>
        private void applyRotorSensibility( TalraRiaProfile currentProfile
                                          , ref TalraRiaKeyPress allTalraRiaKeyPress)
        {
            // The incoming key is copied first because allTalraRiaKeyPress is overwritten with
            // NO_KEY below and is only restored from this copy when the threshold is reached.
            TalraRiaKeyPress temp = new TalraRiaKeyPress(allTalraRiaKeyPress);

            // Picks the rotor direction of this press. If both directions are present, R_ACLOCK
            // wins because it is checked last.
            TalraRiaKeyPress tempCurrentResquest = new TalraRiaKeyPress();
            if (allTalraRiaKeyPress.Contains(TalraRiaKey.R_CLOCK))
                tempCurrentResquest = TalraRiaKey.R_CLOCK;
            if (allTalraRiaKeyPress.Contains(TalraRiaKey.R_ACLOCK))
                tempCurrentResquest = TalraRiaKey.R_ACLOCK;

            // A press without rotor keys ends any turn, so the count and direction reset.
            if (tempCurrentResquest.TalraRiakey == TalraRiaKey.NO_KEY)
            {
                nbRotorEvent = 0;

                // Check if we have to cancel an unexpected last rotor event
                if (DateTime.Now < this.lastRotorUse)
                {
                    // Within rotorInterval of the last rotor event, the whole non-rotor press is
                    // replaced by NO_KEY through the ref parameter, so the caller receives NO_KEY
                    // instead of the press.
                    allTalraRiaKeyPress = TalraRiaKey.NO_KEY;
                }

                this.rotorSence = TalraRiaKey.NO_KEY;

                return;
            }


            // The first rotor event of a turn sets the direction.
            if (this.rotorSence == TalraRiaKey.NO_KEY)
            {
                this.rotorSence.TalraRiakey = tempCurrentResquest.TalraRiakey;
            }

            // The request is contrary to the one in consideration  
            else if ((this.rotorSence.TalraRiakey & allTalraRiaKeyPress.TalraRiakey) == 0)
            {
                // The direction switches to the new one and the count restarts, so the increment
                // below counts this event as the first of the new turn.
                if (allTalraRiaKeyPress.Contains(TalraRiaKey.R_CLOCK))
                    this.rotorSence = TalraRiaKey.R_CLOCK;
                if (allTalraRiaKeyPress.Contains(TalraRiaKey.R_ACLOCK))
                    this.rotorSence = TalraRiaKey.R_ACLOCK;

                nbRotorEvent = 0;
            }

            // Every rotor event is suppressed by default; only the threshold case restores it from
            // temp.
            this.nbRotorEvent++;

            allTalraRiaKeyPress.TalraRiakey = TalraRiaKey.NO_KEY;


            // Threshold check: with RotorSensiblity 3, the sixth consecutive event in one
            // direction passes, then counting starts over.
            if (this.nbRotorEvent >= currentProfile.RotorSensiblity * 2 )
            {
                this.nbRotorEvent = 0;
                this.rotorSence = TalraRiaKey.NO_KEY;

                allTalraRiaKeyPress.TalraRiakey = temp.TalraRiakey;
            }

            // The cancel window for non-rotor presses is renewed on every rotor event, suppressed
            // or not.
            lastRotorUse = DateTime.Now.Add(rotorInterval);

            temp = null;
            tempCurrentResquest = null;
        }


        /// <summary>
        /// Runs the action bound to a completed key sequence. It echoes the press in the test box,
        /// picks the profile for the foreground process, filters rotor events, looks the key up in
        /// that profile and then in the default profile, and executes what it finds. A key bound in
        /// neither profile is ignored.
        /// </summary>
        private void callAction(TalraRiaKeyPress allTalraRiaKeyPress)
        {
            txtKeyboardTest.Text = allTalraRiaKeyPress.ToString() + Environment.NewLine + allTalraRiaKeyPress.SuccessivePress;

            string oldProcessName;
            ProcessInfo psInfo = CurrentProcess.GetCurrentProcessInfo;

            oldProcessName = this.currentProfile.ProcessName;

            // The profile is looked up again only when the foreground process differs from the
            // current profile's process. An unknown process falls back to defaultProfile.
            if (this.currentProfile.ProcessName != psInfo.ProcessName)
            {
                CurrentProcess.Instance.SetCurrentProcess();
                try
                {
                    this.currentProfile = profiles[psInfo.ProcessName];

                }
                catch (KeyNotFoundException)
                {
                    this.currentProfile = this.defaultProfile;
                }
            }

            // Switching profile resets the rotor count, so a partial turn made in one program does
            // not count toward the next.
            if (oldProcessName != this.currentProfile.ProcessName)
            {
                nbRotorEvent = 0;
                this.rotorSence = TalraRiaKey.NO_KEY;
            }


            // This call may replace or blank the press, so the lookup below uses the filtered key.
            this.applyRotorSensibility(this.currentProfile, ref allTalraRiaKeyPress);

            // The current profile's binding takes precedence, and the default profile supplies
            // keys the current profile does not bind.
            ITalraRiaAction action;
            try
            {
                action = currentProfile[allTalraRiaKeyPress];
            }
            catch (KeyNotFoundException)
            {
                try
                {
                    action = this.defaultProfile[allTalraRiaKeyPress];
                }
                catch (KeyNotFoundException)
                {
                    return;
                }
            }

            // Failures inside an action are written to the console and swallowed, so the exception
            // does not propagate out of this handler.
            try
            {
                action.execut();
            }
            catch (Exception ex)
            {

                Console.WriteLine("Error while the excution of an action");
                Console.WriteLine("Source : " + ex.Source);
                Console.WriteLine("Message : " + ex.Message);
            }
        }

        /// <summary>
        /// Binds the completed press to a new keyboard action in the profile of the foreground
        /// process, creating that profile if it does not exist yet. The user confirms replacing an
        /// existing binding and then edits the action in FrmTalraRiaAction. The result is written
        /// to memory, the list boxes and the user file. Every exit, cancelled or not, sets
        /// keyToskip on the sequence collector to this press.
        /// </summary>
        private void callQuickAssignment(TalraRiaKeyPress allTalraRiaKeyPress)
        {
            txtKeyboardTest.Text = allTalraRiaKeyPress.ToString() + Environment.NewLine + allTalraRiaKeyPress.SuccessivePress;

            // The press is stored as a short press, so the binding is looked up and saved without
            // its long-press flag.
            allTalraRiaKeyPress.IsLongPress = false;

            string currentProcessName = CurrentProcess.GetCurrentProcessName;

            // A profile made here for an unknown process is not yet in the dictionary or the file.
            // It is added further down only once the user confirms the action.
            TalraRiaProfile profile;
            if (this.profiles.ContainsKey(currentProcessName))
            {
                profile = this.profiles[currentProcessName];
            }
            else
            {
                profile = new TalraRiaProfile(currentProcessName, currentProcessName);
            }

            if (profile.ContainsKey(allTalraRiaKeyPress))
            {
                // A TopMost owner form places the question above the foreground program, since
                // this window may be hidden in the tray.
                Form form = new Form();
                form.TopMost = true;
                TalraRiaActionList actionList = profile[allTalraRiaKeyPress];
                string message = string.Format(BaseForm.TranslateString(this, "replaceActionQuickAssignment")
                    , allTalraRiaKeyPress.ToString()
                    , actionList.Name
                    );
                if (DialogResult.No == MessageBox.Show(form, message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    string sCancelMessage = BaseForm.TranslateString(this, "cancelQuickAssignment");
                    MessageBox.Show(sCancelMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    this.m_haveCompleteSequence.keyToskip = allTalraRiaKeyPress;

                    return;
                }

                form = null;
            }

            // The editor starts from a keyboard action with an empty name that holds one empty key
            // sequence.
            TalraRiaKeyBoardAction emptyAction = new TalraRiaKeyBoardAction(string.Empty);

            emptyAction.lstEvent.Add(new KeysSequence());

            FrmTalraRiaAction dlg = new FrmTalraRiaAction(emptyAction);

            // The editor is shown normal and TopMost so it appears over the program the user was
            // working in.
            dlg.WindowState = FormWindowState.Normal;
            dlg.TopMost = true;

            if (DialogResult.Cancel == dlg.ShowDialog())
            {
                string sCancelMessage = BaseForm.TranslateString(this, "cancelQuickAssignment");
                MessageBox.Show(sCancelMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                this.m_haveCompleteSequence.keyToskip = allTalraRiaKeyPress;
                return;
            }

            // The edited action is wrapped in a new action list bound to the pressed key.
            TalraRiaActionList newActionList = new TalraRiaActionList(dlg.talraRiaAction);

            newActionList.talraRiaKey = allTalraRiaKeyPress;

            XTalraRiaActionList xActionList = new XTalraRiaActionList(XAccessManager.GetUserProfilesXAccess());
            // An existing binding is removed from the list box and the profile before the new one
            // is added. It is removed from the user file only when the profile is already in the
            // dictionary.
            if (profile.ContainsKey(allTalraRiaKeyPress))
            {
                TalraRiaActionList oldActionList = profile[allTalraRiaKeyPress];
                DisplayActionList displayActionList = oldActionList.ToDisplayActionList();

                this.lstBoxAction.Items.Remove(displayActionList);
                displayActionList = null;

                profile.Remove(oldActionList.talraRiaKey);
                if (this.profiles.ContainsKey(profile.ProcessName))
                {
                    xActionList.Remove(profile, oldActionList, true);
                }

                oldActionList = null;
            }

            XTalraRiaProfile xTalraRiaProfile = new XTalraRiaProfile(XAccessManager.GetUserProfilesXAccess());

            // A new profile is registered in the dictionary, the file and the combo box before its
            // first binding is saved. Its combo entry is rebuilt by the reload below.
            if (!this.profiles.ContainsKey(currentProcessName))
            {
                this.profiles.Add(profile.ProcessName, profile);
                xTalraRiaProfile.Add(profile, true);

                this.comboProfile.Items.Add(profile);
            }

            // The binding goes into the profile in memory and then into the file.
            profile.Add(allTalraRiaKeyPress, newActionList);
            xActionList.Add(profile, newActionList, true);

            // Selections are captured before the reload clears both lists. When the restored combo
            // index is a valid one, setting it raises comboProfile_SelectedIndexChanged, which
            // refills the action list before the list's own index is restored.
            int comboBoxProfileIndex = this.comboProfile.SelectedIndex;
            int LstBoxActionIndex = this.lstBoxAction.SelectedIndex;

            this.reloadLstBoxProfileAndLstBoxAction();

            this.comboProfile.SelectedIndex = comboBoxProfileIndex;
            this.lstBoxAction.SelectedIndex = LstBoxActionIndex;

            if (this.comboProfile.SelectedItem as TalraRiaProfile == profile)
            {
                comboProfile_SelectedIndexChanged(this.comboProfile, new EventArgs());
            }

            // Confirms the new binding to the user, naming the action list and the profile.
            string sMessage = string.Format(BaseForm.TranslateString(this, "valideQuickAssignment")
                , newActionList.ToString ()
                , profile.ToString ()
                );
            MessageBox.Show(sMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

            this.m_haveCompleteSequence.keyToskip = allTalraRiaKeyPress;
        }

        /// <summary>
        /// Maps a list box item back to the profile's action list through the item's ValueMember
        /// key. It returns null when the profile has no binding under that key.
        /// </summary>
        private TalraRiaActionList getActionListFromBoxItem(object Item, TalraRiaProfile parentProfile)
        {
            DisplayActionList displayActionList = Item as DisplayActionList;

            if (!parentProfile.ContainsKey(displayActionList.ValueMember))
            {
                return null; ;
            }

            return parentProfile[displayActionList.ValueMember];
        }


        /// <summary>
        /// Builds the form in a fixed order. Culture comes first, then the designer controls, then
        /// translation of the form and the tray menu. Accessibility names link each read-only text
        /// box to its label, and icons and sizing follow. The process watcher and the tray icon
        /// text come last.
        /// </summary>
        private void build ()
        {
            

            InitializeValue();

            InitializeComponent();
            BaseForm.Translate(this);

            WinFormGlobalizator.TranslateMenu(Application.ProductName, Application.CurrentCulture, this, this.contextMenuStripSysTray, null);

            BaseForm.AccessibilityComponent(this);
            BaseForm.SetAccessibleNameToTexBox(this.txtKeyboardTest, this.lblKeyboardTest);
            BaseForm.SetAccessibleNameToTexBox(this.txtProcess, this.lblProcess);


            this.Icon = Talraria3.Properties.Resources.IconTalraria2;

            // GrowOnly lets the form grow to fit translated texts but never shrink below its
            // designed size.
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowOnly;

            // The window exists before any thread reports to it, so that their events are invoked
            // on this thread (Mono loads a form created by its showing before it knows its thread)
            this.CreateHandle();

            // Foreground process changes reach the form through this event, which may come from
            // another thread.
            this.lastProcessInfo = new Talraria3.ProcessTool.LastProcessInfo();
            this.lastProcessInfo.OnProcessInfoChangeEvent += new LastProcessInfo.delegateOnProcessInfoChange(lastProcessInfo_OnProcessInfoChangeEvent);

            this.notifyIconTalraRia.Icon = this.Icon = Talraria3.Properties.Resources.IconTalraria3;
            this.notifyIconTalraRia.Text = WinFormGlobalizator.GetString(Application.ProductName, Application.CurrentCulture, this, "notifyIconTalraRia");
        }


        /// <summary>
        /// Handles a change of foreground process. It records the new process, shows a short
        /// balloon in testing mode, selects the matching profile in the combo box and shows the
        /// process in txtProcess. When called from another thread it re-enters through Invoke,
        /// which waits until the UI thread has run it.
        /// </summary>
        private void lastProcessInfo_OnProcessInfoChangeEvent(OnProcessInfoChangeArgs args)
        {

            if (this.InvokeRequired)
                this.Invoke(new LastProcessInfo.delegateOnProcessInfoChange(lastProcessInfo_OnProcessInfoChangeEvent), new object[] { args });

            else
            {
                curentUserProcessInfo = args.ProcessInfo;

                if (Program.Testing)
                {                    
                    this.notifyIconTalraRia.BalloonTipText = "curentUserProcessInfo : " + curentUserProcessInfo;
                    this.notifyIconTalraRia.BalloonTipIcon = ToolTipIcon.Info;
                    this.notifyIconTalraRia.ShowBalloonTip(250);
                }

                this.SeletctProfileFromContext(curentUserProcessInfo);

                txtProcess.Text = args.ProcessInfo;
                
            }


        }


        private void ConnectToTalrariaPipe()
        {
        }


        /// <summary>
        /// Starts a search for the handset, and a found device is reported later through
        /// TalraRiaDevice_OnTalraRiaFound. The scanning notice goes to the test box, and also to a
        /// warning balloon when the window is in the tray.
        /// </summary>
        private void CheckIfTalraRiaIsPresent()
        {
            m_oTalraRiaDevice.FindTalraRiaHandset();
            string message = BaseForm.TranslateString(this, "DeviceScanning");
            txtKeyboardTest.Text = message;
            if (IsHidden)
            {
                this.notifyIconTalraRia.BalloonTipText = this.txtKeyboardTest.Text;
                this.notifyIconTalraRia.BalloonTipIcon = ToolTipIcon.Warning;

                this.notifyIconTalraRia.ShowBalloonTip(FrmMain.ShowBalloonTip_timeout);
            }


        }


        /// <summary>
        /// Detaches the three handlers attached in TalraRiaDevice_OnTalraRiaFound. It is used on
        /// removal, and in Dispose while the device is connected.
        /// </summary>
        private void unSetconnectionToTalraRiaDeviceEvent()
        {
            m_oTalraRiaDevice.unSetConnectionToOnDeviceRemoved(TalraRiaDevice_OnDeviceRemoved);
            m_oTalraRiaDevice.unSetCollectiveConnectionToOnKeyChangeEvent(TalraRiaDevice_OnKeyChanged);
            m_oTalraRiaDevice.unSetConnectionToOnCharacteristicsChangeEvent(this.TalraRiaDevice_OnTalraRiaCharacteristicsChanged);
        }


        /// <summary>
        /// Stores an own copy of the reported characteristics on the UI thread and refreshes the
        /// title with the firmware version.
        /// </summary>
        private void TalraRiaDevice_OnTalraRiaCharacteristicsChanged(Object sender, TalraRiaCharateristicsChangedEventArgs e)
        {

            if (InvokeRequired)
            {
                TalraRiaCharateristicsChangedEventHandler d = new TalraRiaCharateristicsChangedEventHandler(TalraRiaDevice_OnTalraRiaCharacteristicsChanged);
                this.Invoke(d, new object[] { sender, e });
                return;
            }
            
            this.m_talraRiaCharacteristics = new TalraRiaCharacteristics(e.talraRiaCharacteristics);

            this.updateTitle();
        }

        /// <summary>
        /// Runs when the device manager finds a handset. The handlers are attached before
        /// StartReceiveData and askCharacteristics, so key changes and the characteristics reply
        /// already have a receiver when they arrive. A missing translation leaves the notice empty
        /// rather than null.
        /// </summary>
        private void TalraRiaDevice_OnTalraRiaFound(Object sender, TalraRiaFoundEventArgs talraRiaFoundEventArgs)
        {

            if (InvokeRequired)
            {
                TalraRiaFoundEventHandler d = TalraRiaDevice_OnTalraRiaFound;
                this.Invoke(d, new object[] { sender, talraRiaFoundEventArgs });
                return;
            }


            //! Connect to new events
            m_oTalraRiaDevice.setConnectionToOnDeviceRemoved(TalraRiaDevice_OnDeviceRemoved);
            m_oTalraRiaDevice.setCollectiveConnectionToOnKeyChangeEvent(TalraRiaDevice_OnKeyChanged);
            m_oTalraRiaDevice.setConnectionToOnCharacteristicsChangeEvent(this.TalraRiaDevice_OnTalraRiaCharacteristicsChanged);

            
            string message = BaseForm.TranslateString(this, "DeviceConnected");
            if (null == message)
            {
                message = string.Empty;
            }
            
            this.txtKeyboardTest.Text = message;


            // The balloon appears only while the window is in the tray, where the test box cannot
            // be seen.
            if (IsHidden)
            {
                if (null == this.txtKeyboardTest.Text)
                {
                    this.notifyIconTalraRia.BalloonTipText = string.Empty;
                }
                else
                {
                    this.notifyIconTalraRia.BalloonTipText = this.txtKeyboardTest.Text;
                }
                

                this.notifyIconTalraRia.BalloonTipIcon = ToolTipIcon.Info;

                this.notifyIconTalraRia.ShowBalloonTip(FrmMain.ShowBalloonTip_timeout);
            }

            //! Start receiving data
            m_oTalraRiaDevice.StartReceiveData();
            m_oTalraRiaDevice.askCharacteristics();
        }


        /// <summary>
        /// Runs when the handset is unplugged. It notifies the user, detaches the device handlers,
        /// clears the rotor state and the characteristics, restores the title without firmware, and
        /// starts a new scan. TalraRiaDevice_OnTalraRiaFound attaches the handlers again if that
        /// scan finds a device.
        /// </summary>
        private void TalraRiaDevice_OnDeviceRemoved(Object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                EventHandler d = TalraRiaDevice_OnDeviceRemoved;
                this.Invoke(d, new object[] { sender, e });
                return;
            }

            string message = BaseForm.TranslateString(this, "DeviceDisonnected");
            this.txtKeyboardTest.Text = message;


            if (IsHidden)
            {

                this.notifyIconTalraRia.BalloonTipText = this.txtKeyboardTest.Text;
                this.notifyIconTalraRia.BalloonTipIcon = ToolTipIcon.Warning;

                this.notifyIconTalraRia.ShowBalloonTip(FrmMain.ShowBalloonTip_timeout);
            }


            //! Unset connection for old events
            unSetconnectionToTalraRiaDeviceEvent();

            // A turn in progress on the removed device must not carry over to the next one.
            nbRotorEvent = 0;
            this.rotorSence = TalraRiaKey.NO_KEY;
            
            this.m_talraRiaCharacteristics = null;
            this.updateTitle();

            this.CheckIfTalraRiaIsPresent();
        }




        /// <summary>
        /// Receives each completed key sequence from the collector. While the test box has focus,
        /// the sequence is only displayed there, so keys can be tried without running any action.
        /// Otherwise it is logged and handed to callAction.
        /// </summary>
        private void OnCompleteTalraRiaKeySequence(Object sender, CompleteTalraRiaKeySequenceEventArgs args)
        {
            if (this.InvokeRequired)
            {
                DelegateCompleteTalraRiaKeySequence d = new DelegateCompleteTalraRiaKeySequence(this.OnCompleteTalraRiaKeySequence);

                this.Invoke(d, new object[] { sender, args });
                return;
            }

            if (txtKeyboardTest.Focused)
            {
                txtKeyboardTest.Text = args.TalraRiaKeyPress.ToString() + Environment.NewLine + args.TalraRiaKeyPress.SuccessivePress;
            }
            else
            {
                Console.WriteLine("FrmMain.OnCompleteTalraRiaKeySequence" + Environment.NewLine + args.TalraRiaKeyPress.ToString()
                    + Environment.NewLine + args.TalraRiaKeyPress.SuccessivePress);
                this.callAction(args.TalraRiaKeyPress);
            }

        }

        /// <summary>
        /// Follows the same pattern for quick-assignment requests: with the test box focused the
        /// press is only displayed, otherwise callQuickAssignment binds it.
        /// </summary>
        private void OnQuickAssignment(Object sender, CompleteTalraRiaKeySequenceEventArgs args)
        {
            if (this.InvokeRequired)
            {
                DelegateCompleteTalraRiaKeySequence d = new DelegateCompleteTalraRiaKeySequence(this.OnQuickAssignment);

                this.Invoke(d, new object[] { sender, args });
                return;
            }

            if (txtKeyboardTest.Focused)
            {
                txtKeyboardTest.Text = args.TalraRiaKeyPress.ToString() + Environment.NewLine + args.TalraRiaKeyPress.SuccessivePress;
            }
            else
            {
                this.callQuickAssignment(args.TalraRiaKeyPress);
            }
        }



        /// <summary>
        /// Must be fired when one of the collective key is changed 
        /// (the state of one of the key change whether the key is pressed
        ///  or is released, is an example of circumstance).
        /// </summary>
        private void TalraRiaDevice_OnKeyChanged(Object sender, TalraRiaKeyChangedEventArgs args)
        {
            /**
             * This is quite tricky but all we need :
             *  TalraRia Device will call this method from a another Thread. 
             *  So, we have to use the Invoke method to established the connection 
             *  with the "GUI Thread". 
             * 
             * Warning : 
             * Every place where we use TalraRiaKeyPress elements (OnKeyChanged, OnKeyReleased and so on), 
             * we have to care about some synchronization issue because OnKeyChanged, OnKeyReleased and 
             * other are from TalraRiaController thread.
             */
            if (this.InvokeRequired)
            {
                TalraRiaKeyChangedEventHandler d = new TalraRiaKeyChangedEventHandler(this.TalraRiaDevice_OnKeyChanged);

                this.Invoke(d, new object[] { sender, args });
                return;
            }



            // Raw key states go to the collector on the UI thread. The collector decides when a
            // sequence is complete and raises the events handled above.
            m_haveCompleteSequence.giveNewPressedKeys(args.talraRiaKeyPress);
        }



        /// <summary>
        /// Adds a binding to the profile selected in the combo box. The dialog reopens when the
        /// user declines to replace an existing binding, and the handler returns on Cancel. After a
        /// confirmed replace, the old binding leaves the list box, the profile and the file before
        /// the new one is added.
        /// </summary>
        private void btnAddNewAction_Click(object sender, EventArgs e)
        {
            bool createSucessfull = false;
            int lastIndex = this.lstBoxAction.SelectedIndex;


            TalraRiaProfile profile = Commun.getProfileFromListBoxItem(this.comboProfile.SelectedItem, profiles);
            if (null == profile)
                return;


            // One dialog instance is reused across the loop, so a reopened dialog still holds what
            // the user entered. ShowDialog hides a form on close rather than disposing it.
            FrmTalraRiaActionList frmTalraRiaActionList = new FrmTalraRiaActionList();
            while (!createSucessfull)
            {
                frmTalraRiaActionList.ShowDialog();
                if (frmTalraRiaActionList.DialogResult == DialogResult.Cancel)
                    return;


                XTalraRiaActionList xActionList = new XTalraRiaActionList(XAccessManager.GetUserProfilesXAccess());
                if (profile.ContainsKey(frmTalraRiaActionList.talraRiaActionList.talraRiaKey))
                {
                    TalraRiaActionList oldActionList = profile[frmTalraRiaActionList.talraRiaActionList.talraRiaKey];
                    
                    string message = string.Format(BaseForm.TranslateString(this, "replaceAction"), 
                                                   frmTalraRiaActionList.talraRiaActionList.talraRiaKey.ToString(), 
                                                   oldActionList.Name,
                                                   frmTalraRiaActionList.talraRiaActionList.Name);

                    DialogResult result = MessageBox.Show(message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (DialogResult.No == result)
                    {
                        continue;
                    }
                    else
                    {
                        DisplayActionList oldDisplayActionList = oldActionList.ToDisplayActionList();

                        this.lstBoxAction.Items.Remove(oldDisplayActionList);

                        oldDisplayActionList = null;

                        profile.Remove(oldActionList.talraRiaKey);
                        xActionList.Remove(profile, oldActionList, true);


                        oldActionList = null;
                    }

                }


                // The profile keeps a new TalraRiaActionList built from the dialog's list, while
                // the file receives the dialog's list itself.
                profile.Add(frmTalraRiaActionList.talraRiaActionList.talraRiaKey, new TalraRiaActionList(frmTalraRiaActionList.talraRiaActionList));
                xActionList.Add(profile, frmTalraRiaActionList.talraRiaActionList, true);


                // Display the good action
                this.comboProfile_SelectedIndexChanged(sender, e);
                // Refreshes the list and clamps the old selection. Index 5 with 3 items becomes 2,
                // and no previous selection (-1) becomes 0.
                if (lastIndex >= this.lstBoxAction.Items.Count)
                    lastIndex = this.lstBoxAction.Items.Count - 1;
                if (lastIndex < 0)
                    lastIndex = 0;
                this.lstBoxAction.SelectedIndex = lastIndex;


                createSucessfull = true;

            }



        }



        private void lstBoxAction_SelectedIndexChanged(object sender, EventArgs e)
        {

        }



        /// <summary>
        /// Rebuilds the action list from the profile selected in the combo box, and with no
        /// selected profile the list stays empty. Edit handlers also call it directly to refresh
        /// after changing a profile.
        /// </summary>
        private void comboProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.lstBoxAction.Items.Clear();

            TalraRiaProfile profile = Commun.getProfileFromListBoxItem(this.comboProfile.SelectedItem, profiles);
            if (null == profile)
            {
                return;
            }
            

            lstBoxAction.BeginUpdate();

            foreach (KeyValuePair<TalraRiaKeyPress, TalraRiaActionList> keyValPair in profile)
            {
                lstBoxAction.Items.Add(keyValPair.Value.ToDisplayActionList());
            }

            lstBoxAction.EndUpdate();
        }



        /// <summary>
        /// Loads the profiles first and exits the application if they cannot be read, before any
        /// device or event is touched. Then it fills the lists, takes the device manager and
        /// subscribes to it and to the sequence collector. Only after that does it start the scan,
        /// so a device found at once is not missed.
        /// </summary>
        private void FrmMain_Load(object sender, EventArgs e)
        {
            string errMessage = string.Empty;
            bool profileLoaded = false;

            try
            {
                profileLoaded = this.loadProfile();
            }
            catch (DirectoryNotFoundException dnfEx)
            {
                errMessage = dnfEx.Message;
            }
            catch (FileNotFoundException fnfEx)
            {
                errMessage = fnfEx.Message;
            }
            catch (XmlException xmlEx)
            {
                errMessage = xmlEx.Message;
            }


            if (errMessage != string.Empty)
            {
                string message = string.Format("The following error occured:\n\"{0}\"\nWhile {1} was loadindg UserProfile.aml2.\n\nRepair or reinstall the software should solve the problem." ,
                    errMessage , Application.ProductName);

                MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Application.Exit does not stop this method, hence the return right after it.
                Application.Exit();

                return;
            }

            // loadProfile has already told the user why the profiles could not be read.
            if (!profileLoaded)
            {
                Application.Exit();
                return;
            }


            // Lists are filled only after a successful load, since the default selection needs the
            // NoProcessName profile.
            this.loadLstBoxProfileAndLstBoxAction();

            m_oTalraRiaDevice = TalraRiaHandsetDeviceManager.Instance;

            /// Connection to someEvents.
            m_oTalraRiaDevice.OnTalraRiaFound += new TalraRiaFoundEventHandler(TalraRiaDevice_OnTalraRiaFound);


            m_haveCompleteSequence.OnCompleteTalraRiaKeySequence += OnCompleteTalraRiaKeySequence;
            m_haveCompleteSequence.OnQuickAssignement += OnQuickAssignment;

            // The arrow and quit buttons are visible only in testing mode, which also makes the
            // window start shown.
            grpBoxOtherOption.Visible = Program.Testing; 

            if (Program.Testing)
            {
                this.IsHidden = false;
            }


            notifyIconTalraRia.BalloonTipTitle = Application.ProductName;


            // The found handler was attached above, before this scan starts.
            CheckIfTalraRiaIsPresent();
            ConnectToTalrariaPipe();

            // Passes this window's handle, created in build, to the volume helper.
            WinHook.AudioVolume.Instance(this.Handle);
        }




        private void FrmMain_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Selects in the combo box the profile of the given process, or the NoProcessName profile
        /// when the process has none. A new DisplayProfile is assigned, so finding it among the
        /// items relies on DisplayProfile's equality. When the selection changes,
        /// comboProfile_SelectedIndexChanged refills the action list.
        /// </summary>
        private void SeletctProfileFromContext(ProcessInfo context)
        {
            TalraRiaProfile profile;

            try
            {
                profile = profiles[context.ProcessName];
            }
            catch (KeyNotFoundException)
            {
                profile = profiles[TalraRiaProfile.NoProcessName];
            }

            this.comboProfile.SelectedItem = new DisplayProfile(profile);

        }


        /// <summary>
        /// Brings the window back from the tray. Unlike the Restore menu item it leaves IsHidden as
        /// it is, so device notices keep appearing as balloons.
        /// </summary>
        private void notifyIconTalraRia_DoubleClick(object sender, EventArgs e)
        {
            ProcessInfo psInfo = CurrentProcess.GetCurrentProcessInfo;
            Console.WriteLine("frmMain.notifyIconTalraRia_DoubleClick psInfo.ProcessName : {0}, psInfo.ClassName : {1}", psInfo.ProcessName , psInfo.ClassName);
            
            
            this.Show();
            this.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Clears IsHidden so device notices go back to the test box only.
        /// </summary>
        private void toolStripMenuItemRestore_Click(object sender, EventArgs e)
        {
            this.IsHidden = false;

            this.WindowState = FormWindowState.Normal;
            this.Show();
        }

        private void toolStripMenuItemQuit_Click(object sender, EventArgs e)
        {
            // Application.Exit closes the form with a reason other than UserClosing, so
            // FrmMain_FormClosing lets it through instead of hiding.
            Application.Exit();
        }

        /// <summary>
        /// Edits the selected binding and may move it to another key. The dialog starts from a list
        /// made by makeNewFromModel from the selected one, and currentKeyPress holds the original
        /// key. The XTalraRiaActionList calls inside the loop pass false, and the file is written
        /// once by the Save after the loop.
        /// </summary>
        private void btnModifyAction_Click(object sender, EventArgs e)
        {
            bool modifiySucessfull = false;
            int lastIndex = this.lstBoxAction.SelectedIndex;

            // With nothing selected the user is told so, and focus returns to the list.
            if (lastIndex < 0)
            {
                string message = BaseForm.TranslateString(this, "noActoinSelected");

                MessageBox.Show(message, Application.ProductName
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
                lstBoxAction.Focus();
                return;
            }


            TalraRiaProfile profile = Commun.getProfileFromListBoxItem(this.comboProfile.SelectedItem, this.profiles);
            TalraRiaActionList oldActionList = getActionListFromBoxItem(this.lstBoxAction.SelectedItem, profile);


            FrmTalraRiaActionList frmTalraRiaActionList = new FrmTalraRiaActionList(TalraRiaActionList.makeNewFromModel(oldActionList), profile);

            TalraRiaKeyPress currentKeyPress = new TalraRiaKeyPress(oldActionList.talraRiaKey);

            XTalraRiaActionList xActionList = new XTalraRiaActionList(XAccessManager.GetUserProfilesXAccess());

            while (!modifiySucessfull)
            {
                frmTalraRiaActionList.ShowDialog();
                TalraRiaActionList newActionList = frmTalraRiaActionList.talraRiaActionList;

                if (frmTalraRiaActionList.DialogResult == DialogResult.Cancel)
                {
                    return;
                }


                // A key change is detected by comparing hash codes. Moving onto a key that is
                // already bound asks first: No reopens the dialog, and Yes drops that other
                // binding.
                if (currentKeyPress.GetHashCode() != newActionList.talraRiaKey.GetHashCode())
                {

                    if (profile.ContainsKey(newActionList.talraRiaKey))
                    {
                        TalraRiaActionList res = profile[newActionList.talraRiaKey];

                        string message = string.Format(BaseForm.TranslateString(this, "replaceAction"),
                                                       frmTalraRiaActionList.talraRiaActionList.talraRiaKey.ToString(),
                                                       res,
                                                       newActionList);

                        DialogResult result = MessageBox.Show(message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (DialogResult.No == result)
                        {
                            continue;
                        }

                    }


                    if (profile.ContainsKey(newActionList.talraRiaKey))
                    {
                        TalraRiaActionList replacedActionList = profile[newActionList.talraRiaKey];


                        profile.Remove(replacedActionList.talraRiaKey);
                        xActionList.Remove(profile, replacedActionList, false);


                        replacedActionList = null;
                    }


                }

                // The original binding is always removed, then the edited list is stored under its
                // possibly new key. A new list built from it goes into the profile, and the
                // dialog's list goes into the file.
                TalraRiaActionList currentKeyActionList = profile[currentKeyPress];


                profile.Remove(currentKeyActionList.talraRiaKey);
                xActionList.Remove(profile, currentKeyActionList, false);


                currentKeyActionList = null;

                // Replacing
                profile.Add(newActionList.talraRiaKey, new TalraRiaActionList(newActionList));
                xActionList.Add(profile, newActionList, false);


                modifiySucessfull = true;

            }


            // Writes the removals and the addition above to the file in one save.
            xActionList.XAccess.Save();


            // Affichage de la bonne action une fois les modifications effectuées
            this.comboProfile_SelectedIndexChanged(sender, e);
            // Same clamp as after an add: the old index is kept when still in range, otherwise it
            // moves to the last or first item.
            if (lastIndex >= this.lstBoxAction.Items.Count)
                lastIndex = this.lstBoxAction.Items.Count - 1;
            if (lastIndex < 0)
                lastIndex = 0;
            this.lstBoxAction.SelectedIndex = lastIndex;


        }

        /// <summary>
        /// The handlers are detached only while a device is connected, since FrmMain_Load may have
        /// exited before m_oTalraRiaDevice was set.
        /// </summary>
        private void FrmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (null != m_oTalraRiaDevice && m_oTalraRiaDevice.isConnected)
            {
                m_oTalraRiaDevice.unSetCollectiveConnectionToOnKeyChangeEvent(TalraRiaDevice_OnKeyChanged);
                m_oTalraRiaDevice.unSetConnectionToOnDeviceRemoved(TalraRiaDevice_OnDeviceRemoved);
            }
        }

        /// <summary>
        /// A double-click edits the selected binding, as the modify button does.
        /// </summary>
        private void lstBoxAction_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.btnModifyAction_Click(sender, e);
        }

        /// <summary>
        /// Deletes the selected binding, after a yes/no confirmation, from the profile and from the
        /// user file.
        /// </summary>
        private void btnDeleteAction_Click(object sender, EventArgs e)
        {
            int lastIndex = this.lstBoxAction.SelectedIndex;

            if (lastIndex < 0)
            {
                string message = BaseForm.TranslateString(this, "noActoinSelected");

                MessageBox.Show(message, Application.ProductName
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
                lstBoxAction.Focus();
                return;
            }



            TalraRiaProfile profile = Commun.getProfileFromListBoxItem(this.comboProfile.SelectedItem, this.profiles);
            TalraRiaActionList deletedAction = this.getActionListFromBoxItem(this.lstBoxAction.SelectedItem, profile);

            string message2 = string.Format(BaseForm.TranslateString(this, "deleteAction"), deletedAction.Name);

            DialogResult dlgRes = MessageBox.Show(message2
                , Application.ProductName
                , MessageBoxButtons.YesNo
                , MessageBoxIcon.Question
                );

            if (DialogResult.No == dlgRes)
                return;

            profile.Remove(deletedAction.talraRiaKey);

            XTalraRiaActionList xActionList = new XTalraRiaActionList(XAccessManager.GetUserProfilesXAccess());
            xActionList.Remove(profile, deletedAction, true);
            deletedAction = null;


            // Affichage de la bonne action une fois l'action supprimer
            this.comboProfile_SelectedIndexChanged(sender, e);
            // Only the upper bound is clamped. Deleting item 2 of 3 selects the new last item 1,
            // and deleting the only item gives -1, which clears the selection.
            if (lastIndex >= this.lstBoxAction.Items.Count)
                lastIndex = this.lstBoxAction.Items.Count - 1;

            this.lstBoxAction.SelectedIndex = lastIndex;
        }



            
        /// <summary>
        /// When the user closes a visible window, the close is cancelled and the window hides to
        /// the tray instead. A user close while minimized goes through, as do closes for any other
        /// reason, such as Application.Exit. Setting IsHidden makes later device notices appear as
        /// balloons.
        /// </summary>
        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                if (this.WindowState == FormWindowState.Minimized)
                {
                    e.Cancel = false;
                    return;
                }

                e.Cancel = true;
                this.IsHidden = true;

                this.Hide();
            }
        }

       

        /// <summary>
        /// Creates a new binding starting from a list that makeNewFromModel builds from the
        /// selected one, so a similar action can go on another key. The replace, store and refresh
        /// steps match btnAddNewAction_Click.
        /// </summary>
        private void btnCreatAcctionFromModel_Click(object sender, EventArgs e)
        {
            bool createSucessfull = false;
            int lastIndex = this.lstBoxAction.SelectedIndex;

            if (lastIndex < 0)
            {
                string message = BaseForm.TranslateString(this, "noActoinSelected");

                MessageBox.Show(message, Application.ProductName
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Warning);
                lstBoxAction.Focus();
                return;
            }
            

            TalraRiaProfile profile = Commun.getProfileFromListBoxItem(this.comboProfile.SelectedItem, profiles);
            if (null == profile)
                return;


            TalraRiaActionList modelActionList = this.getActionListFromBoxItem(this.lstBoxAction.SelectedItem, profile);


            FrmTalraRiaActionList frmTalraRiaActionList = new FrmTalraRiaActionList(TalraRiaActionList.makeNewFromModel(modelActionList), profile);
            while (!createSucessfull)
            {
                frmTalraRiaActionList.ShowDialog();
                if (frmTalraRiaActionList.DialogResult == DialogResult.Cancel)
                    return;

                XTalraRiaActionList xActionList = new XTalraRiaActionList(XAccessManager.GetUserProfilesXAccess());
                if (profile.ContainsKey(frmTalraRiaActionList.talraRiaActionList.talraRiaKey))
                {
                    TalraRiaActionList oldActionList = profile[frmTalraRiaActionList.talraRiaActionList.talraRiaKey];


                    string message = string.Format(BaseForm.TranslateString(this, "replaceAction"), 
                                                   frmTalraRiaActionList.talraRiaActionList.talraRiaKey.ToString(), 
                                                   oldActionList.ToString(), 
                                                   frmTalraRiaActionList.talraRiaActionList.ToString());

                    DialogResult result = MessageBox.Show(message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (DialogResult.No == result)
                    {
                        continue;
                    }
                    else
                    {
                        DisplayActionList oldDisplayActionList = oldActionList.ToDisplayActionList();

                        this.lstBoxAction.Items.Remove(oldDisplayActionList);

                        oldDisplayActionList = null;

                        profile.Remove(oldActionList.talraRiaKey);
                        xActionList.Remove(profile, oldActionList, true);

                        oldActionList = null;
                    }
                }

                profile.Add(frmTalraRiaActionList.talraRiaActionList.talraRiaKey, new TalraRiaActionList(frmTalraRiaActionList.talraRiaActionList));
                xActionList.Add(profile, frmTalraRiaActionList.talraRiaActionList, true);

                // Affichage de la nouvel action 
                this.comboProfile_SelectedIndexChanged(sender, e);
                if (lastIndex >= this.lstBoxAction.Items.Count)
                    lastIndex = this.lstBoxAction.Items.Count - 1;
                if (lastIndex < 0)
                    lastIndex = 0;

                this.lstBoxAction.SelectedIndex = lastIndex;
                // Focus returns to the list so keyboard users stay on the actions.
                lstBoxAction.Focus();


                createSucessfull = true;

            }


        }

        /// <summary>
        /// Ends the application directly. FrmMain_FormClosing does not cancel it, since the reason
        /// is not UserClosing.
        /// </summary>
        private void btnQuitt_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// FrmManageProfile gets the live profiles dictionary and this form, so its changes are
        /// already in place when it closes. The lists are then rebuilt and the old selections
        /// restored within range.
        /// </summary>
        private void btnManageProfile_Click(object sender, EventArgs e)
        {
            FrmManageProfile frmManageProfile = new FrmManageProfile(this.profiles, this);
            //Display form in dialog mode
            frmManageProfile.ShowDialog();


            int lastProfilIndex = this.comboProfile.SelectedIndex;
            int lastActionIndex = this.lstBoxAction.SelectedIndex;
            this.reloadLstBoxProfileAndLstBoxAction();

            // Example: index 3 with two profiles left becomes 1, and with no profiles both indexes
            // become -1. Setting the combo index refills the action list through
            // comboProfile_SelectedIndexChanged, so the list's count is read afterwards.
            if (lastProfilIndex >= this.comboProfile.Items.Count)
                lastProfilIndex = this.comboProfile.Items.Count - 1;
            if (lastProfilIndex < 0)
            {
                lastProfilIndex = -1;
                lastActionIndex = -1;
            }
            this.comboProfile.SelectedIndex = lastProfilIndex;

            if (lastActionIndex >= this.lstBoxAction.Items.Count)
                lastActionIndex = this.lstBoxAction.Items.Count - 1;
            if (lastActionIndex < 0)
                lastActionIndex = 0;

            // An empty action list takes -1, since index 0 would not exist.
            if (this.lstBoxAction.Items.Count == 0)
            {
                lastActionIndex = -1;
            }

            this.lstBoxAction.SelectedIndex = lastActionIndex;

        }

        private void btnAddNewProfile_Click(object sender, EventArgs e)
        {
        }

        private void grpBoxAction_Enter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The window is hidden only after it has been shown once, so a hidden start still creates
        /// and lays out the form.
        /// </summary>
        private void FrmMain_Shown(object sender, EventArgs e)
        {
            comboProfile.Focus();
            if (this.IsHidden)
            {
                this.Hide();
            }
        }

        /// <summary>
        /// Closes the drop-down when focus leaves so it does not stay open over other controls.
        /// </summary>
        private void comboProfile_Leave(object sender, EventArgs e)
        {
            this.comboProfile.DroppedDown = false;
        }

        /// <summary>
        /// Up or Down opens the drop-down list of profiles.
        /// </summary>
        private void comboProfile_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                this.comboProfile.DroppedDown = true;
            }
        }

        /// <summary>
        /// Creates a binding from a list that holds one keyboard action with an empty name. The
        /// replace, store and refresh steps match btnAddNewAction_Click.
        /// </summary>
        private void btnNewKeyBoardAction_Click(object sender, EventArgs e)
        {
            bool createSucessfull = false;
            int lastIndex = this.lstBoxAction.SelectedIndex;


            TalraRiaProfile profile = Commun.getProfileFromListBoxItem(this.comboProfile.SelectedItem, profiles);
            if (null == profile)
                return;


            TalraRiaActionList modelActionList = new TalraRiaActionList();
            modelActionList.Add(new TalraRiaKeyBoardAction(string.Empty));


            FrmTalraRiaActionList frmTalraRiaActionList = new FrmTalraRiaActionList(modelActionList, profile);
            while (!createSucessfull)
            {
                frmTalraRiaActionList.ShowDialog();
                if (frmTalraRiaActionList.DialogResult == DialogResult.Cancel)
                    return;

                XTalraRiaActionList xActionList = new XTalraRiaActionList(XAccessManager.GetUserProfilesXAccess());
                if (profile.ContainsKey(frmTalraRiaActionList.talraRiaActionList.talraRiaKey))
                {
                    TalraRiaActionList oldActionList = profile[frmTalraRiaActionList.talraRiaActionList.talraRiaKey];


                    string message = string.Format(BaseForm.TranslateString(this, "replaceAction"),
                                                   frmTalraRiaActionList.talraRiaActionList.talraRiaKey.ToString(),
                                                   oldActionList.Name,
                                                   frmTalraRiaActionList.talraRiaActionList.Name);

                    DialogResult result = MessageBox.Show(message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (DialogResult.No == result)
                    {
                        continue;
                    }
                    else
                    {
                        DisplayActionList oldDisplayActionList = oldActionList.ToDisplayActionList();

                        this.lstBoxAction.Items.Remove(oldDisplayActionList);

                        oldDisplayActionList = null;

                        profile.Remove(oldActionList.talraRiaKey);
                        xActionList.Remove(profile, oldActionList, true);

                        oldActionList = null;
                    }
                }

                profile.Add(frmTalraRiaActionList.talraRiaActionList.talraRiaKey, new TalraRiaActionList(frmTalraRiaActionList.talraRiaActionList));
                xActionList.Add(profile, frmTalraRiaActionList.talraRiaActionList, true);

                // Affichage de la nouvel action 
                this.comboProfile_SelectedIndexChanged(sender, e);
                if (lastIndex >= this.lstBoxAction.Items.Count)
                    lastIndex = this.lstBoxAction.Items.Count - 1;
                if (lastIndex < 0)
                    lastIndex = 0;

                this.lstBoxAction.SelectedIndex = lastIndex;


                createSucessfull = true;

            }
        }

        /// <summary>
        /// Keyboard shortcuts on the action list: Delete removes the selected binding, and Space
        /// edits it.
        /// </summary>
        private void lstBoxAction_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                this.btnDeleteAction_Click(sender, e);
            }


            if (e.KeyCode == Keys.Space)
            {
                this.btnModifyAction_Click(sender, e);
            }

        }

        /// <summary>
        /// Shows the characteristics last reported by the device. The dialog receives null when no
        /// device has reported.
        /// </summary>
        private void btnShowDeviceCharacteristics_Click(object sender, EventArgs e)
        {
            FrmDeviceCharacteristics frmDeviceCharacteristics = new FrmDeviceCharacteristics();

            frmDeviceCharacteristics.TalraRiaCharacteristics = this.m_talraRiaCharacteristics;
            frmDeviceCharacteristics.ShowDialog();
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Releases the device manager. Its handlers are detached only while it is connected, and
        /// the manager is disposed whenever it was set, connected or not. Then the designer
        /// components and the tray icon are released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && null != m_oTalraRiaDevice)
            {
                if (m_oTalraRiaDevice.isConnected)
                {
                    unSetconnectionToTalraRiaDeviceEvent();
                }

                // The manager came from TalraRiaHandsetDeviceManager.Instance, so this disposes
                // that shared instance.
                m_oTalraRiaDevice.Dispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
                // Mono's NotifyIcon does not join the container it is given
                notifyIconTalraRia.Dispose();
            }
            base.Dispose (disposing);
        }

        #endregion
    }
}
