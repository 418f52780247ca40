using System.ComponentModel.DataAnnotations;

namespace BrariVo.Common.Model
{
    /// <summary>
    /// Each value is a distinct power of two.
    /// </summary>
    public enum DropLinkType
    {
        Default = 2,
        Direct = 4,
        Download = 8
    }
}
