/*
 * Names operating system build numbers, with None as zero.
 */
namespace SimpleControls.SimpleSystemInfo
{
    public enum OSBuildNumber
    {
        None = 0,
        Win2000SP4 = 2195,
        WinXPSP2 = 2600,
        Win2003SP1 = 3790,
        WinVista = 6000,
    }
}
