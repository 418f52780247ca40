/*
 * Declares an onboarding view model with only an empty parameterless constructor and no state.
 */
using AForge.Video.DirectShow;
using BrariVo.Common.Configuration;
using GalaSoft.MvvmLight;

namespace BrariVo.UI.ViewModels
{
    public class UserOnboardingViewModel
    {
		#region Constructors

		public UserOnboardingViewModel()
        {
        }

        #endregion Constructors
    }
}
