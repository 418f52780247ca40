/*
 * Adds nothing to DragAndDropAreaViewModel beyond passing the logger to its constructor.
 */
using BrariVo.Common.Environment;

namespace BrariVo.UI.ViewModels
{
    public class FluidOverlayViewModel : DragAndDropAreaViewModel
    {
        public FluidOverlayViewModel(ILogger logger) : base(logger) { }
    }
}
