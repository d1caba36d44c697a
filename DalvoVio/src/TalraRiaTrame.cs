using System;

namespace DalvoVio
{
    /// <summary>
    /// Une trame TalraRia : commande (Key), sous commande (SubKey) et message.
    /// Length est la longueur du message.
    /// </summary>
    public class TalraRiaTrame
    {
        public byte Key;
        public byte SubKey;
        public byte[] Message = new byte[0];
        public int Length;
        public byte debugId;

        /// <summary>
        /// Demande au clavier ses caracteristiques, il repond par les trames S (N H S T W P puis I)
        /// </summary>
        public static TalraRiaTrame createAskCharacteristicsTrame()
        {
            TalraRiaTrame trame = new TalraRiaTrame();
            trame.Key = (byte)'S';
            return trame;
        }

        /// <summary>
        /// Trame 'H' portant un rapport clavier USB de 8 octets que le clavier transmet a l'hote
        /// </summary>
        public static TalraRiaTrame createHIDKeyTrame(byte[] usbKeyMessage)
        {
            TalraRiaTrame trame = new TalraRiaTrame();
            trame.Key = (byte)'H';
            trame.Message = new byte[8];
            Array.Copy(usbKeyMessage, trame.Message, Math.Min(8, usbKeyMessage.Length));
            trame.Length = trame.Message.Length;
            return trame;
        }

        public override string ToString()
        {
            return string.Format("Trame id {0} key '{1}' subkey '{2}' length {3} message {4}",
                debugId, (char)Key, (char)SubKey, Length, BitConverter.ToString(Message));
        }
    }
}
