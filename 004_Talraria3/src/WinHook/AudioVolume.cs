using System;

namespace Talraria3.WinHook
{
    /// <summary>
    /// Garde la fenetre de l'application pour le reglage du volume (singleton)
    /// </summary>
    public class AudioVolume
    {
        private static AudioVolume m_Instance;
        private readonly IntPtr m_Handle;

        private AudioVolume(IntPtr handle)
        {
            m_Handle = handle;
        }

        public static AudioVolume Instance(IntPtr handle)
        {
            if (m_Instance == null)
            {
                m_Instance = new AudioVolume(handle);
            }
            return m_Instance;
        }
    }
}
