/*
 * Appends timestamped, level-filtered lines to a daily-named text file, tagging each line with its
 * level, the process id and the caller's file, member and line. The constructor fixes the file
 * name and creates the folder and the file. The three write methods share one lock and the same
 * line format. Each tries three times, sleeping 100 ms between tries, and then gives up without
 * raising an error.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;

namespace ObteTia.Helpers
{
    public class Logger
    {
        public string FileName { get; set; }

        public Models.Enum.LogLevels Level { get; set; } = Models.Enum.LogLevels.DEBUG;

        private readonly object locker = new object();

        public Logger(string fileName, Models.Enum.LogLevels level = Models.Enum.LogLevels.DEBUG)
        {
            // Strips the extension and appends the creation date: "logs\app.log" becomes
            // "logs\app.{year}-{month}-{day}.txt", with month and day unpadded, so March gives 3.
            // The name is fixed here, so an instance that lives past midnight keeps writing to the
            // earlier day's file.
            FileName = string.Format("{0}.{1}-{2}-{3}.txt", Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName)), DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);


            // A plain file name has no folder part, so there is no folder to create.
            string directory = Path.GetDirectoryName(FileName);
            if (directory != string.Empty && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            if (!File.Exists(FileName))
            {
                // Dispose releases the handle that File.Create returns, so the later append
                // writers can open the file.
                File.Create(FileName).Dispose();
            }
            Level = level;
        }

        public void Log(Models.Enum.LogLevels level, string message, [CallerFilePath] string filename = "", [CallerMemberName] string functionName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // LogLevels rises from DEBUG to ERROR, so a Level of WARNING lets WARNING and ERROR
            // through and drops DEBUG and TRACE.
            if (Level <= level)
            {
                int processId = Process.GetCurrentProcess().Id;
                // The lock serializes writers within this instance. The retries cover the file
                // being held by another process or instance, and after the third failure the line
                // is dropped.
                lock (locker)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        try
                        {
                            var now = DateTime.Now;

                            using (var writer = new StreamWriter(FileName, true))
                            {
                                // Index 11, the process id, sits right after the level. The
                                // timestamp parts are zero-padded, unlike the date in the file
                                // name.
                                writer.WriteLine(string.Format("{0} [{11}] [{1}-{2}-{3} {4}:{5}:{6}] <{7} {8} {9}>: {10}",
                                  level.ToString(), now.Year, now.Month.ToString("00"), now.Day.ToString("00"),
                                  now.Hour.ToString("00"), now.Minute.ToString("00"), now.Second.ToString("00"),
                                  Path.GetFileName(filename), functionName, lineNumber, message, processId));
                            }
                            return;
                        }
                        catch (Exception) // file is probably in use
                        {
                            Thread.Sleep(100);
                        }
                    }
                }
            }
        }

        public void Log(Models.Enum.LogLevels level, Exception exception,
            [CallerFilePath] string filename = "", [CallerMemberName] string functionName = "", [CallerLineNumber] int lineNumber = 0)
        {
            if (Level <= level)
            {
                lock (locker)
                {
                    int processId = Process.GetCurrentProcess().Id;
                    // The time is captured once before the retries, so a retried line keeps the
                    // first attempt's time. The message overload, by contrast, reads the clock on
                    // each try.
                    var now = DateTime.Now;

                    for (int i = 0; i < 3; i++)
                    {
                        try
                        {
                            using (var writer = new StreamWriter(FileName, true))
                            {
                                // A null exception throws inside the try, so it is retried and
                                // then silently dropped.
                                writer.WriteLine(string.Format("{0} [{11}] [{1}-{2}-{3} {4}:{5}:{6}] <{7} {8} {9}>: {10}",
                                  level.ToString(), now.Year, now.Month.ToString("00"), now.Day.ToString("00"),
                                  now.Hour.ToString("00"), now.Minute.ToString("00"), now.Second.ToString("00"),
                                  Path.GetFileName(filename), functionName, lineNumber,
                                  exception.Message + " - " + exception.StackTrace,
                                  processId));
                            }
                            return;
                        }
                        catch (Exception) // file is probably in use
                        {
                            Thread.Sleep(100);
                        }
                    }
                }
            }
        }

        public void LogVersion([CallerFilePath] string filename = "", [CallerMemberName] string functionName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // Bypasses the Level filter: the version line is always attempted and is labelled
            // TRACE.
            lock (locker)
            {
                int processId = Process.GetCurrentProcess().Id;
                String Version = "DSPD ver. " + CommonHelper.GetVersionNumber();
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        var now = DateTime.Now;

                        using (var writer = new StreamWriter(FileName, true))
                        {
                            writer.WriteLine(string.Format("{0} [{11}] [{1}-{2}-{3} {4}:{5}:{6}] <{7} {8} {9}>: {10}",
                              Models.Enum.LogLevels.TRACE.ToString(), now.Year, now.Month.ToString("00"), now.Day.ToString("00"),
                              now.Hour.ToString("00"), now.Minute.ToString("00"), now.Second.ToString("00"),
                              Path.GetFileName(filename), functionName, lineNumber, Version, processId));
                        }
                        return;
                    }
                    catch (Exception) // file is probably in use
                    {
                        Thread.Sleep(100);
                    }
                }
            }
        }
    }
}
