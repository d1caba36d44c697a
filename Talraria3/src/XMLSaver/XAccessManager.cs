/*
 * Keeps one shared registry that maps file names to XAccess objects, so each file is opened once
 * and later requests for the same name get the same object. The static helpers build paths under
 * the user's roaming application data folder, nested by company and product name, and go through
 * the lazily created single instance. CloseXAccess can save an XAccess first and then drops it
 * from the registry, so a later request for that name creates a fresh one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Talraria3.XMLSaver
{
    public class XAccessManager
    {
        #region Field

        public const string ProfileFileExtention = "aml2";
        const string UserProfiles = "UserProfiles.aml2";
        const string FileDefaultProfileList = "DefaultProfileList.aml2";

        /// <summary>
        /// Cache keyed by each XAccess's CompliteFileName; entries stay until CloseXAccess removes
        /// them.
        /// </summary>
        private Dictionary<string, XAccess> XAccessInstances;
        #endregion

        #region Constructor

        static XAccessManager m_XAccessManager;
        /// <summary>
        /// Singleton pattern
        /// </summary>
        public static XAccessManager Instence
        {
            get
            {
                if (m_XAccessManager == null)
                    m_XAccessManager = new XAccessManager();
                return m_XAccessManager;
            }
        }

        private XAccessManager()
        {
            XAccessInstances = new Dictionary<string, XAccess>();
        }

        #endregion
        #region Method

        private XAccess ManageXAccess(string fileName)
        {
            if (!XAccessInstances.ContainsKey(fileName))
            {
                XAccess seachedXAccess = new XAccess(fileName);
                // The entry is stored under CompliteFileName, while the check above and the lookup
                // below use the name as passed, so callers must pass that same complete name for
                // the lookup to find it.
                XAccessInstances.Add(seachedXAccess.CompliteFileName, seachedXAccess);
            }
            return XAccessInstances[fileName];
        }

        public static XAccess GetXAccess(string fileName)
        {
            return Instence.ManageXAccess(fileName);
        }

        public static XAccess GetUserProfilesXAccess()
        {
            string userProfileFile =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                Application.CompanyName,
                Application.ProductName,
                UserProfiles);

            return GetXAccess(userProfileFile);
        }

        public static XAccess GetDefaultProfileListXAccess()
        {
            string defaultProfileListFile =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                Application.CompanyName,
                Application.ProductName,
                FileDefaultProfileList);

            return GetXAccess(defaultProfileListFile);
        }

        public bool CloseXAccess(XAccess toClose, bool saveBefore = true)
        {
            // Only an XAccess still in the registry can be closed; otherwise false is returned and
            // nothing is saved.
            if (!XAccessInstances.ContainsKey(toClose.CompliteFileName))
            {
                Console.WriteLine("Error XAccessManager.CloseXAccess : toClose.ComplitePath => {0}", toClose.ComplitePath);
                return false;
            }
            if (saveBefore)
                toClose.Save();
            XAccessInstances.Remove(toClose.CompliteFileName);
            toClose = null;
            return true;
        }
        #endregion
    }
}
