using System;
using System.Xml;

using DalvoVio;

namespace Talraria3.XMLSaver
{
    /// <summary>
    /// Base des X classes d'actions : l'entete commune d'une action
    /// &lt;Action Type="..."&gt;&lt;Name/&gt;&lt;KeyPress/&gt;&lt;IsLongPress/&gt; suivie des elements du type.
    /// Le lecteur du type recoit le dernier noeud de l'entete (IsLongPress).
    /// </summary>
    internal class XTalraRiaAction
    {
        public static string xmlAction = "Action";
        public static string xmlAction_Type = "Type";
        public static string xmlAction_Name = "Name";
        public static string xmlAction_KeyPress = "KeyPress";
        public static string xmlAction_IsLongPress = "IsLongPress";
        public static string xmlActionType_KeyBoard = "KeyBoard";
        public static string xmlActionType_Mouse = "Mouse";
        public static string xmlActionType_Pause = "Pause";

        protected XAccess m_XAccess;

        public XTalraRiaAction(XAccess p_XmlDocument)
        {
            m_XAccess = p_XmlDocument;
        }

        /// <summary>
        /// Vrai si une action de la meme touche est deja directement sous le profil
        /// </summary>
        internal bool IsActionExist(TalraRiaProfile talraRiaProfile, TalraRiaAction talraRiaAction)
        {
            return findChild(XTalraRiaProfile.GetXmlNode(m_XAccess, talraRiaProfile), xmlAction, talraRiaAction.talraRiaKey) != null;
        }

        /// <summary>
        /// Le premier element de ce nom sous le profil dont l'entete porte cette touche, null s'il n'y en a pas
        /// </summary>
        internal static XmlNode findChild(XmlNode xProfile, string elementName, TalraRiaKeyPress talraRiaKey)
        {
            if (xProfile == null)
            {
                return null;
            }
            foreach (XmlNode xNode in xProfile.ChildNodes)
            {
                string name;
                TalraRiaKeyPress keyPress;
                if (xNode.Name == elementName && readHeader(xNode, out name, out keyPress) != null && keyPress == talraRiaKey)
                {
                    return xNode;
                }
            }
            return null;
        }

        internal XmlElement makeActionElement(TalraRiaAction talraRiaAction)
        {
            XmlElement xAction = m_XAccess.CreateElement(xmlAction);
            string type = xmlActionType_Pause;
            if (talraRiaAction is TalraRiaKeyBoardAction) type = xmlActionType_KeyBoard;
            if (talraRiaAction is TalraRiaMouseAction) type = xmlActionType_Mouse;
            xAction.SetAttribute(xmlAction_Type, type);
            appendHeader(m_XAccess, xAction, talraRiaAction.Name, talraRiaAction.talraRiaKey);
            return xAction;
        }

        /// <summary>
        /// Ajoute Name, KeyPress et IsLongPress a l'element
        /// </summary>
        internal static void appendHeader(XAccess xAccess, XmlElement xElement, string name, TalraRiaKeyPress keyPress)
        {
            appendText(xAccess, xElement, xmlAction_Name, name);
            appendText(xAccess, xElement, xmlAction_KeyPress, keyPress.TalraRiakey.ToString());
            appendText(xAccess, xElement, xmlAction_IsLongPress, keyPress.IsLongPress.ToString());
        }

        private static void appendText(XAccess xAccess, XmlElement xElement, string name, string text)
        {
            XmlElement xChild = xAccess.CreateElement(name);
            xChild.AppendChild(xAccess.CreateTextNode(text));
            xElement.AppendChild(xChild);
        }

        /// <summary>
        /// Lit l'entete Name, KeyPress, IsLongPress; retourne son dernier noeud, null si elle est mal formee
        /// </summary>
        internal static XmlNode readHeader(XmlNode xElement, out string name, out TalraRiaKeyPress keyPress)
        {
            name = string.Empty;
            keyPress = null;
            XmlNode xName = xElement.FirstChild;
            if (xName == null || xName.Name != xmlAction_Name)
            {
                Console.WriteLine("Error XTalraRiaAction.readHeader : {0} has no {1}", xElement.Name, xmlAction_Name);
                return null;
            }
            XmlNode xKeyPress = xName.NextSibling;
            XmlNode xIsLongPress = xKeyPress == null ? null : xKeyPress.NextSibling;
            uint key;
            bool isLongPress;
            if (xKeyPress == null || xKeyPress.Name != xmlAction_KeyPress || !uint.TryParse(xKeyPress.InnerText, out key)
                || xIsLongPress == null || xIsLongPress.Name != xmlAction_IsLongPress || !bool.TryParse(xIsLongPress.InnerText, out isLongPress))
            {
                Console.WriteLine("Error XTalraRiaAction.readHeader : bad key in {0} \"{1}\"", xElement.Name, xName.InnerText);
                return null;
            }
            name = xName.InnerText;
            keyPress = new TalraRiaKeyPress(key);
            keyPress.IsLongPress = isLongPress;
            return xIsLongPress;
        }
    }
}
