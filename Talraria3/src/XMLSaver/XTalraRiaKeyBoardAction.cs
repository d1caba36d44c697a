/*
 * Writes keyboard actions into a profile's XML and reads them back. Add checks for a duplicate,
 * builds the element with makeKeyBoardAction, appends it under the profile node that
 * XTalraRiaProfile.GetXmlNode returns, and can save the file. The written layout is lstEvent,
 * holding one KeysSequence per sequence; each KeysSequence starts with PressKeysDuring and is
 * followed by one Keys element per key, and a sequenceTime element comes after lstEvent.
 * readKeyBoardAction fills one TalraRiaKeyBoardAction from lstEvent. readAndConvertKeyBoardAction
 * instead makes a single-sequence action for each KeysSequence inside a TalraRiaActionList. Both
 * readers log bad nodes to the console and skip them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

namespace Talraria3.XMLSaver
{
    /// <summary>
    /// Every node is created through m_XAccess, so it belongs to the same XmlDocument it is
    /// appended to, which AppendChild requires.
    /// </summary>
    class XTalraRiaKeyBoardAction : XTalraRiaAction
    {
        /// <summary>
        /// These element names are shared by the writer and both readers. Changing one changes both
        /// what is written and what is expected on read, so files written with the old name no
        /// longer match.
        /// </summary>
        public static string xmlKeyBoardAction_lstEvent = "lstEvent";
        public static string xmlKeyBoardAction_KeysSequence = "KeysSequence";
        public static string xmlKeyBoardAction_Keys = "Keys";
        public static string xmlKeyBoardAction_PressKeysDuring = "PressKeysDuring";

        public XTalraRiaKeyBoardAction(XAccess p_XmlDocument)
            :
                base(p_XmlDocument)
        {
        }

        // ---- Function -----------

        public bool Add(TalraRiaProfile talraRiaProfile, TalraRiaKeyBoardAction talraRiaKeyBoardAction, bool SaeveAfterAction = true)
        {
            // A duplicate, as judged by IsActionExist for this profile and action, is only logged.
            // Nothing is appended and the result is false.
            if (IsActionExist(talraRiaProfile, talraRiaKeyBoardAction))
            {
                Console.WriteLine(
                   "Error XTalraRiaKeyBoardAction.Add : Action ever exist (ProcessName => {0}, KeyPress => {1}, IsLongPress => {2}"
                                            , talraRiaProfile.ProcessName, talraRiaKeyBoardAction.talraRiaKey, talraRiaKeyBoardAction.talraRiaKey.IsLongPress);

                return false;
            }

            // The whole subtree is built while detached and then appended under the profile node
            // in one step, so the document changes only after the build has finished.
            XmlElement ActionElement = makeKeyBoardAction(talraRiaKeyBoardAction);

            // defination de l'uid de la racine
            XmlNode nextNode = XTalraRiaProfile.GetXmlNode(m_XAccess, talraRiaProfile);

            // ajout de l'element dans la racine
            nextNode.AppendChild(ActionElement);

            // mise a jour du fichier
            if (SaeveAfterAction == true) m_XAccess.Save();

            // When SaeveAfterAction is false, the change stays in memory until m_XAccess.Save is
            // called. This lets a caller add several actions and write the file once.
            return true;
        }

        // -------------------
        internal XmlElement makeKeyBoardAction(TalraRiaKeyBoardAction talraRiaKeyBoardAction)
        {
            // The inherited makeActionElement creates the common action element, and the
            // keyboard-specific children are appended to it. The readers expect the node they
            // receive as xActionNode to be the sibling directly before lstEvent.
            XmlElement ActionElement = makeActionElement(talraRiaKeyBoardAction);

            XmlElement lstEvent = m_XAccess.CreateElement(xmlKeyBoardAction_lstEvent);

            // One KeysConverter is reused for every key. It turns each Keys value into its text
            // name, for example Keys.A into "A", and the readers turn that text back with
            // ConvertFromString.
            KeysConverter kc = new KeysConverter();

            foreach (KeysSequence keysSequence in talraRiaKeyBoardAction.lstEvent)
            {
                XmlElement KeysSequenceElement = m_XAccess.CreateElement(xmlKeyBoardAction_KeysSequence);

                XmlElement talraRiaKeysDuring = m_XAccess.CreateElement(xmlKeyBoardAction_PressKeysDuring);
                // The duration comes first inside each KeysSequence because the readers take the
                // first child as PressKeysDuring and treat every later sibling as a Keys element.
                // For example, a sequence with duration 50 and keys A then B is written as
                // PressKeysDuring 50, Keys A, Keys B.
                XmlText keysDuringText = m_XAccess.CreateTextNode(keysSequence.PressKeysDuring.ToString());

                talraRiaKeysDuring.AppendChild(keysDuringText);
                KeysSequenceElement.AppendChild(talraRiaKeysDuring);

                // Key order is kept as written, and the readers rebuild lstKeys in the same
                // document order.
                foreach (Keys key in keysSequence.lstKeys)
                {
                    XmlElement talraRiakey = m_XAccess.CreateElement(xmlKeyBoardAction_Keys);
                    XmlText keyText = m_XAccess.CreateTextNode(kc.ConvertToString(key));

                    talraRiakey.AppendChild(keyText);
                    KeysSequenceElement.AppendChild(talraRiakey);
                }

                lstEvent.AppendChild(KeysSequenceElement);
            }

            ActionElement.AppendChild(lstEvent);

            // sequenceTime is written after lstEvent as another child of the action element, using
            // the value's ToString text.
            XmlElement sequenceTime = m_XAccess.CreateElement("sequenceTime");
            XmlText sequenceTimeText = m_XAccess.CreateTextNode(talraRiaKeyBoardAction.sequenceTime.ToString());
            sequenceTime.AppendChild(sequenceTimeText);
            ActionElement.AppendChild(sequenceTime);

            return ActionElement;
        }

        // -------------------
        internal TalraRiaKeyBoardAction readKeyBoardAction(XmlNode xActionNode, TalraRiaKeyBoardAction newTalraRiaKeyBoardAction)
        {
            // on definir le noeud xKeyBoardActionNode_lstEvent

            XmlNode xKeyBoardActionNode_lstEvent = xActionNode.NextSibling;

            // on verifi le noeud de lstEvent
            if (xKeyBoardActionNode_lstEvent.NodeType != XmlNodeType.Element)
            {
                // lstEvent is taken as the sibling right after xActionNode. If that node is not an
                // element, for example a comment node, the whole read fails.
                Console.WriteLine(
                "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_lstEvent.NodeType => {0}"
                                      , xKeyBoardActionNode_lstEvent.NodeType);

                // Returning null signals a failed read. The empty-lstEvent case below instead
                // returns the action unchanged.
                newTalraRiaKeyBoardAction = null;
                return newTalraRiaKeyBoardAction;
            }

            // A sibling with the wrong name also fails the whole read with null.
            if (xKeyBoardActionNode_lstEvent.Name != xmlKeyBoardAction_lstEvent)
            {
                Console.WriteLine(
                "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_lstEvent.Name => {0}"
                                      , xKeyBoardActionNode_lstEvent.Name);

                newTalraRiaKeyBoardAction = null;
                return newTalraRiaKeyBoardAction;
            }

            // An empty lstEvent is valid: the action is returned with whatever sequences it
            // already held.
            if (xKeyBoardActionNode_lstEvent.HasChildNodes == false)
            {
                // nous navon pas de KeySequence dans notre action
                return newTalraRiaKeyBoardAction;
            }


            // declaration ey initialisation des variabes temporaire
            KeysConverter kc = new KeysConverter();

            // Each child of lstEvent should be one KeysSequence. A child that fails any check is
            // logged and skipped, and reading goes on with the next sibling.
            for (XmlNode xKeyBoardActionNode_KeySequence = xKeyBoardActionNode_lstEvent.FirstChild; xKeyBoardActionNode_KeySequence != null; xKeyBoardActionNode_KeySequence = xKeyBoardActionNode_KeySequence.NextSibling)
            {
                // on definir le noeud xKeyBoardActionNode_xPressKeysDuring
                XmlNode xKeyBoardActionNode_xPressKeysDuring = xKeyBoardActionNode_KeySequence.FirstChild;

                // on verifi le noeud xKeyBoardActionNode_xPressKeysDuring
                if (xKeyBoardActionNode_xPressKeysDuring.NodeType != XmlNodeType.Element)
                {
                    Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_xPressKeysDuring.NodeType => {0}"
                                              , xKeyBoardActionNode_xPressKeysDuring.NodeType);

                    continue;
                }

                // The duration element must be the first child and must be named PressKeysDuring.
                // A mismatch drops the whole sequence, not only its duration.
                if (xKeyBoardActionNode_xPressKeysDuring.Name != xmlKeyBoardAction_PressKeysDuring)
                {
                    Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_xPressKeysDuring.Name => {0}"
                                              , xKeyBoardActionNode_xPressKeysDuring.Name);

                    continue;
                }

                // The duration text is parsed as a plain int, so "50" gives 50. Text such as
                // "50ms", or an empty element, makes int.Parse throw, and the sequence is skipped.
                string strPressKeysDuring = xKeyBoardActionNode_xPressKeysDuring.InnerText;
                int pressKeysDuring;
                // on verifi que le texte est en conformiter avec la meduo converter
                try
                {
                    // The parsed duration is given to the KeysSequence built below.
                    pressKeysDuring = int.Parse(strPressKeysDuring);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : strPressKeysDuring => {0}, ex.Message = {1}"
                                              , strPressKeysDuring, ex.Message);

                    continue;
                }

                // on definir le noeud xKeyBoardActionNode_KeySequence
                List<Keys> lstKeys = new List<Keys>();

                // The sequence node itself must be an element named KeysSequence that has
                // children; otherwise it is logged and skipped.
                if (xKeyBoardActionNode_KeySequence.NodeType != XmlNodeType.Element)
                {
                    Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_KeySequence.NodeType => {0}"
                                              , xKeyBoardActionNode_KeySequence.NodeType);
                    lstKeys = null;

                    continue;
                }

                if (xKeyBoardActionNode_KeySequence.Name != xmlKeyBoardAction_KeysSequence)
                {
                    Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_KeySequence.Name => {0}"
                                              , xKeyBoardActionNode_KeySequence.Name);

                    lstKeys = null;
                    continue;
                }

                if (xKeyBoardActionNode_KeySequence.HasChildNodes == false)
                {
                    xKeyBoardActionNode_KeySequence = xKeyBoardActionNode_lstEvent.NextSibling;
                    lstKeys = null;
                    continue;
                }

                // Keys are read from the siblings that follow PressKeysDuring. A sibling that is
                // not a Keys element, or whose text cannot be converted, is skipped on its own,
                // and the rest of the sequence is still kept.
                for (XmlNode xKeyBoardActionNode_Keys = xKeyBoardActionNode_xPressKeysDuring.NextSibling; xKeyBoardActionNode_Keys != null; xKeyBoardActionNode_Keys = xKeyBoardActionNode_Keys.NextSibling)
                {
                    // on verifi le noeud key
                    if (xKeyBoardActionNode_Keys.NodeType != XmlNodeType.Element)
                    {
                        Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_Keys.NodeType => {0}"
                                              , xKeyBoardActionNode_Keys.NodeType);
                        continue;
                    }

                    if (xKeyBoardActionNode_Keys.Name != xmlKeyBoardAction_Keys)
                    {
                        Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_Keys.Name => {0}"
                                              , xKeyBoardActionNode_Keys.Name);
                        continue;
                    }

                    string strKeys = xKeyBoardActionNode_Keys.InnerText;

                    Keys key;
                    try
                    {
                        // ConvertFromString reverses the ConvertToString used when writing, so "A"
                        // gives Keys.A. Text it cannot convert throws and is handled by the catch
                        // below.
                        key = (Keys)kc.ConvertFromString(strKeys);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : strKeys => {0}, ex.Message = {1}", strKeys, ex.Message);
                        continue;
                    }

                    lstKeys.Add(key);
                } // end for (Keys

                // A sequence is added even when none of its keys converted, giving an empty key
                // list with the parsed duration. Sequences are appended to the action's existing
                // lstEvent, so reading into an action that already holds sequences adds to them.
                KeysSequence tmpKeysSequence = new KeysSequence(lstKeys);
                tmpKeysSequence.PressKeysDuring = pressKeysDuring;
                newTalraRiaKeyBoardAction.lstEvent.Add(tmpKeysSequence);
            } // end for (KeyList

            // retour de la reuissite de l'operation
            return newTalraRiaKeyBoardAction;
        }

        // -------------------
        internal TalraRiaActionList readAndConvertKeyBoardAction(XmlNode xActionNode, TalraRiaActionList newTalraRiaActionList)
        {
            // on definir le noeud xKeyBoardActionNode_lstEvent

            XmlNode xKeyBoardActionNode_lstEvent = xActionNode.NextSibling;

            // on verifi le noeud de lstEvent
            if (xKeyBoardActionNode_lstEvent.NodeType != XmlNodeType.Element)
            {
                // Unlike readKeyBoardAction, a bad lstEvent node returns the given list unchanged
                // instead of null.
                Console.WriteLine(
                "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_lstEvent.NodeType => {0}"
                                      , xKeyBoardActionNode_lstEvent.NodeType);

                return newTalraRiaActionList;
            }

            if (xKeyBoardActionNode_lstEvent.Name != xmlKeyBoardAction_lstEvent)
            {
                Console.WriteLine(
                "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_lstEvent.Name => {0}"
                                      , xKeyBoardActionNode_lstEvent.Name);

                return newTalraRiaActionList;
            }

            // An empty lstEvent also returns the list unchanged. The list's Name is then left as
            // it was, because renaming happens only after the loop.
            if (xKeyBoardActionNode_lstEvent.HasChildNodes == false)
            {
                // nous navon pas de KeySequence dans notre action
                return newTalraRiaActionList;
            }


            // declaration ey initialisation des variabes temporaire
            KeysConverter kc = new KeysConverter();

            // Each KeysSequence, its PressKeysDuring first child and its Keys siblings are checked
            // by the same rules as in readKeyBoardAction. Log lines from this loop carry
            // readKeyBoardAction's name.
            for (XmlNode xKeyBoardActionNode_KeySequence = xKeyBoardActionNode_lstEvent.FirstChild; xKeyBoardActionNode_KeySequence != null; xKeyBoardActionNode_KeySequence = xKeyBoardActionNode_KeySequence.NextSibling)
            {
                // on definir le noeud xKeyBoardActionNode_xPressKeysDuring
                XmlNode xKeyBoardActionNode_xPressKeysDuring = xKeyBoardActionNode_KeySequence.FirstChild;

                // on verifi le noeud xKeyBoardActionNode_xPressKeysDuring
                if (xKeyBoardActionNode_xPressKeysDuring.NodeType != XmlNodeType.Element)
                {
                    Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_xPressKeysDuring.NodeType => {0}"
                                              , xKeyBoardActionNode_xPressKeysDuring.NodeType);

                    continue;
                }

                if (xKeyBoardActionNode_xPressKeysDuring.Name != xmlKeyBoardAction_PressKeysDuring)
                {
                    Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_xPressKeysDuring.Name => {0}"
                                              , xKeyBoardActionNode_xPressKeysDuring.Name);

                    continue;
                }

                string strPressKeysDuring = xKeyBoardActionNode_xPressKeysDuring.InnerText;
                int pressKeysDuring;
                // on verifi que le texte est en conformiter avec la meduo converter
                try
                {
                    // A parse failure skips only this sequence; the other sequences in lstEvent
                    // are still converted.
                    pressKeysDuring = int.Parse(strPressKeysDuring);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : strPressKeysDuring => {0}, ex.Message = {1}"
                                              , strPressKeysDuring, ex.Message);

                    continue;
                }

                // on definir le noeud xKeyBoardActionNode_KeySequence
                List<Keys> lstKeys = new List<Keys>();

                if (xKeyBoardActionNode_KeySequence.NodeType != XmlNodeType.Element)
                {
                    Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_KeySequence.NodeType => {0}"
                                              , xKeyBoardActionNode_KeySequence.NodeType);
                    lstKeys = null;

                    continue;
                }

                if (xKeyBoardActionNode_KeySequence.Name != xmlKeyBoardAction_KeysSequence)
                {
                    Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_KeySequence.Name => {0}"
                                              , xKeyBoardActionNode_KeySequence.Name);

                    lstKeys = null;
                    continue;
                }

                if (xKeyBoardActionNode_KeySequence.HasChildNodes == false)
                {
                    xKeyBoardActionNode_KeySequence = xKeyBoardActionNode_lstEvent.NextSibling;
                    lstKeys = null;
                    continue;
                }

                for (XmlNode xKeyBoardActionNode_Keys = xKeyBoardActionNode_xPressKeysDuring.NextSibling; xKeyBoardActionNode_Keys != null; xKeyBoardActionNode_Keys = xKeyBoardActionNode_Keys.NextSibling)
                {
                    // on verifi le noeud key
                    if (xKeyBoardActionNode_Keys.NodeType != XmlNodeType.Element)
                    {
                        Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_Keys.NodeType => {0}"
                                              , xKeyBoardActionNode_Keys.NodeType);
                        continue;
                    }

                    if (xKeyBoardActionNode_Keys.Name != xmlKeyBoardAction_Keys)
                    {
                        Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : xKeyBoardActionNode_Keys.Name => {0}"
                                              , xKeyBoardActionNode_Keys.Name);
                        continue;
                    }

                    string strKeys = xKeyBoardActionNode_Keys.InnerText;

                    Keys key;
                    try
                    {
                        key = (Keys)kc.ConvertFromString(strKeys);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(
                        "Error XTalraRiaKeyBoardAction.readKeyBoardAction : strKeys => {0}, ex.Message = {1}", strKeys, ex.Message);
                        continue;
                    }

                    lstKeys.Add(key);
                } // end for (Keys

                // Each KeysSequence becomes its own TalraRiaKeyBoardAction holding only that one
                // sequence. Its Name is set to its AssignmentToString text, so the stored name is
                // the text as computed at read time.
                KeysSequence tmpKeysSequence = new KeysSequence(lstKeys);
                tmpKeysSequence.PressKeysDuring = pressKeysDuring;
                TalraRiaKeyBoardAction tmpTalraRiaKeyBoardAction = new TalraRiaKeyBoardAction(string.Empty);
                tmpTalraRiaKeyBoardAction.lstEvent.Add(tmpKeysSequence);       
                tmpTalraRiaKeyBoardAction.Name = tmpTalraRiaKeyBoardAction.AssignmentToString();
                
                // For an lstEvent with three valid sequences, three single-sequence actions are
                // added to the list, one per sequence.
                newTalraRiaActionList.Add(tmpTalraRiaKeyBoardAction);
            } // end for (KeyList

            // retour de la reuissite de l'operation
            newTalraRiaActionList.Name = newTalraRiaActionList.AssignmentToString();
            // The list's Name was just replaced with its own AssignmentToString text, which is
            // computed only after every sequence has been added.
            return newTalraRiaActionList;
        }
    }
}
