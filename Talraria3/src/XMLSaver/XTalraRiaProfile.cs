using System.Collections.Generic;
using System.Xml;

namespace Talraria3.XMLSaver
{
    /// <summary>
    /// Les profils du fichier : &lt;Profile Name="" ProcessName="" RotorSensiblity=""&gt; sous la
    /// racine, dont l'attribut DefaultProfile donne le nom de processus du profil par defaut
    /// </summary>
    public class XTalraRiaProfile
    {
        public static string xmlDefaultProfile = "DefaultProfile";
        public static string xmlProfile = "Profile";
        public static string xmlProfile_Name = "Name";
        public static string xmlProfile_ProcessName = "ProcessName";
        public static string xmlProfile_RotorSensiblity = "RotorSensiblity";

        private XAccess m_XAccess;

        public XTalraRiaProfile(XAccess p_XmlDocument)
        {
            m_XAccess = p_XmlDocument;
        }

        public XAccess XAccess
        {
            get { return m_XAccess; }
        }

        /// <summary>
        /// Le nom de processus du profil par defaut, "" s'il n'est pas encore choisi
        /// </summary>
        public string GetDefalutProfile()
        {
            return m_XAccess.DocumentElement.GetAttribute(xmlDefaultProfile);
        }

        public void SetDefalutProfile(TalraRiaProfile talraRiaProfile, bool SaeveAfterAction = true)
        {
            m_XAccess.DocumentElement.SetAttribute(xmlDefaultProfile, talraRiaProfile.ProcessName);
            if (SaeveAfterAction) m_XAccess.Save();
        }

        public bool IsProfileExist(TalraRiaProfile talraRiaProfile)
        {
            return GetXmlNode(m_XAccess, talraRiaProfile) != null;
        }

        /// <summary>
        /// Ajoute le profil et ses listes d'actions; faux s'il existe deja
        /// </summary>
        public bool Add(TalraRiaProfile talraRiaProfile, bool SaeveAfterAction = true)
        {
            if (IsProfileExist(talraRiaProfile))
            {
                return false;
            }
            XmlElement xProfile = m_XAccess.CreateElement(xmlProfile);
            xProfile.SetAttribute(xmlProfile_Name, talraRiaProfile.Name);
            xProfile.SetAttribute(xmlProfile_ProcessName, talraRiaProfile.ProcessName);
            xProfile.SetAttribute(xmlProfile_RotorSensiblity, talraRiaProfile.RotorSensiblity.ToString());
            XTalraRiaActionList xActionList = new XTalraRiaActionList(m_XAccess);
            foreach (KeyValuePair<DalvoVio.TalraRiaKeyPress, TalraRiaActionList> keyValPair in talraRiaProfile)
            {
                xProfile.AppendChild(xActionList.makeActionList(keyValPair.Value));
            }
            m_XAccess.DocumentElement.AppendChild(xProfile);
            if (SaeveAfterAction) m_XAccess.Save();
            return true;
        }

        public bool Remove(TalraRiaProfile talraRiaProfile, bool SaeveAfterAction = true)
        {
            XmlNode xProfile = GetXmlNode(m_XAccess, talraRiaProfile);
            if (xProfile == null)
            {
                return false;
            }
            xProfile.ParentNode.RemoveChild(xProfile);
            if (SaeveAfterAction) m_XAccess.Save();
            return true;
        }

        /// <summary>
        /// Lit tous les profils, ranges par nom de processus. Les actions de l'ancienne structure,
        /// directement sous le profil, deviennent des listes. Faux si le fichier n'a pas de racine.
        /// </summary>
        public bool readProfiles(Dictionary<string, TalraRiaProfile> profiles)
        {
            if (m_XAccess.DocumentElement == null)
            {
                return false;
            }
            XTalraRiaActionList xActionList = new XTalraRiaActionList(m_XAccess);
            foreach (XmlNode xNode in m_XAccess.DocumentElement.ChildNodes)
            {
                XmlElement xProfile = xNode as XmlElement;
                if (xProfile == null || xProfile.Name != xmlProfile)
                {
                    continue;
                }
                TalraRiaProfile profile = new TalraRiaProfile(xProfile.GetAttribute(xmlProfile_Name), xProfile.GetAttribute(xmlProfile_ProcessName));
                int.TryParse(xProfile.GetAttribute(xmlProfile_RotorSensiblity), out profile.RotorSensiblity);
                foreach (XmlNode xChild in xProfile.ChildNodes)
                {
                    TalraRiaActionList actionList = null;
                    if (xChild.Name == XTalraRiaActionList.xmlActionList)
                        actionList = xActionList.readActionList(xChild);
                    else if (xChild.Name == XTalraRiaAction.xmlAction)
                        actionList = xActionList.readAndConvertAction(xChild);
                    if (actionList != null)
                    {
                        profile[actionList.talraRiaKey] = actionList;
                    }
                }
                profiles[profile.ProcessName] = profile;
            }
            return true;
        }

        /// <summary>
        /// Le noeud du profil de meme nom de processus, null s'il n'y en a pas
        /// </summary>
        public static XmlNode GetXmlNode(XAccess xAccess, TalraRiaProfile talraRiaProfile)
        {
            foreach (XmlNode xNode in xAccess.DocumentElement.ChildNodes)
            {
                XmlElement xProfile = xNode as XmlElement;
                if (xProfile != null && xProfile.Name == xmlProfile && xProfile.GetAttribute(xmlProfile_ProcessName) == talraRiaProfile.ProcessName)
                {
                    return xProfile;
                }
            }
            return null;
        }
    }
}
