/*
 * Talks to a network printer over raw TCP on port 9100 through one TcpClient created with the
 * object. Calls go openPrinter, then sendData and receiveData as needed, then closePrinter. Each
 * returns 0 or a byte count on success and -1 on failure, logging the exception message instead of
 * throwing.
 */
using Mivolix.Logging;
using System;
using System.Net.Sockets;

namespace Mivolix.EscPos
{
    public class EscPos
    {
        private string m_ipAddress;
        private TcpClient m_clientSocket = new TcpClient();

        public EscPos(string ipAddress)
        {
            m_ipAddress = ipAddress;
        }

        public int openPrinter()
        {
            int ret = 0;
            try
            {
                // Connect to the printer

                // Set a timeout for connect
                IAsyncResult result = m_clientSocket.BeginConnect(m_ipAddress, 9100, null, null);
                // Waiting on the handle bounds the connect at 20 seconds; on timeout the thrown
                // "Timeout" is logged as "openPrinter exception: Timeout" and -1 is returned.
                bool success = result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(20));

                if (!success)
                {
                    throw new Exception("Timeout");
                }

                // EndConnect rethrows any connect failure, such as a refused connection, so that
                // also lands in the catch.
                m_clientSocket.EndConnect(result);
            }
            catch (Exception e)
            {
                WriteToLogFile("openPrinter exception: " + e.Message, "Error");

                // If we catch an exception, then there was a transport error.
                ret = -1;
            }
            return ret;
        }

        public void closePrinter()
        {
            // Close disposes the client, so this object cannot be opened again; another connection
            // needs a new EscPos.
            m_clientSocket.Close();
        }

        public int sendData(byte[] data)
        {
            int ret = 0;
            try
            {
                // GetStream throws if openPrinter has not succeeded, and that is caught and
                // returned as -1.
                NetworkStream networkstream = m_clientSocket.GetStream();

                networkstream.WriteTimeout = 5000;
                networkstream.Write(data, 0, data.Length);
                networkstream.Flush();
            }
            catch (Exception e)
            {
                
                WriteToLogFile("sendData exception: " + e.Message, "Error");
                // If we catch an exception, then there was a transport error.
                ret = -1;
            }
            return ret;
        }


        public int receiveData(out byte[] data) { 
            int bytesRead = 0;
            data = null;

            try
            {
                NetworkStream networkstream = m_clientSocket.GetStream();

                networkstream.ReadTimeout = 5000;
                // On success data is this whole 1024-byte buffer, so callers must use the returned
                // count: a 3-byte reply returns 3 with bytes 0 to 2 valid. A return of 0 means the
                // printer closed the connection.
                byte[] receivedata = new byte[1024];
                bytesRead = networkstream.Read(receivedata, 0, receivedata.Length); //reads NetworkStream into a byte buffer.  
                data = receivedata;
            }
            catch (Exception e)
            {
                
                WriteToLogFile("receiveData exception: " + e.Message, "Error");
                // If we catch an exception, then there was an transport error.
                bytesRead = -1;
            }
            return bytesRead;
        }

        private static void WriteToLogFile(String message, String type = "None")
        {
            string message2;
            // A leading @ stays at the front: "@ready" becomes "@EscPos: ready", and "ready"
            // becomes "EscPos: ready".
            if (message.Substring(0, 1) != "@")
            {
                message2 = "EscPos: " + message;
            }
            else
            {
                message2 = "@EscPos: " + message.Substring(1);
            }

            // With no explicit type, messages mentioning error or exception in any case are logged
            // as Error and all others as Info.
            if (type == "None")
            {
                if (message.IndexOf("error", StringComparison.CurrentCultureIgnoreCase) > -1 ||
                    message.IndexOf("exception", StringComparison.CurrentCultureIgnoreCase) > -1)
                {
                    LogFile.WriteToLogFile(message2, "Error");
                }
                else
                {
                    LogFile.WriteToLogFile(message2, "Info");
                }
            }
            else
            {
                LogFile.WriteToLogFile(message2, type);
            }
        }

    }

}
