using BrariVo.Common.Environment;
using BrariVo.Common.ViewModel;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Base for dialogs that act on one model object; WindowManager hands it over through
	/// Initialize.
	/// </summary>
	public abstract class ModelWindowViewModelBase<T> : WindowViewModelBase
	{
		public ModelWindowViewModelBase(ILogger logger)
			: base(logger)
		{
		}

		private const string Model_Property = "Model";
		private T _Model;

		public T Model
		{
			get { return _Model; }
			protected set { Set(Model_Property, ref _Model, value); }
		}

		public virtual bool Initialize(T model)
		{
			Model = model;
			return true;
		}
	}
}
