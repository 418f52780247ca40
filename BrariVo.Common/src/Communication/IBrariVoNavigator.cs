/*
 * Lists the navigation actions the app can request, from home and login pages to teams, plans,
 * search and a drop's annotation mode; several take an optional source referral string.
 */
using ZalbeVo;

namespace BrariVo.Common.Communication
{
	public interface IBrariVoNavigator
	{
		void OpenHomePage();

		void OpenLoginPage();

		void OpenForgotPassword();

		void OpenTerms();

		void OpenSupportEmail();

		void OpenDropInAnnotationMode(string dropUrl);

		void OpenWithToken(string url);

		void OpenWithoutToken(string url);

		void OpenMyBrariVo();

		string AddTokenToUrl(string url);

		void OpenPlans(string sourceReferral = null);

		void FixPendingTeam();

		void PerformSearch(string text);

		void Teams(string teamName, string sourceReferral = null);

		void Teams();

		void Account();

		void CreateTeam(string sourceReferral = null);
	}
}
