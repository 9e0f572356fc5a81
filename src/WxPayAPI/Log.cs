/*
 * Writes timestamped lines, labelled DEBUG, INFO or ERROR by the three public methods, to one log
 * file per day in a logs folder under the web application's physical root.
 */
using System;

namespace com.alrato.zalrilor.BusinessLayer.WxPayAPI
{
    using System.IO;
    using System.Web;
    
    public class Log
    {
        /// <summary>
        /// Set once, when the class is first used, through HttpContext.Current. That first use
        /// therefore has to happen while a web request is being handled.
        /// </summary>
        public static string path = HttpContext.Current.Request.PhysicalApplicationPath + "logs";

        private static object writeLock = new object();
        
        public static void Debug(string className, string content)
        {
            WriteLog("DEBUG", className, content);
        }

        public static void Info(string className, string content)
        {
            WriteLog("INFO", className, content);
        }

        public static void Error(string className, string content)
        {
            WriteLog("ERROR", className, content);
        }

        protected static void WriteLog(string type, string className, string content)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
                
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // The file name comes from the local date, so entries go to a new file each day in the
            // same folder.
            string logFile = path + "/" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            
            // Each entry opens the file, appends one line and closes it again, one writer at a time.
            lock (writeLock)
            {
                StreamWriter sw = File.AppendText(logFile);
                // Each line holds the time to the millisecond, the level, then the class name and
                // content after a colon.
                string log = now + " " + type + " " + className + ": " + content;

                sw.WriteLine(log);
                sw.Close();
            }
        }
    }
}
