using System;

namespace SimpleControls.SimpleSystemInfo
{
    /// <summary>
    /// The version of the operating system this process runs on, read at construction.
    /// </summary>
    public class OperatingSystemVersion
    {
        private OperatingSystem _os = Environment.OSVersion;

        public static explicit operator OSVersionInfo(OperatingSystemVersion os)
        {
            return new OSVersionInfo((OSPlatformId)os._os.Platform, os._os.Version.Major, os._os.Version.Minor);
        }
    }
}
