/*
 * Holds a TCP link to a printer at an IP and port read from XML. Connect opens the TcpClient, Send
 * writes through its stream and keeps that stream in SocketStream, and Disconnect flushes and
 * closes both and clears them so the next Connect starts afresh. Send refuses to write until
 * Connect has succeeded.
 */
using System;
using System.Xml;
using System.Net.Sockets;

namespace Mivolix.Connection
{
    public class ConnectionEthernet : AConnection
    {
        public string IP { get; set; }
        public int Port { get; set; }

        /// <summary>
        /// Null before the first Connect and after Disconnect; Connect and Send check it before
        /// use.
        /// </summary>
        protected TcpClient Socket { get; set; }
        protected NetworkStream SocketStream { get; set; }

        public ConnectionEthernet()
        {
            this.Type = ConnectionTypes.Ethernet;
        }

        public static AConnection Load(XmlNode node)
        {
            try
            {

                ConnectionEthernet connection = new ConnectionEthernet();
                string stringValue = "";

                if (node.Attributes["Name"] != null)
                {
                    stringValue = node.Attributes["Name"].InnerText;
                }

                connection.Name = stringValue;
                stringValue = "";

                if (node.Attributes["IP"] != null)
                {
                    stringValue = node.Attributes["IP"].InnerText;
                }

                connection.IP = stringValue;
                stringValue = "";

                if (node.Attributes["Port"] != null)
                {
                    stringValue = node.Attributes["Port"].InnerText;
                }

                // A missing or non-numeric Port makes int.Parse throw, so Load returns null for
                // the whole connection; for example Port="9100" parses, while Port="" fails.
                connection.Port = int.Parse(stringValue);

                return connection;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override bool Connect()
        {
            try
            {
                // An already connected client is kept as is; a dropped one is closed and replaced
                // with a new client before connecting again.
                if (this.Socket == null || this.Socket.Connected == false)
                {
                    if (this.Socket != null)
                    {
                        this.Socket.Close();
                    }
                    this.Socket = new TcpClient();
                    this.Socket.SendTimeout = 15000; // 15 seconds to send
                    this.Socket.Connect(IP, Port);
                    return true;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // A refused connection, bad IP or timeout all end here as false, leaving Socket
                // set to the unconnected client.
                return false;
            }
        }

        public override bool Send(byte[] bytes)
        {
            if (this.Socket != null && this.Socket.Connected == true)
            {
                try
                {
                    // The stream is saved so Disconnect can flush and close it later.
                    this.SocketStream = this.Socket.GetStream();
                    this.SocketStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception)
                {
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }
  
        public override bool Disconnect()
        {
            try
            {
                if (this.SocketStream != null)
                {
                    this.SocketStream.Flush();
                    this.SocketStream.Close();
                }

                if (this.Socket != null)
                {
                    this.Socket.Close();
                }

                // Clearing both makes the next Connect build a new TcpClient and makes Send return
                // false until then.
                this.SocketStream = null;
                this.Socket = null;

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
