using BrariVo.Common.Environment;
using BrariVo.Common.Model;
using BrariVo.Common.ViewModel;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Base for dialogs that act on one drop; WindowManager hands the drop over through Initialize.
	/// </summary>
	public abstract class DropWindowViewModelBase : WindowViewModelBase
	{
		public DropWindowViewModelBase(ILogger logger)
			: base(logger)
		{
		}

		private const string Model_Property = "Model";
		private DropItem _Model;

		public DropItem Model
		{
			get { return _Model; }
			protected set { Set(Model_Property, ref _Model, value); }
		}

		public virtual bool Initialize(DropItem model)
		{
			Model = model;
			return model != null;
		}
	}
}
