/*
 * Declares an empty internal class with only a parameterless constructor.
 */
using System.Resources;
using System.Windows.Forms;

using System.Runtime;
using System.Runtime.Remoting;

namespace NorsaFen
{
	class MenuBase
	{
		public MenuBase()
		{
		}
	}
}
