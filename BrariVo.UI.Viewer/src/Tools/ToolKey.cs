/*
 * Names each annotation tool; IToolFactory.GetTool picks a tool by this key.
 */
namespace BrariVo.UI.Viewer.Tools
{
    public enum ToolKey
    {
        Arrow,
        Line,
        Rectangle,
        Circle,
        Text,
        Brush,
        Filter,
        Crop,
    }
}
