/*
 * Writes and reads the pause step of a profile's action list as XML: the step's usual action
 * element plus a Timeout element holding the pause length in ticks. Add places a new pause under
 * its profile's node and can save the file at once. The read methods turn stored XML back into
 * TalraRiaPauseAction objects and drop any step whose timeout is missing or invalid. All document
 * work goes through the XAccess given to the constructor.
 */
using System;
using System.Xml;

namespace Talraria3.XMLSaver
{
    internal class XTalraRiaPauseAction : XTalraRiaAction
    {
        #region Fild

        /// <summary>
        /// Element name used both when writing and when checking the node on read.
        /// </summary>
        public static string xmlPauseAction_Timeout = "Timeout";

        #endregion

        #region Constructor

        public XTalraRiaPauseAction(XAccess p_XmlDocument)
            : base(p_XmlDocument)
        { }

        #endregion

        #region Method

        public bool Add(TalraRiaProfile talraRiaProfile, TalraRiaPauseAction talraRiaPauseAction, bool SaeveAfterAction = true)
        {
            // A pause already present for this profile is refused; false tells the caller nothing
            // was written.
            if (IsActionExist(talraRiaProfile, talraRiaPauseAction))
            {
                Console.WriteLine("Error talraRiaPauseAction.Add : Action ever exist (ProcessName => {0}, KeyPress => {1}, IsLongPress => {2}", talraRiaProfile.ProcessName, talraRiaPauseAction.talraRiaKey, talraRiaPauseAction.talraRiaKey.IsLongPress);
                return false;
            }

            XmlElement xTalraRiaPauseAction = makePauseAction(talraRiaPauseAction);
            XmlNode xTalraRiaProfile = XTalraRiaProfile.GetXmlNode(m_XAccess, talraRiaProfile);
            xTalraRiaProfile.AppendChild(xTalraRiaPauseAction);
            if (SaeveAfterAction)
                m_XAccess.Save();

            return true;
        }

        internal XmlElement makePauseAction(TalraRiaPauseAction talraRiaPauseAction)
        {
            XmlElement xTalraRiaPauseAction = makeActionElement(talraRiaPauseAction);

            XmlElement xPauseAction_Timeout = m_XAccess.CreateElement(xmlPauseAction_Timeout);
            // The timeout is stored as its Ticks count, e.g. a 1-second pause is written as
            // 10000000, which readPauseAction parses back exactly.
            XmlText xPauseAction_Timeout_Value = m_XAccess.CreateTextNode(talraRiaPauseAction.Timeout.Ticks.ToString());

            xPauseAction_Timeout.AppendChild(xPauseAction_Timeout_Value);
            xTalraRiaPauseAction.AppendChild(xPauseAction_Timeout);

            return xTalraRiaPauseAction;
        }

        internal TalraRiaPauseAction readPauseAction(XmlNode xActionNode, TalraRiaPauseAction newTalraRiaPauseAction)
        {
            // The Timeout element is expected as the next sibling of xActionNode; a missing,
            // non-element or wrongly named sibling makes the read return null.
            XmlNode xPauseAcctionNode_Timeout = xActionNode.NextSibling;
            if (xPauseAcctionNode_Timeout == null)
            {
                Console.WriteLine("Error XTalraRiaLoadFileAction.readPauseAction : xPauseAcctionNode_Timeout => null");
                newTalraRiaPauseAction = null;
                return newTalraRiaPauseAction;
            }

            if (xPauseAcctionNode_Timeout.NodeType != XmlNodeType.Element)
            {
                Console.WriteLine("Error XTalraRiaLoadFileAction.readPauseAction : xPauseAcctionNode_Timeout.NodeType => {0}", xPauseAcctionNode_Timeout.NodeType);
                newTalraRiaPauseAction = null;
                return newTalraRiaPauseAction;
            }

            if (xPauseAcctionNode_Timeout.Name != xmlPauseAction_Timeout)
            {
                Console.WriteLine("Error XTalraRiaLoadFileAction.readPauseAction : xPauseAcctionNode_Timeout.Name => {0}", xPauseAcctionNode_Timeout.Name);
                newTalraRiaPauseAction = null;
                return newTalraRiaPauseAction;
            }

            // Empty text only warns here; long.Parse then fails on it and the catch below returns
            // null.
            if (xPauseAcctionNode_Timeout.InnerText == string.Empty)
                Console.WriteLine("Warning XTalraRiaLoadFileAction.readPauseAction : xPauseAcctionNode_Timeout.InnerText => {0}", xPauseAcctionNode_Timeout.InnerText);

            string strTimeout = xPauseAcctionNode_Timeout.InnerText;
            long longTimeout = 0;
            try
            {
                longTimeout = long.Parse(strTimeout);
                // A negative count goes to the same catch as unparsable text, so only zero or more
                // is accepted; e.g. "50000000" gives a 5-second pause.
                if (longTimeout < 0)
                    throw new Exception();
            }
            catch (Exception)
            {
                Console.WriteLine("Error XTalraRiaPauseAction.readPauseAction : doubleTimeout => {0}", longTimeout);
                newTalraRiaPauseAction = null;
                return newTalraRiaPauseAction;
            }

            newTalraRiaPauseAction.Timeout = TimeSpan.FromTicks(longTimeout);

            // On success this is the same object that was passed in, now with its Timeout set.
            return newTalraRiaPauseAction;
        }

        internal TalraRiaActionList readAndConvertPauseAction(XmlNode xActionNode, TalraRiaActionList newTalraRiaActionList)
        {
            // The new pause takes the list's Name before its timeout is read.
            TalraRiaPauseAction newTalraRiaPauseAction = new TalraRiaPauseAction(newTalraRiaActionList.Name);

            // A step whose timeout failed to read is left out of the list.
            if (readPauseAction(xActionNode, newTalraRiaPauseAction) != null)
            {
                newTalraRiaActionList.Add(newTalraRiaPauseAction);
            }
            return newTalraRiaActionList;
        }

        #endregion
    }
}
