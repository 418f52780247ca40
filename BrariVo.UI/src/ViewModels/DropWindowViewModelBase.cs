using BrariVo.Common.Environment;
using BrariVo.Common.Model;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Base for dialogs that act on one drop; WindowManager hands the drop over through Initialize.
	/// </summary>
	public abstract class DropWindowViewModelBase : ModelWindowViewModelBase<DropItem>
	{
		public DropWindowViewModelBase(ILogger logger)
			: base(logger)
		{
		}

		public override bool Initialize(DropItem model)
		{
			base.Initialize(model);
			return model != null;
		}
	}
}
