/*
 * Routes login and registration results from the event system to the login and register pages, and
 * keeps the page-indicator dots in step with the paged scroll view. Login outcomes and connection
 * changes go to both pages. Sign-up messages go only to the register page.
 */
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Models.Dummie;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui {
	public class OnboardingPage : MonoBehaviour {
		[SerializeField] private RegisterPage registerPage;
		[SerializeField] private LoginPage loginPage;
		[SerializeField] private DotWidget dotWidget;
		[SerializeField] private PagedScrollRect pagedScrollRect;

		public void LogInButton() {
			loginPage.Open();
		}
		
		public void SetVisualBasedOnRegion(string p_region)
		{
			pagedScrollRect.SetBasedOnRegion(p_region);
		}
		
		public void LoginFailure(OnUserLoginFailure message) {
			loginPage.OnLoginFailure();
			registerPage.OnLoginFailure();
		}

		public void LoginSuccess(OnUserLoginSuccess message)
		{
			loginPage.OnLoginSuccess();
			registerPage.OnLoginSuccess();
		}
		
		public void NewUserRequest(OnNewUserRequest message) {
			// Only social sign-ups are forwarded; a request with no social network is ignored
			// here.
			if (message.WhichSocialNetwork != briraTix.Login.SocialNetwork.NONE) {
				registerPage.OnCreatedNewFacebookUser(message);
			}
		}

		public void SendDisplayabeMessage(OnSendDisplayableMessage message) {
			// nothing here.
		}

		public void SignUpButton() {
			registerPage.Open();
		}

		public void UserNameQuality(OnSendNewUserNameQuality message) {
			registerPage.OnNewUserNameQuality(message);
		}

		private void Awake() {
			dotWidget.Set(0);
		}

		/// <summary>
		/// LateUpdate runs after every Update of the frame, so the dots show the scroll index after
		/// this frame's scrolling.
		/// </summary>
		private void LateUpdate() {
			dotWidget.Set(pagedScrollRect.CurrentIndex);
		}

		public void Escape() {
			loginPage.Close();
			registerPage.Close();
		}

		public bool IsAnySlidingScreenOpen() {
			return loginPage.IsOpen || registerPage.IsOpen;
		}

		public void InternetConnectionStatusChanged(bool p_isInternetUp)
		{
			registerPage.InternetConnectionStatusChanged(p_isInternetUp);
			loginPage.InternetConnectionStatusChanged(p_isInternetUp);
		}
	}
}
