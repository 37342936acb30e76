/*
 * Runs a TCP server on a thread-pool thread that serves one client at a time. Each received chunk
 * goes to a delegate, and any reply the delegate returns is written back. The order is: construct
 * with a port and a loopback-only flag, set the delegate, then Start. Stop ends the server from
 * another thread by setting the stop flag and closing the stream, client and listener, which
 * breaks out of any blocking call. When a connection ends without Stop, the delegate is called
 * once with null data, length 0 and a null address to signal the end of that connection.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Mivolix
{
    namespace TCP
    {
        class MyTcpListener
        {
            TcpListener m_TcpServer;
            TcpClient m_TcpClient;
            NetworkStream m_ReadStream;
            bool m_StopServer;
            MyDataDelegate m_dataDelegate;

            public MyTcpListener(int portNumber, bool local)
            {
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


            /// <summary>
            /// Returns at once. The accept loop runs on a pool thread until m_StopServer is set or
            /// an exception escapes, and the finally block stops the listener either way.
            /// </summary>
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

                        while (!m_StopServer)
                        {
                            // Perform a blocking call to accept requests. 
                            Logging.LogFile.WriteToLogFile("Waiting for a connection... ", "Info");
                            // Blocks until a client connects. A second client waits in the
                            // listener's backlog until the current connection has ended.
                            m_TcpClient = m_TcpServer.AcceptTcpClient();

                            IPEndPoint ep = m_TcpClient.Client.RemoteEndPoint as IPEndPoint;
                            string connectInfo = ep.Address.ToString();

                            Logging.LogFile.WriteToLogFile("Connected to " + connectInfo, "Info");

                            // Get a stream object for reading and writing 
                            m_ReadStream = m_TcpClient.GetStream();
                            // With a 500 ms read timeout, a client that sends nothing for that
                            // long has its connection ended by the exception caught below rather
                            // than kept open.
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

                                            // The delegate receives the shared 64 KiB buffer with
                                            // only the first i bytes valid. The next Read
                                            // overwrites it, so the delegate must copy any data it
                                            // keeps.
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
                                // Timeout exceptions are recognized by their message text and not
                                // logged. Any other exception is logged together with its inner
                                // exception's message.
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

                            // Skipped after Stop, so the null notification only reports a
                            // connection ended by the client, by a timeout or by a read error.
                            if (m_StopServer == false)
                            {
                                // Connection closed by client - notify application
                                // Send a blank data message
                                if (m_dataDelegate != null)
                                {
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

            public void Stop()
            {
                // The flag is set first so that the loop, woken by the closes below, sees it and
                // exits without sending the end-of-connection notification.
                m_StopServer = true;

                if (m_ReadStream != null) { m_ReadStream.Close(); }

                if (m_TcpClient != null) { m_TcpClient.Close(); }

                // Stopping the listener makes a blocked AcceptTcpClient throw, and the worker's
                // outer catch logs that exception.
                if (m_TcpServer != null) { m_TcpServer.Stop(); }

                if (m_TcpClient != null) { m_TcpClient.Close(); }
            }

            /// <summary>
            /// Reflects only whether Stop has been called, not whether the worker thread is still
            /// running.
            /// </summary>
            internal bool IsAlive()
            {
                return (!m_StopServer);
            }
        }
    }
}
