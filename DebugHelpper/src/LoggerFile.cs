/*
 * Keeps one shared StreamWriter for a log file, opened on the first WriteLine and released by
 * CloseFile. The format and byte overloads turn their arguments into one string and hand it to the
 * single-message WriteLine. openFile picks its target from its argument, then the path field, then
 * a fixed relative name. If creating the file fails, the error goes to the console and messages
 * are dropped until a later WriteLine retries the open.
 */
using System.IO;
namespace DebugHelpper
{
    /// 
    ///  represents the class where the data will be saved.
    ///  
    public static class LoggerFile
    {
        public static string path = string.Empty;

        static StreamWriter streamWriter = null;
        public static void openFile( ref string pathParam) {
            string fullPath=string.Empty;
            if (!string.IsNullOrEmpty(pathParam)) {
                fullPath = pathParam;
            }
            else if (!string.IsNullOrEmpty(LoggerFile.path)) {
                fullPath = LoggerFile.path;
            }
            else {
                fullPath =@".\Talraria3.log.txt";
            }
            try
            {
                // CreateText overwrites any existing file, so every open starts an empty log.
                streamWriter = File.CreateText(fullPath);
                streamWriter.AutoFlush = true;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("->" + ex.Source + " : " + ex.Message + "<-");
            }

        }

        public static void CloseFile() {
            if (streamWriter == null) { return; }
            streamWriter.Close();
            // Clearing the writer makes the next WriteLine reopen the file, which empties it
            // again.
            streamWriter = null;
        }


        public static void WriteLine(string message) {
            // Opens the file on demand; the format and buffer overloads write through here too.
            if (streamWriter == null) { LoggerFile.openFile(ref LoggerFile.path); }
            if (streamWriter != null)
            {
                streamWriter.WriteLine(message);
                streamWriter.Flush();
            }
            
        }
        public static void WriteLine(string format, object arg0)
        {
            WriteLine(string.Format(format, arg0));
        }
        public static void WriteLine(string format, object arg0, object arg1)
        {
            WriteLine(string.Format(format, arg0,arg1));
        }
        public static void WriteLine(string format, object arg0, object arg1, object arg2)
        {
            WriteLine(string.Format(format, arg0, arg1, arg2));
        }
        public static void WriteLine(byte[] buffer, int index, int count)
        {
            string listElements = "";
            // Writes count elements from index, so for index 2 and count 5 it writes elements 2 to 6.
            for (int i = index; i < index + count; i++)
            {
                // X prints hex without padding, so 5 gives 0x5 and 255 gives 0xFF; index plus
                // count must not run past the end of the buffer.
                listElements += string.Format("0x{0:X}, ", buffer[i]);
            }
            WriteLine(string.Format("index {0}, count {1}, buffer {2}", index, count, listElements));
        }

        public static void NewLine( int repeated = 1) {
            // Does not open the file, so blank lines asked for before the first WriteLine are
            // lost.
            if (streamWriter == null) { return; }
            for (int index = 0; index < repeated; index++) {
                streamWriter.Write(streamWriter.NewLine);
            }
        }
    }
}
