namespace DalvoVio
{
    /// <summary>
    /// Un rapport HID : le tampon d'octets et le peripherique auquel il appartient
    /// </summary>
    public abstract class Report
    {
        private byte[] m_arrBuffer = new byte[0];
        private readonly HIDDevice m_oDevice;

        public Report(HIDDevice oDev)
        {
            m_oDevice = oDev;
        }

        protected void SetBuffer(byte[] arrBytes)
        {
            m_arrBuffer = arrBytes;
        }

        public HIDDevice HIDDevice { get { return m_oDevice; } }

        public byte[] Buffer { get { return m_arrBuffer; } }

        public int BufferLength { get { return m_arrBuffer.Length; } }
    }

    /// <summary>
    /// Rapport a envoyer : son tampon a la longueur des rapports de sortie du peripherique,
    /// vide quand il n'y a pas de peripherique.
    /// </summary>
    public abstract class OutputReport : Report
    {
        public OutputReport(HIDDevice oDev) : base(oDev)
        {
            SetBuffer(new byte[oDev == null ? 0 : oDev.OutputLength]);
        }
    }
}
