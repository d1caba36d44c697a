/*
 * Holds an unset FrmMain field and a constructor that does nothing.
 */
namespace Talraria3
{
    class CallActionOnTalraRiaEvent
    {
        // --- val ----
        private FrmMain frmMain;

        // ---- Constructeur -----
        public CallActionOnTalraRiaEvent()
        {

        }

    }
}
