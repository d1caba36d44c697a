using System.ServiceProcess;

namespace Talraria3Service
{
    static class Program
    {
        static void Main()
        {
            // The single service hosted by this process.
            ServiceBase[] ServicesToRun = new ServiceBase[] { new Talraria3() };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
