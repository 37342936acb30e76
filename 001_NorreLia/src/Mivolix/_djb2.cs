using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Net;
using System.Management;
using System.Runtime.InteropServices;

/// <summary>
/// Group box that paints its own border and caption so the border colour and width can be set, or
/// the border left off entirely.
/// </summary>
public class CustomGroupBox : System.Windows.Forms.GroupBox
{
    private Color borderColor = Color.Black;
    private int borderWidth = 1;
    private bool noBorder = false;

    public Color BorderColor
    {
        get
        {
            return this.borderColor;
        }
        set
        {
            borderColor = value;
            this.Invalidate();
        }
    }

    public int BorderWidth
    {
        get
        {
            return this.borderWidth;
        }
        set
        {
            borderWidth = value;
            this.Invalidate();
        }
    }

    public bool NoBorder
    {
        get
        {
            return this.noBorder;
        }
        set
        {
            noBorder = value;
            this.Invalidate();
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        Size tSize = TextRenderer.MeasureText(this.Text, this.Font);
        // An empty caption measures zero high; 13 pixels keeps the top border line offset as if a
        // caption were present.
        if (tSize.Height == 0)
        {
            tSize.Height = 13;
        }

        if (!noBorder)
        {
            // The pen is centred on the rectangle edge, so half the width is inset on each side.
            // Example: width 3 and caption height 14 give a rectangle starting at (1, 7), Width-3
            // wide and Height-9 tall.
            Rectangle borderRectangle = new Rectangle(this.borderWidth / 2, tSize.Height / 2, this.Width - this.borderWidth, this.Height - (tSize.Height / 2) - ((this.borderWidth + 1) / 2));

            using (System.Drawing.Pen drawPen = new System.Drawing.Pen(borderColor, borderWidth))
            {
                e.Graphics.DrawRectangle(drawPen, borderRectangle);
            }
        }

        // The caption background is filled first so the border line under the text is hidden,
        // leaving a gap in the frame. The caption is drawn with or without the border.
        if (this.Text != "")
        {
            // The caption starts 6 pixels in past half the border width, with 6 extra pixels
            // of width so the text is not clipped.
            Rectangle textRectangle = new Rectangle(6 + (this.borderWidth / 2), 0, tSize.Width + 6, tSize.Height);

            using (SolidBrush backBrush = new SolidBrush(this.BackColor), foreBrush = new SolidBrush(ForeColor))
            {
                e.Graphics.FillRectangle(backBrush, textRectangle);
                e.Graphics.DrawString(this.Text, Font, foreBrush, textRectangle);
            }
        }
    }
}

namespace Mivolix
{
    namespace TCP
    {
        /// <summary>
        /// Blocking TCP client used to talk to a printer or to the local service. If the connection
        /// fails in the constructor, the stream stays null and SendData and ReadData report failure
        /// rather than throw.
        /// </summary>
        public class MyTcpClient
        {
            TcpClient m_TcpClient;
            NetworkStream m_printerStream;

            public MyTcpClient(string IPAddress, Int32 portNumber)
            {
                try
                {
                    m_TcpClient = new TcpClient(IPAddress, portNumber);
                    m_TcpClient.SendTimeout = 5000;     // 5 seconds to give the test plenty of time
                    m_TcpClient.ReceiveTimeout = 10000; // You may need to expand this is you are retrieving 
                                                        // a lot of data

                    m_printerStream = m_TcpClient.GetStream();
                }
                catch (System.Exception e)
                {
                    Logging.LogFile.WriteToLogFile("Exception setting up client: " + e.Message, "Error");
                }

            }

            // Send data
            public bool SendData(byte[] data)
            {
                if (m_printerStream != null && m_TcpClient != null)
                {
                    // The sent data is decoded to ASCII here, but the result is not used further
                    // on.
                    string s = System.Text.Encoding.ASCII.GetString(data);
                    IPEndPoint endpoint = m_TcpClient.Client.RemoteEndPoint as IPEndPoint;

                    Logging.LogFile.WriteToLogFile("Sending " + data.Length + " bytes to printer at " + endpoint.Address.ToString(), "Info");
                    m_printerStream.Write(data, 0, data.Length);

                    return true;
                }
                else
                {
                    Logging.LogFile.WriteToLogFile("Error sending: stream of client is null", "Error");
                    return false;
                }

            }

            // Receive Data
            public byte[] ReadData()
            {
                // Reads until the remote end closes the connection (Read returns 0). A silent peer
                // ends the loop only through the 10 second receive timeout, which throws.
                if (m_printerStream != null && m_TcpClient != null)
                {
                    byte[] data = new byte[0];
                    bool completed = true;
                    while (completed)
                    {
                        byte[] bytes = new byte[8192];

                        int length = m_printerStream.Read(bytes, 0, bytes.Length);
                        completed = (length == 0) ? false : true;
                        // The buffer grows by exactly the bytes just read, so the result is the
                        // concatenation of all reads. On the last pass the length is 0 and nothing
                        // changes.
                        Array.Resize(ref data, data.Length + length);
                        Array.Copy(bytes, 0, data, data.Length - length, length);
                    }
                    return data;
                }
                else
                {
                    Logging.LogFile.WriteToLogFile("Error reading: stream of client is null", "Error");
                    return null;
                }
            }

            public void Close()
            {
                if (m_TcpClient != null)
                {
                    m_TcpClient.Close();
                    m_TcpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Single-client listener that runs on a thread-pool thread. Each received chunk is passed
        /// to the data delegate, and any reply from the delegate is written back on the same
        /// connection.
        /// </summary>
        class MyTcpListener
        {
            TcpListener m_TcpServer;
            TcpClient m_TcpClient;
            NetworkStream m_ReadStream;
            bool m_StopServer;
            MyDataDelegate m_dataDelegate;

            public MyTcpListener(int portNumber, bool local)
            {
                // With local set, only connections from this machine are accepted; otherwise the
                // listener binds every interface.
                IPAddress local_addr = IPAddress.Parse("127.0.0.1");
                Logging.LogFile.WriteToLogFile("Creating TCP listener for listening on port " + portNumber + "... ", "Info");

                try
                {
                    if (local)
                    {
                        m_TcpServer = new TcpListener(local_addr, portNumber);
                    }
                    else
                    {
                        m_TcpServer = new TcpListener(IPAddress.Any, portNumber);
                    }


                    Logging.LogFile.WriteToLogFile("Done.", "Info");
                }
                catch (Exception e)
                {
                    Logging.LogFile.WriteToLogFile("Exception setting up server: " + e.Message, "Info");
                }
            }

            public void SetDataDelegate(MyDataDelegate del)
            {
                m_dataDelegate = del;
            }


            public void Start()
            {
                System.Threading.ThreadPool.QueueUserWorkItem(
                o =>
                {
                    try
                    {
                        // Start the server
                        m_TcpServer.Start();
                        // Enter the listening loop. 
                        byte[] bytes = new byte[64 * 1024];

                        // Clients are served one at a time. A second client waits in the accept
                        // backlog until the current one disconnects.
                        while (!m_StopServer)
                        {
                            // Perform a blocking call to accept requests. 
                            Logging.LogFile.WriteToLogFile("Waiting for a connection... ", "Info");
                            m_TcpClient = m_TcpServer.AcceptTcpClient();

                            IPEndPoint ep = m_TcpClient.Client.RemoteEndPoint as IPEndPoint;
                            string connectInfo = ep.Address.ToString();

                            Logging.LogFile.WriteToLogFile("Connected to " + connectInfo, "Info");

                            // Get a stream object for reading and writing 
                            m_ReadStream = m_TcpClient.GetStream();
                            // The short read timeout lets the loop recheck m_StopServer. When the
                            // timeout fires, the exception ends the session for that client.
                            m_ReadStream.ReadTimeout = 500;

                            int i = 0;

                            try
                            {
                                // Loop to receive all the data sent by the client. 
                                while (!m_StopServer && (i = m_ReadStream.Read(bytes, 0, bytes.Length)) != 0)
                                {
                                    if (i > 0)
                                    {
                                        if (m_dataDelegate != null)
                                        {

                                            Logging.LogFile.WriteToLogFile("Server: Received " + i + " bytes.", "Info");

                                            // The delegate gets the shared buffer and the count i;
                                            // only the first i bytes belong to this chunk, and the
                                            // buffer is overwritten on the next read.
                                            byte[] response = m_dataDelegate(bytes, i, connectInfo);

                                            if (response != null)
                                            {
                                                m_ReadStream.Write(response, 0, response.Length);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (System.Exception e)
                            {
                                // Read timeouts show up as an exception whose message contains
                                // this phrase; they are not logged so idle waits do not flood the
                                // log.
                                if (!e.Message.Contains("after a period of time"))
                                {
                                    string msg = e.Message;

                                    if (e.InnerException != null)
                                    {
                                        msg += " " + e.InnerException.Message;
                                    }
                                    Logging.LogFile.WriteToLogFile("Server: Exception: " + msg, "Info");
                                }
                            }

                            m_TcpClient.Close();

                            if (m_StopServer == false)
                            {
                                // Connection closed by client - notify application
                                // Send a blank data message
                                if (m_dataDelegate != null)
                                {
                                    // A null buffer with count 0 tells the delegate that the
                                    // client disconnected, not that data arrived.
                                    m_dataDelegate(null, 0, null);
                                }

                            }
                        }
                        Logging.LogFile.WriteToLogFile("Connection closed.", "Info");
                    }

                    catch (SocketException e)
                    {
                        Logging.LogFile.WriteToLogFile("SocketException: " + e.Message, "Error");
                    }
                    catch (System.Exception e)
                    {
                        Logging.LogFile.WriteToLogFile("Exception: " + e.Message, "Error");
                    }
                    finally
                    {
                        // Stop listening for new clients.
                        m_TcpServer.Stop();
                    }
                });
            }

            /// <summary>
            /// Closing the stream, client and listener unblocks a pending Read or AcceptTcpClient
            /// on the worker thread, which then leaves its loop because m_StopServer is set.
            /// </summary>
            public void Stop()
            {
                m_StopServer = true;

                if (m_ReadStream != null) { m_ReadStream.Close(); }

                if (m_TcpClient != null) { m_TcpClient.Close(); }

                if (m_TcpServer != null) { m_TcpServer.Stop(); }

                if (m_TcpClient != null) { m_TcpClient.Close(); }
            }

            internal bool IsAlive()
            {
                return (!m_StopServer);
            }
        }
    }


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
