using System;

namespace DalvoVio
{
    public class CompleteTalraRiaKeySequenceEventArgs : EventArgs
    {
        public readonly TalraRiaKeyPress p_talraRiaKeyPress;
        public readonly uint p_countPress;
        public TalraRiaKeyPress TalraRiaKeyPress { get { return p_talraRiaKeyPress; } }
        public CompleteTalraRiaKeySequenceEventArgs(TalraRiaKeyPress talraRiaKeyPress)
        {
            this.p_talraRiaKeyPress = talraRiaKeyPress;
        }
        public CompleteTalraRiaKeySequenceEventArgs(CompleteTalraRiaKeySequenceEventArgs args)
        {
            // Wraps a new TalraRiaKeyPress built from the source's, so the two arguments do not
            // share one instance.
            this.p_talraRiaKeyPress = new TalraRiaKeyPress(args.TalraRiaKeyPress);
        }
    }
}
