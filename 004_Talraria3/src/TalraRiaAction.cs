using System.Windows.Forms;


namespace Talraria3
{
    /// <summary>
    /// A displayable and executable action: the assignment text, the assignment with its action,
    /// and execution.
    /// </summary>
    internal interface ITalraRiaAction
    {
        string AssignmentToString();
        string AssignementWithActionToString();

        void execut();
    }

    /// <summary>
    /// This enum shares its name with System.Windows.Forms.MouseButtons, which is imported here;
    /// inside this namespace the name resolves to this enum.
    /// </summary>
    public enum MouseButtons
    {
        None,
        Left,
        Right,
        DoubleLeft,
        DoubleRight
    }
}
