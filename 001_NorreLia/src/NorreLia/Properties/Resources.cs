/*
 * Serves the YES and NO texts from one ResourceManager, built on first use and then reused, which
 * reads the NorreLia.Properties.Resources set in this class's assembly.
 */
using System.Resources;

namespace NorreLia.Properties
{
    /// <summary>
    /// The texts in Resources.resx, embedded by both programs as NorreLia.Properties.Resources.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager s_resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (s_resourceManager == null)
                {
                    s_resourceManager = new ResourceManager("NorreLia.Properties.Resources", typeof(Resources).Assembly);
                }
                return s_resourceManager;
            }
        }

        /// <summary>
        /// GetString looks up the current UI culture and returns null for an unknown name.
        /// </summary>
        public static string YES => ResourceManager.GetString("YES");

        public static string NO => ResourceManager.GetString("NO");
    }
}
