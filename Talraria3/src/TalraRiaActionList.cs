using System.Collections.Generic;

using DalvoVio;

namespace Talraria3
{
    /// <summary>
    /// Les actions executees, dans l'ordre, pour une touche TalraRia
    /// </summary>
    public class TalraRiaActionList : List<TalraRiaAction>, ITalraRiaAction
    {
        private string m_Name = string.Empty;
        public TalraRiaKeyPress talraRiaKey = new TalraRiaKeyPress();

        public TalraRiaActionList()
        {
        }

        /// <summary>
        /// The single action gives the new list its name and its own copy of the key.
        /// </summary>
        public TalraRiaActionList(TalraRiaAction action)
        {
            Add(action);
            m_Name = action.Name;
            talraRiaKey = new TalraRiaKeyPress(action.talraRiaKey);
        }

        /// <summary>
        /// Copie : une nouvelle liste des memes actions
        /// </summary>
        public TalraRiaActionList(TalraRiaActionList model)
            : base(model)
        {
            // base(model) puts the same action objects in the new list, not copies of them. The
            // key is a new object, so changing it leaves the model's key as it was.
            m_Name = model.Name;
            talraRiaKey = new TalraRiaKeyPress(model.talraRiaKey);
        }

        public static TalraRiaActionList makeNewFromModel(TalraRiaActionList model)
        {
            return new TalraRiaActionList(model);
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public TalraRiaKeyPress ValueMember
        {
            get { return talraRiaKey; }
        }

        public string DisplayMember
        {
            get { return talraRiaKey.ToString() + " : " + m_Name; }
        }

        public DisplayActionList ToDisplayActionList()
        {
            return new DisplayActionList(this);
        }

        /// <summary>
        /// Ce que font les actions de la liste, l'une apres l'autre
        /// </summary>
        public string AssignmentToString()
        {
            List<string> assignments = new List<string>();
            foreach (TalraRiaAction action in this)
            {
                assignments.Add(action.AssignmentToString());
            }
            // An empty list gives an empty string.
            return string.Join(", ", assignments.ToArray());
        }

        public string AssignementWithActionToString()
        {
            return talraRiaKey.ToString() + " : " + AssignmentToString();
        }

        public override string ToString()
        {
            return m_Name + " (" + talraRiaKey.ToString() + ")";
        }

        /// <summary>
        /// Actions run in list order on the calling thread. Pauses and key hold times block that
        /// thread until the last action ends.
        /// </summary>
        public void execut()
        {
            foreach (TalraRiaAction action in this)
            {
                action.execut();
            }
        }
    }
}
