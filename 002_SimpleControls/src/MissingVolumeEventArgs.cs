/*
 * Declares an event delegate and its argument type, which holds no data.
 */
namespace SimpleControls
{
    public delegate void MissingVolumeHandler(object sender, MissingVolumeEventArgs e);

    public class MissingVolumeEventArgs : System.EventArgs
    {
    }
}
