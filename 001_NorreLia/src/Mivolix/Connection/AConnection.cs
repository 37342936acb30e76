/*
 * Describes a printer link that can be built from an XML element and then connected, fed bytes and
 * disconnected. Load reads the element's Type attribute and hands the same node to the matching
 * subclass's own Load, which fills in that kind's fields.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Xml;

namespace Mivolix.Connection
{
    public abstract class AConnection
    {
        public enum ConnectionTypes { Serial, Ethernet, APD, OPOS }

        public ConnectionTypes Type { get; set; }
        public string Name { get; set; }

        public static AConnection Load(XmlNode node)
        {
            try
            {
                AConnection connection = null;

                string typeValue = "";
                if (node.Attributes["Type"] != null)
                {
                    typeValue = node.Attributes["Type"].InnerText;
                }

                // Matching ignores case, so "serial", "Serial" and "SERIAL" all pick the serial
                // loader; a missing attribute, OPOS or any other value reaches no case and returns
                // null.
                switch (typeValue.ToUpper())
                {
                    case "SERIAL":
                        connection = ConnectionSerial.Load(node);
                        break;
                    case "ETHERNET":
                        connection = ConnectionEthernet.Load(node);
                        break;
                    case "APD":
                        connection = ConnectionAPD.Load(node);
                        break;
                }

                return connection;
            }
            catch (Exception)
            {
                return null;
            }

        }

        public abstract bool Connect();
        public abstract bool Disconnect();
        public abstract bool Send(byte[] bytes);
    }
}
