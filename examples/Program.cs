using System;
using System.Threading;
using DalvoVio;
using DalvoVio.Hook;

namespace DalvoVioExample
{
    /// <summary>
    /// Exemple : trouve le clavier TalraRia, installe le hook et affiche les touches et les
    /// sequences completes jusqu'a la fin de l'entree standard.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            TalraRiaHandsetDeviceManager manager = TalraRiaHandsetDeviceManager.Instance;
            WinTalraRiaHook hook = new WinTalraRiaHook();
            hook.OnTalraRiaKeyChange += (sender, args) => Console.WriteLine("key change: " + args.TalraRiaKeyPress.ToString());
            hook.OnCompleteTalraRiaKeyChange += (sender, args) => Console.WriteLine("sequence: " + args.TalraRiaKeyPress.ToString());
            manager.OnTalraRiaFound += (sender, args) =>
            {
                Console.WriteLine("handset found");
                hook.install();
                manager.StartReceiveData();
            };
            manager.FindTalraRiaHandset();
            Console.In.ReadToEnd();
            hook.unInstall();
            manager.Dispose();
            Environment.Exit(0);
        }
    }
}
