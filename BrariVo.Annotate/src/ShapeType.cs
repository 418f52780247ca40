namespace BrariVo.Annotate
{
    /// <summary>
    /// Determines the shape corresponding of a ShapeBox object
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// The kinds of figure a ShapeBox can draw.
        /// </summary>
        Rectangle,
        Arrow,
        Line,
        Ellipse,
    }
}
