/*
 * Declares an event delegate and its argument type, which holds no data.
 */
namespace SimpleControls
{
    public delegate void ExtractionProgressHandler(object sender, ExtractionProgressEventArgs e);

    public class ExtractionProgressEventArgs : System.EventArgs
    {
    }
}
