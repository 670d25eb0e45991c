using System.IO;

namespace EvdaVan.MobileSnapSHOT
{
    public static class FileLogger
    {
        public static string LogFilePath = Path.Combine(Path.GetTempPath(), "MobileSnapSHOT_debug.log");

        /// <summary>
        /// Writes text to the log file: appended, or replacing the file when append is false (a
        /// new session starts it with an empty text).
        /// </summary>
        public static void outputDebugLog(string text, bool append)
        {
            if (append)
            {
                File.AppendAllText(LogFilePath, text);
            }
            else
            {
                File.WriteAllText(LogFilePath, text);
            }
        }
    }
}
