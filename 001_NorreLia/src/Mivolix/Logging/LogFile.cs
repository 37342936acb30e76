using System;
using System.Reflection;
using System.Threading;

namespace Mivolix
{
    namespace Logging
    {
        /// <summary>
        /// Static logging front end: it writes through log4net and can also forward messages to an
        /// optional application delegate.
        /// </summary>
        public static class LogFile
        {
            public static bool LogVerbose = false;

            // Initialzie the logger
            private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            // Logging Delegate (Optional)
            private static LogWritten m_LogWritten;

            /// <summary>
            /// Configuration is looked for first at the path built by NorreLia.Tools.FullFilename,
            /// then by the bare file name relative to the working directory. The first file that
            /// exists wins; if none exists, log4net stays unconfigured.
            /// </summary>
            static LogFile()
            {
                string[] FilenameList = new string[2];
                FilenameList[0] = NorreLia.Tools.FullFilename(System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>().Product + ".logConfig");
                FilenameList[1] = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>().Product + ".logConfig";

                foreach (var filename in FilenameList)
                {
                    System.IO.FileInfo log4netconfigfile = new System.IO.FileInfo(filename);
                    if (log4netconfigfile.Exists)
                    {
                        log4net.Config.XmlConfigurator.Configure(log4netconfigfile);
                        break;
                    }
                }
            }


            // Optional
            public static void AddLogDelegate(LogWritten writelog)
            {
                m_LogWritten += writelog;
            }


            // Write message (string) to a log file
            public static void WriteToLogFile(string message, string Info = "Info")
            {
                // Empty messages are dropped, which also keeps the Substring calls below from
                // going out of range.
                if (message.Length == 0)
                {
                    return;
                }

                // Show in log window if not filtered
                if (message.Substring(0, 1) != "@")
                {
                    if (LogVerbose == true)
                    {
                        if (m_LogWritten != null)
                        {
                            m_LogWritten("ThreadID=" + Thread.CurrentThread.ManagedThreadId + " - " + message);
                        }
                    }
                    else
                    {
                        // Delegate to calling application
                        if (m_LogWritten != null)
                        {
                            m_LogWritten(message);
                        }
                    }
                }
                else
                {
                    // The log delegate will not be called, so request the calling application to call 
                    // the logdelegate itself
                    message = message.Substring(1);
                    if (m_LogWritten != null && LogVerbose == true)
                    {
                        m_LogWritten("ThreadID=" + Thread.CurrentThread.ManagedThreadId + " - " + message);
                    }
                }

                // Do not write to log file if the message starts with a # 
                if (message.Substring(0, 1) != "#")
                {
                    // Log message according to message type
                    if (Info.Substring(0, 1).ToUpper() == "E")
                    {
                        log.Error(message);
                    }
                    else
                    {
                        if (Info.Substring(0, 1).ToUpper() == "W")
                        {
                            log.Warn(message);
                        }
                        else
                        {
                            log.Info(message);
                        }
                    }
                }
            }

            // Write the binary contents of the provided array to the log file as a base64 string
            public static void WriteToLogFileBinaryData(byte[] data, string Info = "Info")
            {
                WriteToLogFile(Convert.ToBase64String(data), Info);
            }

            public static string GetCurrentLogFile()
            {
                string s = "";

                // Get all appenders configured
                foreach (log4net.Appender.IAppender appender in log4net.LogManager.GetRepository().GetAppenders())
                {
                    // Check that the appender is a file appender 
                    if (appender is log4net.Appender.FileAppender)
                    {
                        log4net.Appender.FileAppender fileAppender = (log4net.Appender.FileAppender)appender;
                        // The appender may hold the file open for writing, so it is shared for
                        // reading and writing.
                        using (System.IO.FileStream stream = new System.IO.FileStream(fileAppender.File, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                        {
                            s = reader.ReadToEnd();
                        }
                    }
                }
                return s;
            }

            // Retrieve the logfile from the SDK in Windows Service mode
            public static string Retrieve()
            {
                string s = "";
                TCP.MyTcpClient client = null;

                try
                {
                    // Asks the running service on local port 9100 for its log file. The reply is
                    // read until the service closes the connection, so the service must close
                    // after sending.
                    byte[] command = NorreLia.Tools.PackCommand("getlogfile", "");
                    client = new TCP.MyTcpClient("127.0.0.1", 9100); // 127.0.0.1 is our computer (localhost)
                    if (client.SendData(command) == true)
                    {
                        byte[] data = client.ReadData();
                        if (data != null)
                        {
                            s = System.Text.Encoding.UTF8.GetString(data);
                        }
                        else
                        {
                            s = "Error retrieving logfile from Service";
                        }

                    }
                    else
                    {
                        s = "Error sending getlogfile command to Service";
                    }
                }

                catch (System.Exception e)
                {
                    WriteToLogFile("Service getlogfile exception: " + e.Message, "Error");
                    s = "Exception retrieving logfile from Service";
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
                return s;
            }


        }
    }
}
