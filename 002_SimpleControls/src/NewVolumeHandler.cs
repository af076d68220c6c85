/*
 * Declares an event delegate and its argument type, which holds no data.
 */
namespace SimpleControls
{
    public delegate void NewVolumeHandler(object sender, NewVolumeEventArgs e);

    public class NewVolumeEventArgs : System.EventArgs
    {
    }
}
