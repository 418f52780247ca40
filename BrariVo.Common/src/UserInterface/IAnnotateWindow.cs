using System;
using System.Threading.Tasks;

namespace BrariVo.Common.UserInterface
{
    /// <summary>
    /// An annotation editor window. WindowManager keeps the open ones by Id, shows one, hands it the
    /// drop or image to edit and forgets it when it closes; Activate, Show and Closed come from
    /// Window.
    /// </summary>
    public interface IAnnotateWindow
    {
        string Id { get; }

        string Name { get; }

        Task Initialize(object source, IWindowManager manager);

        void ReadyWindow();

        bool Activate();

        void Show();

        event EventHandler Closed;
    }
}
