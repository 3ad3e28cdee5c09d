namespace GILES
{
    /// <summary>
    /// What dragging the selection handle does.
    /// </summary>
    public enum Tool
    {
        None,
        Position
    }
}
