/*
 * Pairs a display string with a TalraRiaKeyPress so that a ComboBox can bind to DisplayMember and
 * ValueMember. The filled constructors take the pair directly or copy it from a TalraRiaAction or
 * a TalraRiaActionList. Each of them builds a new TalraRiaKeyPress from the source key instead of
 * storing the source's instance. The empty constructor leaves both members null until the setters
 * are used.
 */
using System.Windows.Forms;

namespace Talraria3
{
    /// <summary>
    /// An object to require ComboBox with an interface done for DisplayMember and ValueMember
    /// </summary>
    public class DisplayAction
    {
        // --- Atribut -----
        private string m_DisplayMember;
        private DalvoVio.TalraRiaKeyPress m_ValueMember;

        // --------- Get et Set ---------
        public string DisplayMember
        {
            get { return m_DisplayMember; }
            set { m_DisplayMember = value; }
        }

        public DalvoVio.TalraRiaKeyPress ValueMember
        {
            get { return m_ValueMember; }
            set { m_ValueMember = value; }
        }

        // ---- Constructeur -----
        public DisplayAction()
        {
        }

        public DisplayAction(DalvoVio.TalraRiaKeyPress p_ValueMember, string p_DisplayMember)
        {
            m_ValueMember = new DalvoVio.TalraRiaKeyPress(p_ValueMember);
            m_DisplayMember = p_DisplayMember;
        }

        /// <summary>
        /// Takes the action's DisplayMember, which is its Name or, when the Name is empty, its
        /// AssignmentToString text.
        /// </summary>
        public DisplayAction(TalraRiaAction action)
        {
            m_ValueMember = new DalvoVio.TalraRiaKeyPress(action.ValueMember);
            m_DisplayMember = action.DisplayMember;
        }

        public DisplayAction(TalraRiaActionList actionList)
        {
            m_ValueMember = new DalvoVio.TalraRiaKeyPress(actionList.ValueMember);
            m_DisplayMember = actionList.DisplayMember;
        }
    }
}
