/*
 * Resize levels where None, Large and Small share the values of Original, High and Low, so each
 * alias compares equal to its target.
 */
namespace BrariVo.Common.Model
{
    public enum ResizeType
    {
        Original = 0,
        High = 2,
        Medium = 4,
        Low = 8,
        None = Original,
        Large = High,
        Small = Low
    }
}
