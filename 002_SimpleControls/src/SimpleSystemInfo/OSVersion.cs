/*
 * Operating system versions numbered 0 to 10, with WinVista at 10 after WinCE at 9.
 */
namespace SimpleControls.SimpleSystemInfo
{
    public enum OSVersion
    {
        Win32s = 0,
        Win95 = 1,
        Win98 = 2,
        WinME = 3,
        WinNT351 = 4,
        WinNT4 = 5,
        Win2000 = 6,
        WinXP = 7,
        Win2003 = 8,
        WinCE = 9,
        WinVista = 10,
    }
}
