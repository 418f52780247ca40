/*
 * Hosts one account screen at a time and switches between them. Each navigation resolves a fresh
 * view and view model from the service locator, seeds the user name and error text, registers this
 * object as the screen's navigator and moves the Complete handler to it, then raises Navigated. A
 * Complete from the current screen is re-raised as this object's Complete. GetStep reports which
 * screen is showing for tracking.
 */
using System;
using System.Windows;

using CommonServiceLocator;
using BrariVo.Common.Environment;
using GalaSoft.MvvmLight.Command;
using BrariVo.UI.Views;

using BrariVo.Common.UserInterface;
using BrariVo.Common.ViewModel;
using BrariVo.Common.UserInterface.Tracking;

namespace BrariVo.UI.ViewModels
{
	public class AuthorizationViewModel : ValidatableViewModelBase, IAuthorizationNavigator, IDisposable
	{

		#region Events
		public event EventHandler<EventArgs> Complete;
		public event EventHandler<EventArgs> Navigated;
		#endregion

		private const string View_Property = "View";
		private FrameworkElement _View;

		/// <summary>
		/// Navigating in the constructor guarantees View is non-null afterwards, which the
		/// Is...View properties rely on; Navigated fires here before any caller can have
		/// subscribed.
		/// </summary>
		public AuthorizationViewModel()
		{
			// Sign in is used as the default view
			SignIn();
		}
		public FrameworkElement View
		{
			get
			{
				return _View;
			}
			set
			{
				Set<FrameworkElement>(()=>View, ref _View, value, false);
			}
		}

		public bool IsLoginView
		{
			get
			{
				return View.DataContext is LoginViewModel;
			}
		}

		public bool IsCreateAccountView
		{
			get
			{
				return View.DataContext is RegisterViewModel;
			}
		}


		public bool IsForgotPasswordView
		{
			get
			{
				return View.DataContext is ForgotPasswordViewModel;
			}
		}


		public bool IsConfirmEmailView
		{
			get
			{
				return View.DataContext is ConfirmEmailViewModel;
			}
		}
		public void SignIn(string defaultName = null, string error = null)
		{
			Navigate<LoginView, LoginViewModel>(defaultName, error);
		}

		public void RegisterAccount(string defaultName = null)
		{
			Navigate<RegisterView, RegisterViewModel>(defaultName);
		}

		public void ForgotPassword(string defaultName = null)
		{
			Navigate<ForgotPasswordView, ForgotPasswordViewModel>(defaultName);
		}

		public void ConfirmEmail(string defaultName = null)
		{
			Navigate<ConfirmEmailView, ConfirmEmailViewModel>(defaultName);
		}

		public void SSO(string defaultName = null)
		{
			Navigate<SSOView, SSOViewModel>(defaultName);
		}

		public void Loading()
		{
			Navigate<LoadingView, LoadingViewModel>();
		}
		private void Navigate<TView,TViewModel>(string defaultName = null, string error = null)
			where TView : FrameworkElement
			where TViewModel : AccountViewModelBase
		{
			// The old screen's handler is removed first so a replaced screen can no longer raise
			// Complete through this object.
			if (View != null)
			{
				DettatchHandlers(View.DataContext);
			}
			var view = ServiceLocator.Current.GetInstance<TView>();
			var vm = ServiceLocator.Current.GetInstance<TViewModel>();
			// Passing null for either argument clears that field on the new view model.
			vm.UserName = defaultName;
			vm.ErrorMessage = error;
			vm.RegisterNavigator(this);
			AttachHandlers(vm);
			view.DataContext = vm;
			// View is assigned only after the DataContext is set, so bindings on the new view see
			// their view model as soon as it appears.
			View = view;
			Navigated?.Invoke(this, new EventArgs());
		}

		private void DettatchHandlers(object dataContext)
		{
			((AccountViewModelBase)dataContext).Complete -= vm_Completed;
		}

		private void AttachHandlers(AccountViewModelBase viewModel)
		{
			viewModel.Complete += vm_Completed;
		}

		private void vm_Completed(object sender, EventArgs e)
		{
			Complete?.Invoke(this, e);
		}

		public BrariVo.Common.UserInterface.Tracking.WelcomeGuideStep GetStep()
		{
			if (IsLoginView)
			{
				return WelcomeGuideStep.Login;
			}
			else if (IsForgotPasswordView)
			{
				return WelcomeGuideStep.ForgotPassword;
			}
			else if (IsCreateAccountView)
			{
				return WelcomeGuideStep.Register;
			}
			else if (IsConfirmEmailView)
			{
				return WelcomeGuideStep.ConfirmEmail;
			}
			else
			{
				// SSO and Loading screens have no step of their own and are reported as Login.
				return WelcomeGuideStep.Login;
			}
		}

		#region IDisposable Support
		private bool disposedValue = false; // To detect redundant calls

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					// Only the current screen still has a handler attached; earlier screens were
					// detached as they were replaced.
					if (View != null)
					{
						DettatchHandlers(View.DataContext);
					}
				}
				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
		#endregion
	}
}
