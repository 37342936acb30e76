/*
 * Drives a serial port from settings read out of XML attributes. Load parses name, port, baud
 * rate, parity, data bits, DTR handshake and stop bits into properties; Connect builds a
 * SerialPort from them once and opens it; Send writes only while that port is open; Disconnect
 * closes it but keeps the object for reuse. No constructor sets Type, so it stays at the enum's
 * first value, Serial.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Xml;

namespace Mivolix.Connection
{
    class ConnectionSerial : AConnection
    {
        public int BaudRate { get; set; }
        public System.IO.Ports.Parity TheParity { get; set; }
        public int DataBits { get; set; }
        public System.IO.Ports.StopBits TheStopBit { get; set; }
        public string Port { get; set; }

        /// <summary>
        /// Created by the first Connect and kept afterwards, so later changes to Port, BaudRate,
        /// parity, data bits or stop bits have no effect on it.
        /// </summary>
        public System.IO.Ports.SerialPort Serial { get; set; }

        /// <summary>
        /// Maps to DtrEnable; Load sets it only when the HandShake attribute mentions DTR.
        /// </summary>
        public bool Handshake { get; set; }

        public override bool Connect()
        {
            try
            {
                if (this.Serial == null)
                {
                    this.Serial = new SerialPort(this.Port, this.BaudRate, this.TheParity, this.DataBits, this.TheStopBit);
                    
                }
                    // Applied on every Connect, so a change to Handshake takes effect even on an
                    // existing port.
                    this.Serial.DtrEnable = this.Handshake;
                // Opening only when closed makes repeated Connect calls harmless; a missing or
                // busy port throws and returns false.
                if (this.Serial.IsOpen == false)
                {
                    this.Serial.Open();

                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool Send(byte[] bytes)
        {
            try
            {
                // Writing to a port that was never opened or has been closed is reported as false
                // rather than thrown.
                if (this.Serial == null || this.Serial.IsOpen == false)
                {
                    return false;
                }

                this.Serial.Write(bytes, 0, bytes.Length);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool Disconnect()
        {
            try
            {
                // Disconnecting something never connected counts as success.
                if (this.Serial == null || this.Serial.IsOpen == false)
                {
                    return true;
                }

                // The SerialPort object stays in Serial, so a later Connect reopens it with its
                // original settings.
                this.Serial.Close();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }



        public static AConnection Load(XmlNode node)
        {
            try
            {
                ConnectionSerial connection = new ConnectionSerial();

                string value = "";
                if (node.Attributes["Name"] != null)
                {
                    value = node.Attributes["Name"].InnerText;
                }
                connection.Name = value;

                value = "";
                if (node.Attributes["Port"] != null)
                {
                    value = node.Attributes["Port"].InnerText;
                }
                connection.Port = value;

                value = "";
                if (node.Attributes["BaudRate"] != null)
                {
                    value = node.Attributes["BaudRate"].InnerText;
                }
                // BaudRate has no default: a missing or non-numeric value makes int.Parse throw
                // and Load return null.
                connection.BaudRate = int.Parse(value);

                value = "";
                if (node.Attributes["Parity"] != null)
                {
                    value = node.Attributes["Parity"].InnerText;
                }
                // Matching ignores case; an empty or unknown value leaves TheParity at its
                // default, Parity.None.
                switch (value.ToLower())
                {
                    case "none":
                        {
                            connection.TheParity = System.IO.Ports.Parity.None;
                        }
                        break;
                    case "mark":
                        {
                            connection.TheParity = System.IO.Ports.Parity.Mark;
                        }
                        break;
                    case "even":
                        {
                            connection.TheParity = System.IO.Ports.Parity.Even;
                        }
                        break;
                    case "odd":
                        {
                            connection.TheParity = System.IO.Ports.Parity.Odd;
                        }
                        break;
                    case "space":
                        {
                            connection.TheParity = System.IO.Ports.Parity.Space;
                        }
                        break;
                }

                value = "";
                if (node.Attributes["DataBits"] != null)
                {
                    value = node.Attributes["DataBits"].InnerText;
                }
                // Same rule as BaudRate: for example DataBits="8" gives 8, while an absent
                // attribute makes Load return null.
                connection.DataBits = int.Parse(value);

                // Set Handshake
                value = "";
                if (node.Attributes["HandShake"] != null)
                {
                    value = node.Attributes["HandShake"].InnerText;
                }
                // Any value containing DTR in any case turns handshaking on, for example "dtr" or
                // "RTS/DTR"; otherwise Handshake stays false.
                if (value.ToUpper().Contains("DTR") == true)
                {
                    connection.Handshake = true;
                }


                value = "";
                if (node.Attributes["StopBit"] != null)
                {
                    value = node.Attributes["StopBit"].InnerText;
                }
                // Accepts words or digits, such as "two" or "2" for StopBits.Two and "1.5" for
                // OnePointFive; an unmatched value leaves TheStopBit at its default,
                // StopBits.None.
                if (value.ToLower() == "none")
                {
                    connection.TheStopBit = System.IO.Ports.StopBits.None;
                }
                else if (value.ToLower() == "one" || value.ToLower() == "1")
                {
                    connection.TheStopBit = System.IO.Ports.StopBits.One;
                }
                else if (value.ToLower() == "two" || value.ToLower() == "2")
                {
                    connection.TheStopBit = System.IO.Ports.StopBits.Two;
                }
                else if (value.ToLower() == "onepointfive" || value.ToLower() == "1.5")
                {
                    connection.TheStopBit = System.IO.Ports.StopBits.OnePointFive;
                }
                return connection;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
