/*
 * Looks up translated text for an object and a function name through NorsaFen.ObjectGlobalizator,
 * always with the product name and the current culture. The two-argument overload passes an empty
 * local-variable name.
 */
using System.Text;
using System.Windows.Forms;

namespace Talraria3
{
    class TalraRiaActionGlobalisator
    {
        public static string TranslateString(object objt, string function)
        {
            return NorsaFen.ObjectGlobalizator.GetString(Application.ProductName, Application.CurrentCulture, objt, function, string.Empty);
        }

        public static string TranslateString(object objt, string function, string localVariable)
        {
            return NorsaFen.ObjectGlobalizator.GetString(Application.ProductName, Application.CurrentCulture, objt, function, localVariable);
        }
    }
}
