/*
 * Holds the program's settings as one shared instance that is loaded from NorreLia.json on first
 * access through Instance. SetConfiguration merges incoming JSON bytes into that instance and
 * writes it back through WriteConfiguration. GetConfiguration returns the instance as compact
 * JSON. Both report failures as strings beginning with "error:" rather than by throwing.
 * GetDataResolution decides which of three resolution settings is in effect.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace NorreLia
{
    public class Configuration
    {
        /// <summary>
        /// Private, so instances come only from LoadConfiguration; the field initializers below
        /// give the values a fresh instance starts with before Tools.Load is applied.
        /// </summary>
        private Configuration()
        {

        }

        public bool Local = false;
        public string SelectedPrinter = "";
        public double LabelWidth = 4;
        public double LabelLength = 10;
        public int PrinterResolution = 200;
        public int ListeningPortNumber = 9100;
        public bool SplashScreenOff = false;
        public bool Active = false;
        public int ReceivedDataResolution = 0;
        public int PrintingAppResolution = 0;
        public string LastEnhancementConfig = "";

        //*********************************************************************
        //
        //  Instance (public static property)
        //  Get instance of Configuration class
        //
        //  Outputs: static instance
        //
        //*********************************************************************
        private static Configuration m_instance;
        /// <summary>
        /// Returned by reference, so a caller can read the shared instance or assign a new
        /// Configuration into m_instance directly. The first access loads it; later accesses return
        /// the same object without touching the file.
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

        //*********************************************************************
        //
        //  LoadConfiguration (static method)
        //  Load configuration from the namespace-named json file
        //
        //  Outputs: Configuration object
        //
        //*********************************************************************
        private static Configuration LoadConfiguration()
        {
            // A default instance is made first so Tools.Load has a non-null target to work on by
            // reference; whatever Tools.Load leaves in m_instance is returned.
            if (m_instance == null)
            {
                m_instance = new Configuration();
            }
            Tools.Load<Configuration>(typeof(Configuration).Namespace + ".json", ref m_instance);
            return m_instance;
        }

        //*********************************************************************
        //
        //  SetConfiguration (static method)
        //  Set configuration in memory from byte array (Json)
        //
        //  Inputs: configuration - byte array (Json)
        //
        //  Outputs: success or error message
        //
        //*********************************************************************
        public static string SetConfiguration(byte[] configuration)
        {
            try
            {
                // PopulateObject merges onto the existing object, so only members named in the
                // JSON change: {"ListeningPortNumber":9101} alters the port and keeps every other
                // setting. It works on m_instance as it stands, so Instance should have been read
                // at least once first.
                JsonConvert.PopulateObject(Encoding.UTF8.GetString(configuration), m_instance);
                // The merged values are written to disk at once; if the write fails they still
                // remain in memory, and only the returned string shows it.
                if (m_instance.WriteConfiguration())
                    return "success";
                return "error: save failure";
            }
            catch (Exception ex)
            {
                return "error:" + ex.Message;
            }
        }

        //*********************************************************************
        //
        //  GetConfiguration (static method)
        //  Get configuration (Json) from memory
        //
        //  Outputs: Configuration (Json)
        //
        //*********************************************************************
        public static string GetConfiguration()
        {
            try
            {
                // Newtonsoft serializes all public fields, so every setting appears in the result,
                // including the ones ToString leaves out.
                return JsonConvert.SerializeObject(m_instance, Formatting.None);
            }
            catch (Exception ex)
            {
                return "error:" + ex.Message;
            }
        }

        public bool WriteConfiguration()
        {
            // Saves the shared m_instance to the same file LoadConfiguration reads (the namespace
            // gives NorreLia.json); the result is Tools.Save's success flag.
            return Tools.Save(m_instance, typeof(Configuration).Namespace + ".json");
        }

        //*********************************************************************
        //
        //  GetDataResolution
        //  Get calculated print enhancement resolution
        //
        //  Inputs:
        //      none
        //
        //  Outputs:integer with resolution
        //
        //*********************************************************************
        public int GetDataResolution()
        {
            // Precedence: a non-zero PrintingAppResolution wins, otherwise a positive
            // ReceivedDataResolution, otherwise PrinterResolution. For example, app 0, received
            // 300 and printer 200 give 300; app 0 and received 0 give 200; app 600 gives 600
            // whatever the others are.
            int resultResolution = PrinterResolution;
            if (PrintingAppResolution == 0)
            {
                if (ReceivedDataResolution > 0)
                {
                    resultResolution = ReceivedDataResolution;
                }
            }
            else
            {
                resultResolution = PrintingAppResolution;
            }
            return resultResolution;

        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Lists only the printer, label, port and resolution settings; Local, SplashScreenOff,
            // Active and LastEnhancementConfig are left out.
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
    }
}
