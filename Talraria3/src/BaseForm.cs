using System.Windows.Forms;

using NorsaFen;

namespace Talraria3
{
    /// <summary>
    /// Base des fenetres : traduction par NorsaFen et noms accessibles
    /// </summary>
    public class BaseForm : Form
    {
        /// <summary>
        /// Traduit le titre et les controles de la fenetre ("[Form].[Control].Text")
        /// </summary>
        public static void Translate(Form form)
        {
            WinFormGlobalizator.TranslateForm(Application.ProductName, Application.CurrentCulture, form);
        }

        public void Translate()
        {
            Translate(this);
        }

        public void BaseOnLoad()
        {
            AccessibilityComponent(this);
        }

        /// <summary>
        /// Le texte "Message.[Form].[key]" de la langue courante
        /// </summary>
        public static string TranslateString(Form form, string key)
        {
            return WinFormGlobalizator.GetMessageString(Application.ProductName, Application.CurrentCulture, form, key);
        }

        /// <summary>
        /// Donne a chaque controle sans nom accessible son texte comme nom
        /// </summary>
        public static void AccessibilityComponent(Form form)
        {
            setAccessibleName(form.Controls);
        }

        private static void setAccessibleName(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                if (string.IsNullOrEmpty(control.AccessibleName) && !string.IsNullOrEmpty(control.Text))
                {
                    control.AccessibleName = control.Text.Replace("&", string.Empty);
                }
                setAccessibleName(control.Controls);
            }
        }

        public static void SetAccessibleNameToTexBox(TextBox textBox, Label label)
        {
            textBox.AccessibleName = label.Text.Replace("&", string.Empty);
        }
    }
}
