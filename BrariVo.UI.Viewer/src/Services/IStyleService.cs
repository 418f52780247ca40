/*
 * Contract for a service whose style setup runs through Initialize.
 */
namespace BrariVo.UI.Viewer.Services
{
    public interface IStyleService
    {
        void Initialize();
    }
}
