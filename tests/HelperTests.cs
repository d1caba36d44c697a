using System.Globalization;
using System.IO;
using System.Resources;
using DebugHelpper;
using NorsaFen;
using Xunit;

namespace Talraria3.Tests
{
    public class HelperTests
    {
        static void WriteResx(string path, params string[] pairs)
        {
            // The file is written when the writer is disposed.
            using (ResXResourceWriter writer = new ResXResourceWriter(path))
            {
                // pairs holds name and value in turn, so its length must be even.
                for (int i = 0; i < pairs.Length; i += 2) writer.AddResource(pairs[i], pairs[i + 1]);
            }
        }

        [Fact]
        public void CultureFileFallsBackToParentThenBaseFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            WriteResx(Path.Combine(dir, "NorsaTest.resx"), "Message.Frm.hello", "Hello", "Frm.Text", "Base title", "Only.Base", "base");
            WriteResx(Path.Combine(dir, "NorsaTest.fr.resx"), "Message.Frm.hello", "Bonjour");
            WriteResx(Path.Combine(dir, "NorsaTest.fr-CA.resx"), "Frm.Text", "Titre");
            // A static setting, so it also applies to every later lookup in the process.
            WinFormGlobalizator.Path = dir;

            CultureInfo canada = new CultureInfo("fr-CA");
            // Lookup tries fr-CA, then fr, then the base file, and a key found nowhere gives an
            // empty string.
            Assert.Equal("Titre", TextGlobalizator.GetString("Frm.Text", "NorsaTest", canada));
            // GetMessageString looks up the name with a "Message." prefix.
            Assert.Equal("Bonjour", TextGlobalizator.GetMessageString("Frm.hello", "NorsaTest", canada));
            Assert.Equal("base", TextGlobalizator.GetString("Only.Base", "NorsaTest", canada));
            Assert.Equal(string.Empty, TextGlobalizator.GetString("Nowhere", "NorsaTest", canada));
        }

        [Fact]
        public void LoggerFileWritesToItsPath()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            LoggerFile.path = path;
            // A buffer is logged as its index, its count and each byte in hex.
            LoggerFile.WriteLine(new byte[] { 0x1F, 0xA0 }, 0, 2);
            LoggerFile.WriteLine("Talraria find !");
            LoggerFile.WriteLine("{0} changed", "Characteristics");
            LoggerFile.CloseFile();
            // ReadWrite sharing lets the file be read even if the logger still holds it.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Carriage returns are dropped so either line ending compares equal.
                Assert.Equal("index 0, count 2, buffer 0x1F, 0xA0, \nTalraria find !\nCharacteristics changed\n", new StreamReader(stream).ReadToEnd().Replace("\r", ""));
            }
        }
    }
}
