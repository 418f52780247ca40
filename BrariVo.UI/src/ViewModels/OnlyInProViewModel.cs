/*
 * Shows a prompt for a feature limited to a paid plan, with Upgrade and Cancel buttons, titled
 * with the feature name passed to Initialize. Upgrade opens the plans through the navigator and
 * then completes the window; Cancel only cancels it.
 */
using System;
using BrariVo.Common.Communication;
using BrariVo.Common.Environment;
using BrariVo.Common.ViewModel;

namespace BrariVo.UI.ViewModels
{
	public class OnlyInProViewModel
		: WindowViewModelBase
	{
		private readonly IBrariVoNavigator _navigator;
		
		public OnlyInProViewModel
		(
			ILogger logger,
			IBrariVoNavigator navigator
		)
			: base( logger )
		{
			_navigator = navigator;

			CreateCommands();
		}
		
		private void CreateCommands()
		{
			ButtonList.Add( new WindowCommand( DoUpgradeCommand )
			{
				Title = "Upgrade", Type = ButtonType.Premium
			} );
			
			ButtonList.Add( new WindowCommand( DoCancelCommand )
			{
				Title = "Cancel", Type = ButtonType.Secondary
			} );
		}

		private void DoUpgradeCommand()
		{
			_navigator.OpenPlans();
			
			OnComplete();
		}

		private void DoCancelCommand()
		{
			OnCancel();
		}
		
		public bool Initialize( string funcionName )
		{
			// Any string, including null, becomes the title, and the method always returns true.
			Title = funcionName;

			return true;
		}
	}
}
