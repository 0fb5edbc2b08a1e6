namespace Brimeto.SCS900.Data.DataManagement.Workflows
{
    /// <summary>
    /// Which side of a corner of a line an offset lies on.
    /// </summary>
    public enum CornerType
    {
        None,
        /// <summary>On the side the line turns to, where offset lines meet.</summary>
        Inside,
        /// <summary>On the other side, where offset lines part.</summary>
        Outside
    }
}
