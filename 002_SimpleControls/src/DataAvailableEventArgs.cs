/*
 * Declares an event delegate and its argument type, which holds no data.
 */
namespace SimpleControls
{
    public delegate void DataAvailableHandler(object sender, DataAvailableEventArgs e);

    public class DataAvailableEventArgs : System.EventArgs
    {
    }
}
