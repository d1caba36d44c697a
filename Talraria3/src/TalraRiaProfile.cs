using System.Collections.Generic;

using DalvoVio;

namespace Talraria3
{
    /// <summary>
    /// Le profil d'un programme : pour chaque touche TalraRia, la liste d'actions a executer
    /// </summary>
    public class TalraRiaProfile : Dictionary<TalraRiaKeyPress, TalraRiaActionList>
    {
        /// <summary>
        /// Nom de processus du profil par defaut, utilise quand le programme n'a pas de profil
        /// </summary>
        public static string NoProcessName = "Default";

        private string m_Name;
        private string m_ProcessName;
        public int RotorSensiblity = 1;

        public TalraRiaProfile(string name, string processName)
            : base(TalraRiaKeyPress.IEqualityComparer)
        {
            m_Name = name;
            m_ProcessName = processName;
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public string ProcessName
        {
            get { return m_ProcessName; }
            set { m_ProcessName = value; }
        }

        public DisplayProfile ToDisplayProfile()
        {
            return new DisplayProfile(this);
        }

        public override string ToString()
        {
            return m_Name;
        }
    }

    /// <summary>
    /// Un profil dans une ComboBox : DisplayMember son nom, ValueMember son nom de processus
    /// </summary>
    public class DisplayProfile
    {
        private readonly string m_DisplayMember;
        private readonly string m_ValueMember;

        public DisplayProfile(TalraRiaProfile profile)
        {
            m_DisplayMember = profile.Name;
            m_ValueMember = profile.ProcessName;
        }

        public string DisplayMember
        {
            get { return m_DisplayMember; }
        }

        public string ValueMember
        {
            get { return m_ValueMember; }
        }

        public override bool Equals(object obj)
        {
            DisplayProfile other = obj as DisplayProfile;
            return other != null && other.ValueMember == m_ValueMember;
        }

        public override int GetHashCode()
        {
            return m_ValueMember == null ? 0 : m_ValueMember.GetHashCode();
        }

        public override string ToString()
        {
            return m_DisplayMember;
        }
    }

    public class Commun
    {
        /// <summary>
        /// Le profil d'un element de liste (DisplayProfile ou profil), null si ce n'en est pas un
        /// </summary>
        public static TalraRiaProfile getProfileFromListBoxItem(object item, Dictionary<string, TalraRiaProfile> profiles)
        {
            DisplayProfile displayProfile = item as DisplayProfile;
            if (displayProfile != null)
            {
                TalraRiaProfile profile;
                return profiles.TryGetValue(displayProfile.ValueMember, out profile) ? profile : null;
            }
            return item as TalraRiaProfile;
        }
    }
}
