/*
 * Defines the common shape of triggered actions: an interface with text and execute methods, a
 * local MouseButtons enum, and an abstract base that stores a name and the TalraRiaKeyPress that
 * triggers the action. Subclasses supply AssignmentToString and execut. The base builds all of its
 * display text from these, so ComboBoxes and ToString show the name or, when the name is empty,
 * the assignment text.
 */
using System.Windows.Forms;


namespace Talraria3
{
    internal interface ITalraRiaAction
    {
        string AssignmentToString();
        string AssignementWithActionToString();

        void execut();
    }

    /// <summary>
    /// Inside namespace Talraria3 this enum hides System.Windows.Forms.MouseButtons, so unqualified
    /// uses in this namespace refer to these five values.
    /// </summary>
    public enum MouseButtons
    {
        None,
        Left,
        Right,
        DoubleLeft,
        DoubleRight
    }

    /// <summary>
    /// Base des actions (clavier, souris, pause) : un nom et la touche TalraRia qui les declenche
    /// </summary>
    public abstract class TalraRiaAction : ITalraRiaAction
    {
        private string m_Name;
        /// <summary>
        /// Starts as a fresh TalraRiaKeyPress, so it is not null unless it is reassigned.
        /// ValueMember returns this same instance.
        /// </summary>
        public DalvoVio.TalraRiaKeyPress talraRiaKey = new DalvoVio.TalraRiaKeyPress();

        protected TalraRiaAction(string name)
        {
            m_Name = name;
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public DalvoVio.TalraRiaKeyPress ValueMember
        {
            get { return talraRiaKey; }
        }

        /// <summary>
        /// Le nom, ou a defaut ce que fait l'action
        /// </summary>
        public string DisplayMember
        {
            get { return string.IsNullOrEmpty(m_Name) ? AssignmentToString() : m_Name; }
        }

        public abstract string AssignmentToString();

        /// <summary>
        /// Puts the key's ToString text in front of the assignment text, separated by " : ".
        /// </summary>
        public string AssignementWithActionToString()
        {
            return talraRiaKey.ToString() + " : " + AssignmentToString();
        }

        public abstract void execut();

        public override string ToString()
        {
            return DisplayMember;
        }
    }
}
