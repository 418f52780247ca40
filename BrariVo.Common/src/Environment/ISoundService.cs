/*
 * Sound hook with a single call, made when a drop has finished uploading.
 */
namespace BrariVo.Common.Environment
{
    public interface ISoundService
    {
        void DropUploaded();
    }
}
