/*
 * Exposes the signed-in account's current achievement, read from the session once when the view
 * model is built.
 */
using BrariVo.Common.UserInterface;
using ZalbeVo;
using GalaSoft.MvvmLight;

namespace BrariVo.UI.ViewModels
{
	public class AchievementsViewModel : ViewModelBase
	{
		public ISessionManager _session;
		private const string Current_Property = "Current";
		private BrariVoCurrentAchievement _Current;
		public BrariVoCurrentAchievement Current
		{
			get
			{
				return _Current;
			}
			set
			{
				Set<BrariVoCurrentAchievement>(()=>Current, ref _Current, value, broadcast: false);
			}
		}
		public AchievementsViewModel(ISessionManager session)
		{
			_session = session;
			Refresh();
		}
		/// <summary>
		/// Only the constructor calls this, so later changes to the account's achievements are not
		/// picked up.
		/// </summary>
		private void Refresh()
		{
			var account = _session.Session.Account;
			Current = account.Achievements.Current;
		}
	}
}
