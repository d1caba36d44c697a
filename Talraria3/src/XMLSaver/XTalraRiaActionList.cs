using System.Xml;

using DalvoVio;

namespace Talraria3.XMLSaver
{
    /// <summary>
    /// Une liste d'actions dans le profil : &lt;ActionList&gt; avec l'entete Name, KeyPress,
    /// IsLongPress puis ses &lt;Action&gt; dans l'ordre
    /// </summary>
    public class XTalraRiaActionList
    {
        public static string xmlActionList = "ActionList";

        private XAccess m_XAccess;

        public XTalraRiaActionList(XAccess p_XmlDocument)
        {
            m_XAccess = p_XmlDocument;
        }

        public XAccess XAccess
        {
            get { return m_XAccess; }
        }

        public bool Add(TalraRiaProfile talraRiaProfile, TalraRiaActionList talraRiaActionList, bool SaeveAfterAction = true)
        {
            // False when the profile has no node in the document. In that case nothing is appended
            // or saved.
            XmlNode xProfile = XTalraRiaProfile.GetXmlNode(m_XAccess, talraRiaProfile);
            if (xProfile == null)
            {
                return false;
            }
            xProfile.AppendChild(makeActionList(talraRiaActionList));
            // With false the change stays only in memory until Save is called.
            if (SaeveAfterAction) m_XAccess.Save();
            return true;
        }

        /// <summary>
        /// Retire du profil la liste de la meme touche
        /// </summary>
        public bool Remove(TalraRiaProfile talraRiaProfile, TalraRiaActionList talraRiaActionList, bool SaeveAfterAction = true)
        {
            // The list is looked up by its key, not by its name.
            XmlNode xActionList = XTalraRiaAction.findChild(XTalraRiaProfile.GetXmlNode(m_XAccess, talraRiaProfile), xmlActionList, talraRiaActionList.talraRiaKey);
            if (xActionList == null)
            {
                return false;
            }
            xActionList.ParentNode.RemoveChild(xActionList);
            if (SaeveAfterAction) m_XAccess.Save();
            return true;
        }

        internal XmlElement makeActionList(TalraRiaActionList talraRiaActionList)
        {
            // The header comes first, then the actions in list order. readActionList reads actions
            // from the node after the last header node.
            XmlElement xActionList = m_XAccess.CreateElement(xmlActionList);
            XTalraRiaAction.appendHeader(m_XAccess, xActionList, talraRiaActionList.Name, talraRiaActionList.talraRiaKey);
            foreach (TalraRiaAction action in talraRiaActionList)
            {
                // Only keyboard, mouse and pause actions can be written. Any other action type
                // fails at the pause cast.
                if (action is TalraRiaKeyBoardAction)
                    xActionList.AppendChild(new XTalraRiaKeyBoardAction(m_XAccess).makeKeyBoardAction((TalraRiaKeyBoardAction)action));
                else if (action is TalraRiaMouseAction)
                    xActionList.AppendChild(new XTalraRiaMouseAction(m_XAccess).makeMouseAction((TalraRiaMouseAction)action));
                else
                    xActionList.AppendChild(new XTalraRiaPauseAction(m_XAccess).makePauseAction((TalraRiaPauseAction)action));
            }
            return xActionList;
        }

        /// <summary>
        /// Lit une liste; les actions illisibles sont laissees de cote. Null si l'entete est mal formee.
        /// </summary>
        internal TalraRiaActionList readActionList(XmlNode xActionList)
        {
            XmlNode xLastHeader;
            // xLastHeader is the last header node, and actions are read from its next sibling on.
            TalraRiaActionList talraRiaActionList = newActionList(xActionList, out xLastHeader);
            if (talraRiaActionList == null)
            {
                return null;
            }
            for (XmlNode xAction = xLastHeader.NextSibling; xAction != null; xAction = xAction.NextSibling)
            {
                TalraRiaAction action = readAction(xAction);
                // Unreadable children are skipped, so a list can load with fewer actions than were
                // saved, or with none.
                if (action != null)
                {
                    talraRiaActionList.Add(action);
                }
            }
            return talraRiaActionList;
        }

        private TalraRiaAction readAction(XmlNode xAction)
        {
            string name;
            TalraRiaKeyPress keyPress;
            // Only Action elements count. Any other sibling gives null and is skipped.
            if (xAction.Name != XTalraRiaAction.xmlAction)
            {
                return null;
            }
            XmlNode xLastHeader = XTalraRiaAction.readHeader(xAction, out name, out keyPress);
            if (xLastHeader == null)
            {
                return null;
            }
            string type = ((XmlElement)xAction).GetAttribute(XTalraRiaAction.xmlAction_Type);
            TalraRiaAction action;
            if (type == XTalraRiaAction.xmlActionType_KeyBoard)
                action = new XTalraRiaKeyBoardAction(m_XAccess).readKeyBoardAction(xLastHeader, new TalraRiaKeyBoardAction(name));
            else if (type == XTalraRiaAction.xmlActionType_Mouse)
                action = new XTalraRiaMouseAction(m_XAccess).readMouseAction(xLastHeader, new TalraRiaMouseAction(name));
            else if (type == XTalraRiaAction.xmlActionType_Pause)
                action = new XTalraRiaPauseAction(m_XAccess).readPauseAction(xLastHeader, new TalraRiaPauseAction(name));
            else
                return null;
            // Each action takes the key from its own header, not from the list's header.
            if (action != null)
            {
                action.talraRiaKey = keyPress;
            }
            return action;
        }

        /// <summary>
        /// Ancienne structure : une action directement sous le profil devient une liste
        /// </summary>
        internal TalraRiaActionList readAndConvertAction(XmlNode xAction)
        {
            // In the old layout the action's header gives the new list its name and key. The
            // type-specific reader then adds the action to the list.
            XmlNode xLastHeader;
            TalraRiaActionList talraRiaActionList = newActionList(xAction, out xLastHeader);
            if (talraRiaActionList == null)
            {
                return null;
            }
            string type = ((XmlElement)xAction).GetAttribute(XTalraRiaAction.xmlAction_Type);
            if (type == XTalraRiaAction.xmlActionType_KeyBoard)
                return new XTalraRiaKeyBoardAction(m_XAccess).readAndConvertKeyBoardAction(xLastHeader, talraRiaActionList);
            if (type == XTalraRiaAction.xmlActionType_Mouse)
                return new XTalraRiaMouseAction(m_XAccess).readAndConvertMouseAction(xLastHeader, talraRiaActionList);
            if (type == XTalraRiaAction.xmlActionType_Pause)
                return new XTalraRiaPauseAction(m_XAccess).readAndConvertPauseAction(xLastHeader, talraRiaActionList);
            // An unknown type drops the whole entry.
            return null;
        }
    

        /// <summary>
        /// Une liste vide du nom et de la touche de l'entete de l'element, null si l'entete est mal formee
        /// </summary>
        private static TalraRiaActionList newActionList(XmlNode xElement, out XmlNode xLastHeader)
        {
            string name;
            TalraRiaKeyPress keyPress;
            xLastHeader = XTalraRiaAction.readHeader(xElement, out name, out keyPress);
            if (xLastHeader == null)
            {
                return null;
            }
            TalraRiaActionList talraRiaActionList = new TalraRiaActionList();
            talraRiaActionList.Name = name;
            talraRiaActionList.talraRiaKey = keyPress;
            return talraRiaActionList;
        }
    }
}
