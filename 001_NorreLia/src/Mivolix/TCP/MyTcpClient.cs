/*
 * Connects to a host and port when constructed, sends one block of bytes and reads the reply until
 * the peer closes the connection. Calls go constructor, SendData, ReadData, Close. A failed
 * connect is only logged and leaves the stream null, so SendData then returns false and ReadData
 * returns null instead of throwing.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Mivolix
{
    namespace TCP
    {
        public class MyTcpClient
        {
            TcpClient m_TcpClient;
            NetworkStream m_printerStream;

            public MyTcpClient(string IPAddress, Int32 portNumber)
            {
                try
                {
                    m_TcpClient = new TcpClient(IPAddress, portNumber);
                    // ReceiveTimeout applies to each Read in ReadData, so a peer that keeps the
                    // connection open but sends nothing for 10 seconds makes the read throw out of
                    // ReadData.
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
                if (m_printerStream != null && m_TcpClient != null)
                {
                    byte[] data = new byte[0];
                    bool completed = true;
                    // The loop ends only when Read returns 0, meaning the peer closed its side.
                    // Each chunk of up to 8192 bytes is appended by growing the array; e.g. reads
                    // of 8192, then 100, then 0 return 8292 bytes.
                    while (completed)
                    {
                        byte[] bytes = new byte[8192];

                        int length = m_printerStream.Read(bytes, 0, bytes.Length);
                        completed = (length == 0) ? false : true;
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

            /// <summary>
            /// Closing the TcpClient also closes the stream taken from it. Does nothing if the
            /// constructor never created a client.
            /// </summary>
            public void Close()
            {
                if (m_TcpClient != null)
                {
                    m_TcpClient.Close();
                    m_TcpClient.Dispose();
                }
            }
        }
    }
}
