using System;

namespace Talraria3.WinHook
{
    /// <summary>
    /// Reglage du volume, cree une fois avec la fenetre de l'application (singleton)
    /// </summary>
    public class AudioVolume
    {
        private static AudioVolume m_Instance;
        private AudioVolume()
        {
        }

        public static AudioVolume Instance(IntPtr handle)
        {
            if (m_Instance == null)
            {
                m_Instance = new AudioVolume();
            }
            return m_Instance;
        }
    }
}
