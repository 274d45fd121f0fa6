using System.Globalization;

namespace Rescue
{
    /// <summary>
    /// Class for holding all the main variables and options
    /// Most constants are hardcoded in the source
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Number of trainee clients the graphics GUI supports
        /// </summary>
        public const int NumberOfTrainees = 3;

        /// <summary>
        /// Gets the system culture info
        /// </summary>
        public static CultureInfo CultureInfo { get; private set; }

        /// <summary>
        /// Static Constructor
        /// </summary>
        static Constants()
        {
            // A fixed en-US culture keeps number and text formatting the same on every machine,
            // whatever the system culture is.
            CultureInfo = new CultureInfo("en-US");
        }
    }
}
