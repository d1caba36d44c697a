/*
 * Joins a list of Keys into one string, putting the separator before each key, so an empty list
 * gives an empty string.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace DebugHelpper
{
    public class DebugList
    {
        public static string getAllElementAsString(List<Keys> list, string elementSeparator = " ")
        {
            string destinationString = string.Empty;
            if (list.Count == 0)
            {
                return string.Empty;
            }

            foreach (var item in list)
            {
                // For keys A and B with the default separator this builds " A B", with a leading
                // space.
                destinationString += elementSeparator + item.ToString();
            }
            return destinationString;
        }
        public DebugList()
        {
        }
    }
}
