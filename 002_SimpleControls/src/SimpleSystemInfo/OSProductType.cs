/*
 * Product types numbered 1 to 3, with Invalid as zero.
 */
namespace SimpleControls.SimpleSystemInfo
{
    public enum OSProductType
    {
        Invalid = 0,
        Workstation = 1,
        DomainController = 2,
        Server = 3,
    }
}
