/*
 * Holds the same binding pair as DisplayAction: a display string and a TalraRiaKeyPress for a
 * ComboBox's DisplayMember and ValueMember. It is built only from a raw pair or from a
 * TalraRiaActionList. Both filled constructors build a new TalraRiaKeyPress from the given key.
 * The empty constructor leaves both members null.
 */
using System.Windows.Forms;

namespace Talraria3
{
    /// <summary>
    /// An object to require ComboBox with an interface done for DisplayMember and ValueMember
    /// </summary>
    public class DisplayActionList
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
        public DisplayActionList()
        {
        }

        public DisplayActionList(DalvoVio.TalraRiaKeyPress p_ValueMember, string p_DisplayMember)
        {
            m_ValueMember = new DalvoVio.TalraRiaKeyPress(p_ValueMember);
            m_DisplayMember = p_DisplayMember;
        }

        public DisplayActionList(TalraRiaActionList actionList)
        {
            m_ValueMember = new DalvoVio.TalraRiaKeyPress(actionList.ValueMember);
            m_DisplayMember = actionList.DisplayMember;
        }
    }
}
