/*
 * Sends raw bytes to a Windows printer queue by name through the spooler helper rather than over a
 * socket. There is no open link to hold, so Connect and Disconnect just report success, and each
 * Send opens, writes to and closes the printer itself.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;

namespace Mivolix.Connection
{
    class ConnectionAPD : AConnection
    {
        /// <summary>
        /// Queue name handed to the spooler on every Send; Load sets it from the PrinterName
        /// attribute, or to an empty string when that attribute is absent.
        /// </summary>
        public string PrinterName { get; set; }

        public ConnectionAPD()
        {
            this.Type = ConnectionTypes.APD;
        }

        public override bool Connect()
        {
            return true;
        }

        public override bool Send(byte[] bytes)
        {
            try
            {
                int dwCount = bytes.Length;
                // The managed bytes are copied to unmanaged memory because the spooler call takes
                // a raw pointer. The spooler's result is returned.
                IntPtr pUnmanagedBytes = Marshal.AllocCoTaskMem(dwCount);
                Marshal.Copy(bytes, 0, pUnmanagedBytes, dwCount);
                bool sent = RawPrinterHelper.SendBytesToPrinter(PrinterName, pUnmanagedBytes, dwCount);
                Marshal.FreeCoTaskMem(pUnmanagedBytes);
                return sent;
            }
            catch (Exception)
            {
                // Any exception, such as a null byte array, becomes false instead of reaching the
                // caller.
                return false;
            }
        }

        public override bool Disconnect()
        {
            return true;
        }

        public static AConnection Load(XmlNode node)
        {
            try
            {
                // Missing attributes just leave empty strings, so absent values never make this
                // Load fail.
                ConnectionAPD connection = new ConnectionAPD();
                string value = "";
                if (node.Attributes["Name"] != null)
                {
                    value = node.Attributes["Name"].InnerText;
                }
                connection.Name = value;
                value = "";
                if (node.Attributes["PrinterName"] != null)
                {
                    value = node.Attributes["PrinterName"].InnerText;
                }
                connection.PrinterName = value;
                return connection;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a connection for a queue named in code rather than XML, always under the fixed
        /// Name "APDPrinter".
        /// </summary>
        public static AConnection Create(string printerName)
        {
            try
            {
                return new ConnectionAPD()
                {
                    Name = "APDPrinter",
                    PrinterName = printerName
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
