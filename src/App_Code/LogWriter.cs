/*
 * Appends timestamped, pipe-separated entries to one log file per module under App_Data, running
 * every write through one shared lock so concurrent requests in this process do not interleave
 * entries.
 */
using System;
using System.IO;
using System.Web.Hosting;

namespace LORVETRO
{
    public static class LogWriter
    {
        private static readonly object oLock = new object();

        // Appends one entry to ~/App_Data/<module>.log, created when missing.
        public static void WriteLog(string strPage, string strMethod, string strMessage, string strModule)
        {
            // Local time to the second; a message containing newlines spans several lines.
            string strEntry = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " | " + strPage + " | " + strMethod + " | " + strMessage + Environment.NewLine;
            lock (oLock)
            {
                File.AppendAllText(HostingEnvironment.MapPath("~/App_Data/" + strModule + ".log"), strEntry);
            }
        }
    }
}
