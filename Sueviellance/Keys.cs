/*
 * Defines shared string constants so every caller compares and stores identical literal text. The
 * values fall into two groups: readable phrases, some containing spaces, and short lowercase
 * tokens.
 */
namespace Sueviellance
{
    class Keys
    {
        public const string Informative = "Informative";
        public const string Emergency = "Emergency";
        public const string Default = "Default";
        public const string None = "None";
        /// <summary>
        /// The values include spaces and mixed case, so any comparison against these constants must
        /// match this exact text.
        /// </summary>
        public const string OnStartofApplication = "On start of Application";
        public const string SpecificTime = "At specified time";
        public const string OnMotion = "On Motion";
        public const string Always = "Always";
        public const string NewContact = "Add New Contact";
        public const string DeviceMode = "Device";
        public const string IPCameraMode = "IPCamera";
        public const string RemoteMode = "Remote";
        /// <summary>
        /// From here the values are short lowercase tokens; renaming a constant is harmless, but
        /// changing its value changes what it matches.
        /// </summary>
        public const string Userid = "userid";
        public const string DateofInstallation = "doi";
        public const string TrialVersion = "trial";
        public const string SubscribedUpto = "subsupto";
        public const string CurrentDate = "currentDate";
        public const string Key = "key";
        public const string SoftwareID = "soft";
        public const string PlugInID = "plugin";
        public const string ServerID = "server";
    }
}
