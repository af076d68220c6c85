namespace SimpleControls.Web
{
    /// <summary>
    /// One group of a list bar, held by ListBarGroupCollection.
    /// </summary>
    public class ListBarGroup
    {
    }
}
