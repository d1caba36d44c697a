using System;
using System.Threading;

namespace Talraria3
{
    /// <summary>
    /// Attend Timeout avant l'action suivante
    /// </summary>
    public class TalraRiaPauseAction : TalraRiaAction
    {
        public TimeSpan Timeout = TimeSpan.FromMilliseconds(500);

        public TalraRiaPauseAction(string name)
            : base(name)
        {
        }

        public override string AssignmentToString()
        {
            return string.Format(TalraRiaActionGlobalisator.TranslateString(this, "AssignmentToString"), Timeout.TotalMilliseconds);
        }

        public override void execut()
        {
            // Blocks the thread running the list for the whole Timeout. A negative value other
            // than -1 ms makes Thread.Sleep throw.
            Thread.Sleep(Timeout);
        }
    }
}
