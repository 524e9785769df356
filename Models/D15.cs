namespace Tool.Models
{
    /// <summary>
    /// Flash
    /// </summary>
    internal class D15 : ResultItem
    {

    }
}
