/*
 * Holds a platform id with a major and minor version number and orders such values by platform
 * first, then major, then minor, so a running system can be tested against a fixed value such as
 * Win2000 with > or <.
 */
namespace SimpleControls.SimpleSystemInfo
{
    /// <summary>
    /// A platform with a major and minor version. Comparison goes by platform, then major, then
    /// minor version.
    /// </summary>
    public class OSVersionInfo
    {
        public static readonly OSVersionInfo Win2000 = new OSVersionInfo(OSPlatformId.Win32NT, 5, 0);

        private OSPlatformId _platform;
        private int _major;
        private int _minor;

        public OSVersionInfo(OSPlatformId platform, int major, int minor)
        {
            _platform = platform;
            _major = major;
            _minor = minor;
        }

        /// <summary>
        /// Returns negative, zero or positive; for example Win32NT 5.1 against Win2000 (Win32NT
        /// 5.0) ties on platform and major, so the minors 1 and 0 decide and the result is
        /// positive.
        /// </summary>
        private static int Compare(OSVersionInfo a, OSVersionInfo b)
        {
            if (a._platform != b._platform)
                return a._platform.CompareTo(b._platform);
            if (a._major != b._major)
                return a._major.CompareTo(b._major);
            return a._minor.CompareTo(b._minor);
        }

        public static bool operator >(OSVersionInfo a, OSVersionInfo b)
        {
            return Compare(a, b) > 0;
        }

        public static bool operator <(OSVersionInfo a, OSVersionInfo b)
        {
            return Compare(a, b) < 0;
        }
    }
}
