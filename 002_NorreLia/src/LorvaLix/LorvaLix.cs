/*
 * Receives raw print data over TCP, buffers it per sending address, and forwards it to the
 * configured printer, rewriting it when enabled. After each chunk is appended to the buffer,
 * OnDataReceive pulls out service commands, which are answered only for loopback senders. It then
 * records any resolution reported in the data, sends the bytes before a "^XA" marker as pre-data,
 * and extracts each complete "^XA".."^XZ" block. Complete blocks are scaled and passed through
 * every enhancement group in turn when the service is active and licensed; otherwise they are
 * forwarded unchanged. All steps share the buffer and sourceIP fields, and FindAndRemoveData
 * shrinks the buffer as it removes each block.
 */
using Mivolix.Logging;
using Mivolix.TCP;
using NorreLia;
using System;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceProcess;
using System.Text;

namespace LorvaLix
{
    class LorvaLix : ServiceBase
    {
        /// <summary>
        /// Created in OnStart and null until then, which is why IsAlive and OnStop check it.
        /// </summary>
        MyTcpListener m_TcpListener;

        /// <summary>
        /// Address whose bytes are currently in buffer; "" means no job is pending. When a service
        /// command arrives, this value is parsed as an IP address.
        /// </summary>
        string sourceIP = "";
        /// <summary>
        /// Bytes from sourceIP that have not been forwarded yet. FindAndRemoveData and the pre-data
        /// trimming replace this array, so code must reread the field after those calls rather than
        /// keep a reference to the old array.
        /// </summary>
        byte[] buffer = new byte[0];
        private Configuration m_AppConfig;
        private EnhancementGroupList m_ConfigList;
        /// <summary>
        /// Label block markers; a block runs from "^XA" through the next "^XZ".
        /// </summary>
        private byte[] delimiterBytesStart = Encoding.ASCII.GetBytes("^XA");
        private byte[] delimiterBytesEnd = Encoding.ASCII.GetBytes("^XZ");
        /// <summary>
        /// Service command framing; the header and footer text come from Tools, and a client must
        /// wrap each command in them.
        /// </summary>
        private byte[] delimiterServiceCommandStart = Encoding.ASCII.GetBytes(Tools.CommandHeader);
        private byte[] delimiterServiceCommandEnd = Encoding.ASCII.GetBytes(Tools.CommandFooter);

        private LicenseInfo m_licenseInfo;


        public LorvaLix()
        {
        }

        /// <summary>
        /// Exposes the protected OnStart so code other than the service controller can start the
        /// listener directly.
        /// </summary>
        public void Start(string[] args)
        {
            this.OnStart(args);
        }

        /// <summary>
        /// Returns false before OnStart has created the listener.
        /// </summary>
        public bool IsAlive()
        {
            return m_TcpListener != null ? m_TcpListener.IsAlive() : false;
        }

        protected override void OnStart(string[] args)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Version version = assembly.GetName().Version;
            string name = assembly.GetName().Name;
            // The data resolution starts equal to the printer resolution, so scaling is 1:1 until
            // incoming data reports its own resolution.
            m_AppConfig = Configuration.Instance;
            m_AppConfig.ReceivedDataResolution = m_AppConfig.PrinterResolution;
            m_ConfigList = new EnhancementGroupList();
            m_ConfigList.Load(Tools.FullFilename("Configuration.json"));

            m_licenseInfo = new LicenseInfo();
            // Filled in by reference. Any of the fields logged below may be null, and each is
            // logged only when present.
            LicenseControl.GetLicenseInfo(ref m_licenseInfo);


            LogFile.WriteToLogFile(" ", Info: "Info");
            LogFile.WriteToLogFile("========================================================================", Info: "Info");
            LogFile.WriteToLogFile("                  " + name, Info: "Info");
            LogFile.WriteToLogFile("Version: " + version, Info: "Info");
            LogFile.WriteToLogFile("Started: " + DateTime.Now.ToString(), Info: "Info");
            LogFile.WriteToLogFile("License: " + m_licenseInfo.Status.ToString(), Info: "Info");
            if (m_licenseInfo.Key != null) {
                // Only the last four characters of the key reach the log.
                LogFile.WriteToLogFile("License Key: " + MaskSecret(m_licenseInfo.Key), Info: "Info");
            }
            if (m_licenseInfo.BusinessName != null) {
                LogFile.WriteToLogFile("License Business: " + m_licenseInfo.BusinessName, Info: "Info");
            }
            if (m_licenseInfo.GivenName != null || m_licenseInfo.FamilyName != null) {
                LogFile.WriteToLogFile("License Name: " + m_licenseInfo.GivenName + " " + m_licenseInfo.FamilyName, Info: "Info");
            }
            if (m_licenseInfo.Country != null || m_licenseInfo.State != null) {
                LogFile.WriteToLogFile("License Location: " + m_licenseInfo.Country + " " + m_licenseInfo.State, Info: "Info");
            }
            if (m_licenseInfo.EMail != null) {
                LogFile.WriteToLogFile("License email: " + m_licenseInfo.EMail, Info: "Info");
            }

            LogFile.WriteToLogFile("========================================================================", Info: "Info");
            LogFile.WriteToLogFile(m_AppConfig.ToString(), Info: "Info");

            LogFile.WriteToLogFile("Starting TCP listener...", Info: "Info");
            // Listens on port 9100 and passes m_AppConfig.Local as the second argument. Each
            // received chunk goes to OnDataReceive, and its return value is sent back as the
            // reply.
            m_TcpListener = new MyTcpListener(9100, m_AppConfig.Local);
            m_TcpListener.SetDataDelegate(OnDataReceive);
            m_TcpListener.Start();
        }

        /// <summary>
        /// Keeps the last four characters and replaces the rest with stars: "ABCDEFGH" becomes
        /// "****EFGH". A key of four or fewer characters, such as "ABC", becomes all stars ("***").
        /// </summary>
        private static string MaskSecret(string secret)
        {
            if (secret.Length <= 4)
            {
                return new string('*', secret.Length);
            }
            return new string('*', secret.Length - 4) + secret.Substring(secret.Length - 4);
        }

        protected override void OnStop()
        {
            LogFile.WriteToLogFile("Shutting down Label Boost service...", Info: "Info");
            if (m_TcpListener != null)
            {
                // The null check covers OnStop arriving before OnStart created the listener.
                m_TcpListener.Stop();
            }
        }

        /// <summary>
        /// Called with each chunk from the listener, or with null data when the listener signals a
        /// timeout. Returns a service command reply, or null when there is nothing to send back.
        /// Only the first length bytes of data are used.
        /// </summary>
        protected byte[] OnDataReceive(byte[] data, int length, string fromIP)
        {
            if (data == null)
            {
                // timeout occured.
                // we have some data, and it was from the same source.
                // process the data as we haven't had a fresh job for a while.
                // the printer may be expecting more, but we're tired of waiting.
                // (the user should have properly closed the job ^XZ)
                if (buffer.Length != 0)
                {
                    LogFile.WriteToLogFile($"OnDataReceive: Sending print data after disconnect (postData) to printer: {buffer.Length} bytes from {sourceIP}", "Error");
                    this.SendToPrinter(buffer);
                    // Emptying the buffer after the flush keeps those bytes from being sent a
                    // second time.
                    Array.Resize(ref buffer, 0);
                }
                // Clearing sourceIP makes the next chunk, from any address, start a new buffer.
                sourceIP = "";

                return null;
            }

            LogFile.WriteToLogFile($"OnDataReceive: Received {length} bytes from {fromIP}.", "Info");

            // A chunk from a different address ends the previous sender's job: anything still
            // buffered is flushed unchanged, and the buffer restarts with this chunk.
            if (!fromIP.Equals(sourceIP))
            {
                if (buffer.Length != 0)
                {
                    LogFile.WriteToLogFile($"OnDataReceive: Incomplete print job received {buffer.Length} bytes from {sourceIP}. Sending to printer.", "Error");
                    this.SendToPrinter(buffer);
                }

                Array.Resize(ref buffer, length);
                Array.Copy(data, 0, buffer, 0, length);
                sourceIP = fromIP;
            }
            else
            {
                // Same sender, so the chunk is appended: for example, 10 buffered bytes plus a
                // 6-byte chunk give a 16-byte buffer with the chunk at offset 10.
                int oldLength = buffer.Length;
                Array.Resize(ref buffer, oldLength + length);
                Array.Copy(data, 0, buffer, oldLength, length);
            }

            byte[] responseData = null;
            // Commands are extracted one at a time, and the loop stops as soon as one sets
            // responseData or none is left. A second command in the same buffer therefore waits
            // for the next receive. An exception is logged, and the rest of the buffer still goes
            // through the label handling below.
            try
            {
                while (responseData == null && HandleServiceCommand(ref responseData)) ;
            }
            catch (Exception e)
            {
                LogFile.WriteToLogFile("OnDataReceive: Exception: " + e.Message, "Error");
            }

            // A value of -1 means no resolution was found. Any other value is stored and written
            // to the configuration for later scaling.
            int dpi = EnhancementProcessor.GetDataDPI(buffer);
            if (dpi > -1)
            {
                m_AppConfig.ReceivedDataResolution = dpi;
                m_AppConfig.WriteConfiguration();
            }

            // Handles each "^XA" in turn; bytes before the marker are pre-data. The loop ends when
            // no marker is left or the current block has no "^XZ" yet. Bytes with no "^XA" at all
            // stay buffered until a different sender or a timeout flushes them.
            int j = Tools.IndexOf(buffer, delimiterBytesStart, 0);
            while (j >= 0)
            {
                if (j > 0)
                {
                    byte[] pre = new byte[j];
                    Array.Copy(buffer, 0, pre, 0, j);
                    LogFile.WriteToLogFile("OnDataReceive: found " + pre.Length.ToString() + " pre-Data bytes. Data in B64:", Info: "Info");
                    LogFile.WriteToLogFileBinaryData(pre, Info: "Info");
                    // we have raw data to pass on.  We also want to see if there is any image.  Operator logo etc.
                    pre = HandleBinaryImageData(pre);
                    LogFile.WriteToLogFile("Processing and sending to printer.", Info: "Info");
                    this.SendToPrinter(pre);
                    // trim pre-data from buffer so we can handle any multiple label data.
                    byte[] newBuf = new byte[buffer.Length - j];
                    Array.Copy(buffer, j, newBuf, 0, newBuf.Length);
                    // After trimming, the marker sits at index 0, so the next search finds j == 0
                    // and this branch is skipped.
                    buffer = newBuf;
                }

                // Each successful call removes one block from buffer, which moves the loop
                // forward; false leaves the partial block buffered.
                if (!HandleZPLData())
                {
                    // no closing delimiter, wait until buffer is complete.
                    break;
                }

                j = Tools.IndexOf(buffer, delimiterBytesStart, 0);
            }

            return responseData;
        }

        /// <summary>
        /// Finds the first header, then the first footer at or after it. It cuts everything from
        /// the header through the footer out of buffer and returns those bytes; it returns null and
        /// leaves buffer untouched when either marker is missing. Zero bytes directly after the
        /// footer are dropped as well. Example: for buffer "ab^XA12^XZ\0\0cd" (14 bytes), the
        /// header is at 2 and the footer at 7, so data is "^XA12^XZ" (8 bytes). The end then skips
        /// to 12, and buffer becomes "abcd".
        /// </summary>
        byte[] FindAndRemoveData(byte[] header, byte[] footer, string msg)
        {
            int startPos = Tools.IndexOf(buffer, header, 0);
            if (startPos < 0)
            {
                // not found
                return null;
            }

            int endPos = Tools.IndexOf(buffer, footer, startPos);
            if (endPos < startPos)
            {
                // no closing delimiter, wait until buffer is complete.
                return null;
            }

            // end position should be the end of the command
            endPos += footer.Length;

            // extract command
            byte[] data = new byte[endPos - startPos];
            Array.Copy(buffer, startPos, data, 0, data.Length);

            // remove trailing 0's
            while (endPos < buffer.Length && buffer[endPos] == 0)
            {
                ++endPos;
            }

            // resize buffer; bytes before the command, such as print data, stay in it
            int remainingBytes = buffer.Length - endPos;
            // If nothing comes before the block and nothing follows it, the buffer becomes empty.
            if (startPos + remainingBytes > 0)
            {
                byte[] newBuffer = new byte[startPos + remainingBytes];
                Array.Copy(buffer, 0, newBuffer, 0, startPos);
                Array.Copy(buffer, endPos, newBuffer, startPos, remainingBytes);
                buffer = newBuffer;
            }
            else
            {
                Array.Resize(ref buffer, 0);
            }

            return data;
        }

        /// <summary>
        /// Returns false only when buffer holds no complete command block. Otherwise the block is
        /// consumed, response holds the reply, and the result is true. A block is the header, the
        /// command name, an optional ':' with a payload, then the footer.
        /// </summary>
        bool HandleServiceCommand(ref byte[] response)
        {
            string responseString = "";

            byte[] commandData = FindAndRemoveData(delimiterServiceCommandStart, delimiterServiceCommandEnd, "Command");
            if (commandData == null)
            {
                return false;
            }

            // The colon is searched for only after the header, so a colon inside the header text
            // is never taken as the separator.
            int dataStartPos = Tools.IndexOf(commandData, new byte[] { 0x3a }, delimiterServiceCommandStart.Length);
            if (dataStartPos < 0)
            {
                // no colon: the command runs up to the footer and has no payload
                dataStartPos = commandData.Length - delimiterServiceCommandEnd.Length;

            }

            // Example with a 3-byte header and footer: header + "setconfig:{}" + footer is 18
            // bytes with the colon at 12. The command is then the 9 bytes from offset 3
            // ("setconfig"), and the payload length is 18-3-12-1 = 2 ("{}"). Without a colon the
            // same formula gives -1, which Math.Max turns into an empty payload.
            string command = Encoding.UTF8.GetString(commandData, delimiterServiceCommandStart.Length, dataStartPos - delimiterServiceCommandStart.Length);
            byte[] payload = new byte[Math.Max(0, commandData.Length - delimiterServiceCommandEnd.Length - dataStartPos - 1)];
            Array.Copy(commandData, dataStartPos + 1, payload, 0, payload.Length);
            string payloadString = Encoding.UTF8.GetString(payload);

            // For commands whose name contains "license", the payload and reply are kept out of
            // the log.
            bool isLicenseCommand = command.ToLower().Contains("license");
            if (!isLicenseCommand)
            {
                LogFile.WriteToLogFile($"Command {command} from {sourceIP} -> '{payloadString}'", Info: "Info");
            }
            else
            {
                LogFile.WriteToLogFile($"Command {command} from {sourceIP}", Info: "Info");
            }
            // Settings, groups, licence and log are served only to this machine, where the client
            // runs; print jobs may still come from anywhere.
            if (!System.Net.IPAddress.IsLoopback(System.Net.IPAddress.Parse(sourceIP)))
            {
                // A refused command still counts as handled, and its error text becomes the reply,
                // so the caller's loop stops.
                response = Encoding.UTF8.GetBytes("error: Command '" + command + "' refused from " + sourceIP);
                return true;
            }
            // Names are matched without regard to case; an unknown name gets an error reply rather
            // than being ignored.
            switch (command.ToLower())
            {
                // EnhancementGroupList - set
                case "setconfig":
                    responseString = m_ConfigList.SetConfiguration(payload);
                    response = Encoding.UTF8.GetBytes(responseString);
                    break;
                // EnhancementGroupList - get
                case "getconfig":
                    responseString = m_ConfigList.GetConfiguration();
                    response = Encoding.UTF8.GetBytes(responseString);
                    break;
                // Configuration - set
                case "setservice":
                    responseString = Configuration.SetConfiguration(payload);
                    response = Encoding.UTF8.GetBytes(responseString);
                    // reload printer settings
                    if (responseString.Contains("success"))
                    {
                        // Only a reply containing "success" pushes the new resolution and label
                        // size to the printer.
                        this.loadSettingsToPrinter();
                    }
                    break;
                // Configuration - get
                case "getservice":
                    responseString = Configuration.GetConfiguration();
                    response = Encoding.UTF8.GetBytes(responseString);
                    break;

                // LicenseInfo - set
                case "setlicense":
                    responseString = LicenseInfo.SetLicenseInfo(payload);
                    response = Encoding.UTF8.GetBytes(responseString);
                    break;
                // LicenseInfo - get
                case "getlicense":
                    responseString = Newtonsoft.Json.JsonConvert.SerializeObject(LicenseInfo.GetLicenseInfo(), Newtonsoft.Json.Formatting.None);
                    response = Encoding.UTF8.GetBytes(responseString);
                    break;

                // Offline activation - set
                case "setofflinelicense":
                    if (LicenseControl.ActivateOffline(payload))
                    {
                        responseString = Newtonsoft.Json.JsonConvert.SerializeObject(LicenseInfo.GetLicenseInfo(), Newtonsoft.Json.Formatting.None);
                    }
                    else
                    {
                        responseString = "Unable to activate offline license";
                    }
                    response = Encoding.UTF8.GetBytes(responseString);
                    break;
                case "getofflinelicense":
                    // The reply is the raw bytes from GetOffline. An empty result is logged as
                    // "error" but is still returned as an empty, non-null reply.
                    response = LicenseControl.GetOffline(payloadString);
                    responseString = response.Length == 0 ? "error" : Encoding.UTF8.GetString(response);
                    break;

                // LogFile Management
                case "getlogfile":
                    responseString = LogFile.GetCurrentLogFile();
                    response = Encoding.UTF8.GetBytes(responseString);
                    break;

                // unknown command
                default:
                    responseString = "error: Unknown command '" + command + "'";
                    response = Encoding.UTF8.GetBytes(responseString);
                    break;
            }

            // Empty replies are not logged, and log-file and license replies are logged by command
            // name only.
            if (response.Length != 0)
            {
                if (!command.ToLower().Equals("getlogfile") && !isLicenseCommand)
                {
                    LogFile.WriteToLogFile($"Command {command} from {sourceIP} <- '{responseString}'", Info: "Info");
                }
                else
                {
                    LogFile.WriteToLogFile($"Command {command} from {sourceIP}", Info: "Info");
                }
            }

            return true;
        }

        /// <summary>
        /// Extracts one complete label block, processes it and sends it. Returns false, sending
        /// nothing, when no complete block is buffered.
        /// </summary>
        bool HandleZPLData()
        {
            byte[] data = FindAndRemoveData(delimiterBytesStart, delimiterBytesEnd, "ZPL");
            if (data == null)
            {
                return false;
            }

            // output the b64 string (in case the user wants to replicate the err by sending the ZPL again via our tcp port from a print server)
            LogFile.WriteToLogFile("ZPL PrintJob Data in B64:", Info: "Info");
            LogFile.WriteToLogFileBinaryData(data, Info: "Info");

            // Rewriting needs both the active flag and a valid license; otherwise one of the two
            // branches below logs why the block passes through unchanged.
            if (m_AppConfig.Active && LicenseControl.isLicenseOK())
            {
                LogFile.WriteToLogFile($"Received ZPL block with {data.Length} bytes from {sourceIP}:", Info: "Info");
                LogFile.WriteToLogFile(Encoding.UTF8.GetString(data), Info: "Info");

                // pre-load all the images first
                loadImagesToPrinter();
                // correct gfa bugs from applications like NiceLabels
                data = EnhancementProcessor.FixGFAImageCommands(data);
                // scale to printer dpi
                LogFile.WriteToLogFile("Scaling coordinates...", Info: "Info");
                // Coordinates are converted from the configured data resolution to the printer
                // resolution before any group runs.
                data = EnhancementProcessor.ScaleCoordinates(data, m_AppConfig.GetDataResolution(), m_AppConfig.PrinterResolution);

                // Groups run in list order, and each works on the previous group's output, so
                // reordering the groups can change the result.
                foreach (EnhancementGroup g in m_ConfigList)
                {
                    EnhancementProcessor processor = new EnhancementProcessor(g);
                    byte[] processedData = processor.ProcessData(data);
                    LogFile.WriteToLogFile("Group '" + g.GroupName + "': enhanced ZPL block:", Info: "Info");
                    LogFile.WriteToLogFile(Encoding.UTF8.GetString(processedData), Info: "Info");
                    data = processedData;
                }
            }
            else if (!m_AppConfig.Active)
            {
                LogFile.WriteToLogFile("App is in bypass mode --> passing data through unchanged.", Info: "Info");
            }
            else
            {
                LogFile.WriteToLogFile("App license is invalid --> passing data through unchanged.", Info: "Info");
            }

            // The block is sent in every branch, rewritten or not.
            this.SendToPrinter(data);

            return true;
        }

        /// <summary>
        /// Finds each "~DYR" graphic download in pre-data and rescales its PNG by the printer
        /// resolution over the data resolution. It then rebuilds the download header with the new
        /// byte count. If at least one graphic is rebuilt, only the rebuilt packets, joined
        /// together, are returned; otherwise the input comes back unchanged.
        /// </summary>
        byte[] HandleBinaryImageData(byte[] imageData)
        {
            List<byte[]> downloadedGraphics = new List<byte[]>();
            // For example, printer 300 over data 200 gives 1.5; the cast to double prevents
            // integer division from truncating it to 1.
            double scale = (double)m_AppConfig.PrinterResolution / m_AppConfig.GetDataResolution();

            // SAP pre-print data block - strip out images. Loading images to printer does not work if bi level graphic is > approx 40kB
            byte[] sapHeader = Encoding.ASCII.GetBytes("~DYR");
            int downloadPos = -1;
            do
            {
                // Each search starts one byte after the previous hit, so every occurrence is
                // visited once; the loop ends when the search returns -1.
                downloadPos = Tools.IndexOf(imageData, sapHeader, downloadPos + 1);
                if (downloadPos >= 0)
                {
                    // PNG header
                    int imagePos = Tools.IndexOf(imageData, new byte[] { 0x89, 0x50, 0x4E, 0x47 }, downloadPos + sapHeader.Length);
                    if (imagePos >= 0)
                    {
                        // extract png bitmap
                        byte[] imageBin = new byte[imageData.Length - imagePos];
                        Array.Copy(imageData, imagePos, imageBin, 0, imageBin.Length);
                        // The image slice runs from the PNG signature to the end of the data, not
                        // only up to the next download.
                        byte[] downloadBin = Tools.GetImageData(Tools.ScaleImage(Tools.LoadImageFromBytes(imageBin), scale), ImageFormat.Png);

                        // rebuild header with new size
                        byte[] oldDownloadBin = new byte[imagePos - downloadPos];
                        Array.Copy(imageData, downloadPos, oldDownloadBin, 0, oldDownloadBin.Length);
                        // Tools.GetSubString2 is given ':' and ',' to take the graphic name from
                        // the old header; an empty result drops this graphic and logs an error.
                        string oldDownloadStr = Tools.GetSubString2(Encoding.UTF8.GetString(oldDownloadBin), ":", ",");
                        if (oldDownloadStr != "")
                        {
                            // The new header carries the rebuilt PNG length: a name "LOGO" and a
                            // 1500-byte PNG give "~DYR:LOGO,B,P,1500,0,".
                            string downloadHeader = "~DYR:" + oldDownloadStr + ",B,P," + downloadBin.Length + ",0,";
                            byte[] downloadHeaderBin = Encoding.ASCII.GetBytes(downloadHeader);

                            // rebuild download packet
                            byte[] downloadData = new byte[downloadHeaderBin.Length + downloadBin.Length];
                            Array.Copy(downloadHeaderBin, 0, downloadData, 0, downloadHeaderBin.Length);
                            Array.Copy(downloadBin, 0, downloadData, downloadHeaderBin.Length, downloadBin.Length);
                            downloadedGraphics.Add(downloadData);
                        }
                        else
                        {
                            LogFile.WriteToLogFile("HandleBinaryImageData: No image name found.", Info: "Error");
                        }
                    }
                }
            } while (downloadPos > -1);

            LogFile.WriteToLogFile("HandleBinaryImageData: " + downloadedGraphics.Count + " images found in data", Info: "Info");
            // Summing the packet lengths first lets the combined array be allocated once.
            int length = 0;
            foreach (byte[] d in downloadedGraphics)
            {
                length += d.Length;
            }

            if (length > 0)
            {
                byte[] combinedData = new byte[length];
                int p = 0;
                foreach (byte[] d in downloadedGraphics)
                {
                    Array.Copy(d, 0, combinedData, p, d.Length);
                    p += d.Length;
                }

                return combinedData;
            }

            return imageData;
        }

        /// <summary>
        /// With no printer selected, the job is only logged. Otherwise one connection is opened per
        /// job and closed even when connecting failed.
        /// </summary>
        private void SendToPrinter(byte[] printJob)
        {
            LogFile.WriteToLogFile("Sending print job to printer. B64 of binary print job:", "Info");
            LogFile.WriteToLogFileBinaryData(printJob, Info: "Info");

            if (!string.IsNullOrEmpty(m_AppConfig.SelectedPrinter))
            {
                Mivolix.Connection.AConnection conPrinter = Mivolix.Connection.ConnectionAPD.Create(m_AppConfig.SelectedPrinter);
                LogFile.WriteToLogFile("Connecting to the printer...", "Info");
                if (conPrinter.Connect())
                {
                    LogFile.WriteToLogFile("Sending the " + printJob.Length.ToString() + " bytes of data to the printer...", "Info");
                    conPrinter.Send(printJob);
                }
                LogFile.WriteToLogFile("Disconnecting from the printer...", "Info");
                conPrinter.Disconnect();
            }

            return;
        }

        /// <summary>
        /// Sends each INSERT_IMAGE rule's image, then its alternate image, as downloads named
        /// IMAGE0, IMAGE1 and so on across all groups, and stores each name on the rule. Numbering
        /// restarts at 0 on every call, which happens once per label block. An exception skips the
        /// rest of that rule and sets the result to false; the remaining rules are still processed.
        /// </summary>
        private bool loadImagesToPrinter()
        {
            bool success = true;
            byte[] data = null;
            int imageNumber = 0;
            foreach (EnhancementGroup grp in m_ConfigList)
            {
                foreach (EnhancementRule r in grp)
                {
                    if (r.Action == Actions.INSERT_IMAGE)
                    {
                        try
                        {
                            // An empty base64 string means this slot has no image, so it takes no
                            // number.
                            if (r.ImageDataB64 != "")
                            {
                                byte[] image = Convert.FromBase64String(r.ImageDataB64);
                                string name = "IMAGE" + imageNumber.ToString();
                                r.PrinterImageName = name;
                                byte[] sap = Encoding.ASCII.GetBytes("~DYR:" + name + ", B,P," + image.Length.ToString() + ",100,");
                                data = new byte[sap.Length + image.Length];
                                Array.Copy(sap, data, sap.Length);
                                Array.Copy(image, 0, data, sap.Length, image.Length);

                                LogFile.WriteToLogFile("Sending pre-loaded image '" + name + "' to printer. B64 of binary data:", Info: "Info");
                                LogFile.WriteToLogFileBinaryData(data, Info: "Info");

                                if (!string.IsNullOrEmpty(m_AppConfig.SelectedPrinter))
                                {
                                    Mivolix.Connection.AConnection conPrinter = Mivolix.Connection.ConnectionAPD.Create(m_AppConfig.SelectedPrinter);
                                    if (conPrinter.Connect())
                                    {
                                        conPrinter.Send(data);
                                        System.Threading.Thread.Sleep(200);
                                    }
                                    conPrinter.Disconnect();
                                }

                                imageNumber++;
                            }
                            if (r.AlternateImageDataB64 != "")
                            {
                                byte[] image = Convert.FromBase64String(r.AlternateImageDataB64);
                                string name = "IMAGE" + imageNumber.ToString();
                                LogFile.WriteToLogFile("Loading image '" + name + "' to printer.", Info: "Info");
                                r.AlternatePrinterImageName = name;
                                byte[] sap = Encoding.ASCII.GetBytes("~DYR:" + name + ", B,P," + image.Length.ToString() + ",100,");
                                data = new byte[sap.Length + image.Length];
                                Array.Copy(sap, data, sap.Length);
                                Array.Copy(image, 0, data, sap.Length, image.Length);

                                LogFile.WriteToLogFile("Sending pre-loaded image '" + name + "' to printer. B64 of binary data:", Info: "Info");
                                LogFile.WriteToLogFileBinaryData(data, Info: "Info");

                                if (!string.IsNullOrEmpty(m_AppConfig.SelectedPrinter))
                                {
                                    Mivolix.Connection.AConnection conPrinter = Mivolix.Connection.ConnectionAPD.Create(m_AppConfig.SelectedPrinter);
                                    if (conPrinter.Connect())
                                    {
                                        conPrinter.Send(data);
                                        System.Threading.Thread.Sleep(200);
                                    }
                                    conPrinter.Disconnect();
                                }
                                
                                imageNumber++;
                            }
                        }
                        catch (Exception e)
                        {
                            LogFile.WriteToLogFile("Exceptions while trying to read or write image data: " + e.Message, "Error");
                            success = false;
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Builds one "^XA".."^XZ" block holding the printer resolution and the label size in dots,
        /// and sends it to the selected printer. Returns true every time, even when nothing was
        /// sent.
        /// </summary>
        private bool loadSettingsToPrinter()
        {
            bool result = true;

            LogFile.WriteToLogFile("Loading settings to printer:", Info: "Info");
            // Size times resolution, truncated: a LabelLength of 4.1 at 203 gives 832.3, stored as
            // 832.
            int lengthInDots = (int)(m_AppConfig.LabelLength * m_AppConfig.PrinterResolution);
            int widthInDots = (int)(m_AppConfig.LabelWidth * m_AppConfig.PrinterResolution);
            string o = "^XA" + "^S(CLR,R," + m_AppConfig.PrinterResolution.ToString() + "^S(CLR,P," + m_AppConfig.PrinterResolution.ToString() + "^S(CLR,Z," + m_AppConfig.PrinterResolution.ToString() + "^S(CLS,L," + lengthInDots.ToString() + "^S(CLS,P," + widthInDots.ToString() + "^XZ";
            LogFile.WriteToLogFile(o, Info: "Info");
            byte[] data = Encoding.ASCII.GetBytes(o);

            if (!string.IsNullOrEmpty(m_AppConfig.SelectedPrinter))
            {
                Mivolix.Connection.AConnection conPrinter = Mivolix.Connection.ConnectionAPD.Create(m_AppConfig.SelectedPrinter);
                if (conPrinter.Connect())
                {
                    conPrinter.Send(data);
                    System.Threading.Thread.Sleep(200);
                }
                conPrinter.Disconnect();
            }
            return result;
        }
    }
}
