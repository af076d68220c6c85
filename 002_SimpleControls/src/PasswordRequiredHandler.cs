/*
 * Declares an event delegate and its argument type, which holds no data.
 */
namespace SimpleControls
{
    public delegate void PasswordRequiredHandler(object sender, PasswordRequiredEventArgs e);

    public class PasswordRequiredEventArgs : System.EventArgs
    {
    }
}
