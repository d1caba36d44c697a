using System.Drawing;
using System.Resources;

namespace Talraria3.Properties
{
    /// <summary>
    /// Les ressources de Resources.resx
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // Built on first use and reused afterwards. The base name must match the embedded
                // resource name, or every lookup below fails.
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Talraria3.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Icon IconTalraria2
        {
            // A missing entry gives null. An entry that is not an Icon makes the cast throw.
            get { return (Icon)ResourceManager.GetObject("IconTalraria2"); }
        }

        internal static Icon IconTalraria3
        {
            get { return (Icon)ResourceManager.GetObject("IconTalraria3"); }
        }
    }
}
