using System.Linq;

namespace SDK
{
    /// <summary>
    /// The switches the programs take besides the ones they handle themselves.
    /// </summary>
    public static class CommandLineOptions
    {
        /// <summary>
        /// True unless --multiple-instances is given: a second copy of the window then only wakes the
        /// first.
        /// </summary>
        public static bool SingleInstance { get; private set; } = true;

        public static void ProcessCommandLineOptions(string[] args)
        {
            SingleInstance = !args.Contains("--multiple-instances");
        }
    }
}
