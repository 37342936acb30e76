using Newtonsoft.Json;

using System;
using System.Text;

using Mivolix.TCP;
using Mivolix.Logging;

namespace NorreLia
{
    public class Configuration
    {
        #region Private properties
        public string SelectedPrinter = "";
        public double LabelWidth = 4.0;     //inches
        public double LabelLength = 10.0;   //inches
        public int PrinterResolution = 200; //dpi
        /// <summary>
        /// Used for both the getservice and setservice connections to the local service.
        /// </summary>
        public int ListeningPortNumber = 9100;
        public string LastEnhancementConfig = "";
        public bool Local;
        public bool SplashScreenOff;
        public bool Active;
        public int ReceivedDataResolution;
        public int PrintingAppResolution;

        /// <summary>
        /// Null until Instance is first read, which triggers LoadConfiguration.
        /// </summary>
        private static Configuration m_instance;
        #endregion

        #region Constructor
        private Configuration()
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The property returns the field by reference, so a caller can bind a ref local to it, and
        /// assigning through that ref replaces the shared instance itself.
        /// </summary>
        public static ref Configuration Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = LoadConfiguration();
                }
                return ref m_instance;
            }
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// A default object is created first so Tools.Load receives a non-null target by ref.
        /// Fields the file does not set keep the initial values declared above.
        /// </summary>
        private static Configuration LoadConfiguration()
        {
            if (m_instance == null)
            {
                m_instance = new Configuration();
            }

            Tools.Load<Configuration>(typeof(Configuration).Namespace + ".json", ref m_instance);

            return m_instance;
        }

        public bool Retrieve()
        {
            try
            {
                byte[] buf = Tools.PackCommand("getservice", "");
                MyTcpClient client = new MyTcpClient("127.0.0.1", ListeningPortNumber);

                if (!client.SendData(buf))
                    return false;

                byte[] data = client.ReadData();
                if (data == null)
                    return false;

                string ret = Encoding.UTF8.GetString(data);
                // Only a reply wrapped in braces is treated as settings JSON. Any other text is
                // logged as an error. PopulateObject overwrites only the members present in the
                // reply, and the merged result is then saved to the file.
                if (ret.StartsWith("{") && ret.EndsWith("}"))
                {
                  JsonConvert.PopulateObject(ret, m_instance);
                  WriteConfiguration();
                  return true;
                }
                else
                {
                    LogFile.WriteToLogFile("Service getservice error: " + ret, "Error");
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteToLogFile("Service getservice exception: " + ex.Message, "Error");
            }

            return false;
        }

        public bool Apply()
        {
            try
            {
                byte[] buf = Tools.PackCommand("setservice", JsonConvert.SerializeObject(m_instance, Newtonsoft.Json.Formatting.Indented));
                MyTcpClient client = new MyTcpClient("127.0.0.1", ListeningPortNumber);

                if (!client.SendData(buf))
                    return false;

                byte[] data = client.ReadData();
                if (data == null)
                    return false;

                string ret = Encoding.UTF8.GetString(data);
                if (ret.Equals("success"))
                {
                    return true;
                }
                else
                {
                    LogFile.WriteToLogFile("Service setservice error: " + ret, "Error");
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteToLogFile("Service setservice exception: " + ex.Message, "Error");
            }

            return false;
        }

        public bool WriteConfiguration()
        {
            return Tools.Save<Configuration>(m_instance, typeof(Configuration).Namespace + ".json");
        }

        /// <summary>
        /// PrintingAppResolution wins whenever it is non-zero. Otherwise a positive
        /// ReceivedDataResolution is used, and failing that PrinterResolution. For example, (0,
        /// 300, 200) gives 300, (0, 0, 200) gives 200, and 600 for PrintingAppResolution gives 600.
        /// </summary>
        public int GetDataResolution()
        {
            int res = PrinterResolution;
            if (PrintingAppResolution == 0)
            {
                if (ReceivedDataResolution > 0)
                    res = ReceivedDataResolution;
            }
            else
            {
                res = PrintingAppResolution;
            }

            return res;
        }

        /// <summary>
        /// Lists only the printer, size, resolution and port fields. LastEnhancementConfig and the
        /// three flags are left out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Configuration:");
            sb.AppendLine("SelectedPrinter: " + SelectedPrinter);
            sb.AppendLine("LabelWidth: " + LabelWidth.ToString());
            sb.AppendLine("LabelLength: " + LabelLength.ToString());
            sb.AppendLine("PrinterResolution: " + PrinterResolution.ToString());
            sb.AppendLine("ListeningPortNumber: " + ListeningPortNumber.ToString());
            sb.AppendLine("ReceivedDataResolution: " + ReceivedDataResolution.ToString());
            sb.AppendLine("PrintingAppResolution: " + PrintingAppResolution.ToString());

            return sb.ToString();
        }
        #endregion
    }
}
