/*
 * Appends formatted lines to a per-day text file, with a minimum level that filters what gets
 * written. The constructor fixes the file name from the current date and makes sure the directory
 * and file exist; both Log overloads then share one lock and one retry loop, and differ only in
 * taking a message or an exception. The lock belongs to the instance, so separate instances
 * writing the same file are not serialised by it.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Threading;
using ObteTia.Models.Enum;

namespace ObteTia.PInvokeRestAPI.Helpers
{
    public class APILogger
    {
        public string FileName { get; set; }

        public APILogLevels Level { get; set; }

        private readonly object locker = new object();

        public APILogger(string fileName, APILogLevels level = APILogLevels.DEBUG)
        {
            // Example: dir\app.txt becomes dir\app.<year>-<month>-<day>.txt with month and day not
            // zero-padded. The date is taken once here, so an instance kept past midnight goes on
            // writing to the earlier day's file.
            FileName = string.Format("{0}.{1}-{2}-{3}.txt", Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName)), DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            if (!Directory.Exists(Path.GetDirectoryName(FileName)))
                Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            if (!File.Exists(FileName))
                File.Create(FileName).Dispose();

            Level = level;
        }

        public void Log(APILogLevels level, string message, [CallerFilePath] string filename = "", [CallerMemberName] string functionName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // Writes when the message's level is at least the configured one; with Level WARNING,
            // DEBUG and TRACE calls are dropped.
            if (Level <= level)
            {
                #region Log to file
                int pid = Process.GetCurrentProcess().Id;
                lock (locker)
                {
                    // Up to three attempts, 100 ms apart, cover any failure opening or writing the
                    // file; if all three fail the message is dropped and no error reaches the
                    // caller.
                    for (int i = 0; i < 3; i++)
                    {
                        try
                        {
                            DateTime time = DateTime.Now;
                            using (StreamWriter writer = new StreamWriter(FileName, true))
                            {
                                writer.WriteLine("{0} [{11}] [{1}-{2}-{3} {4}:{5}:{6}] <{7} {8} {9}>: {10}", level.ToString(), time.Year, time.Month.ToString("00"), time.Day.ToString("00"), time.Hour.ToString("00"), time.Minute.ToString("00"), time.Second.ToString("00"), Path.GetFileName(filename), functionName, lineNumber, message, pid);
                            }
                            return;
                        }
                        catch (Exception)
                        {
                            Thread.Sleep(100);
                        }
                    }
                }
                #endregion
            }
        }

        public void Log(APILogLevels level, Exception exception, [CallerFilePath] string filename = "", [CallerMemberName] string functionName = "", [CallerLineNumber] int lineNumber = 0)
        {
            if (Level <= level)
            {
                #region Log to file
                lock (locker)
                {
                    int pid = Process.GetCurrentProcess().Id;
                    // Unlike the message overload, the time is taken once before the loop, so a
                    // retried line keeps the first attempt's timestamp.
                    DateTime time = DateTime.Now;

                    for (int i = 0; i < 3; i++)
                    {
                        try
                        {
                            using (StreamWriter writer = new StreamWriter(FileName, true))
                            {
                                // Only Message and StackTrace are written; inner exceptions are
                                // not.
                                writer.WriteLine("{0} [{11}] [{1}-{2}-{3} {4}:{5}:{6}] <{7} {8} {9}>: {10}", level.ToString(), time.Year, time.Month.ToString("00"), time.Day.ToString("00"), time.Hour.ToString("00"), time.Minute.ToString("00"), time.Second.ToString("00"), Path.GetFileName(filename), functionName, lineNumber, exception.Message + " - " + exception.StackTrace, pid);
                            }
                            return;
                        }
                        catch (Exception)
                        {
                            Thread.Sleep(100);
                        }
                    }
                }
                #endregion
            }
        }


    }
}
