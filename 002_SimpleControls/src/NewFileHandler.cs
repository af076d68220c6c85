/*
 * Declares an event delegate and its argument type, which holds no data.
 */
namespace SimpleControls
{
    public delegate void NewFileHandler(object sender, NewFileEventArgs e);

    public class NewFileEventArgs : System.EventArgs
    {
    }
}
