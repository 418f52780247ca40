namespace BrariVo.Annotate.Services
{
    public interface IStyleService
    {
        /// <summary>
        /// Called once before styles are used.
        /// </summary>
        void Initialize();
    }
}
