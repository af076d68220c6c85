/*
 * Platform identifiers numbered 0 to 3 in declared order.
 */
namespace SimpleControls.SimpleSystemInfo
{
    public enum OSPlatformId
    {
        Win32s = 0,
        Win32Windows = 1,
        Win32NT = 2,
        WinCE = 3,
    }
}
