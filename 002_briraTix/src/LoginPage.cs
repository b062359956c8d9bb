using JetBrains.Annotations;
using briraTix.Login;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class LoginPage : LoginSlidingPage
{
    [SerializeField] private Button forgotButton = null;
    [SerializeField] private Button loginButton = null;
    [SerializeField] private Button loginWithFacebokButton = null;
    [SerializeField] private Image facebookButtonLogo = null;
    [SerializeField] private Button loginWithAppleButton = null;
    [SerializeField] private Image appleButtonLogo = null;
    [SerializeField] private InputField emailField = null;
    [SerializeField] private LoginPanel loginPanel = null;

    private string email = string.Empty;
    private string password = string.Empty;

    [UsedImplicitly]
    public void ButtonForgotPassword()
    {
        // Sanity
        if (string.IsNullOrEmpty(email) || !email.Contains("@"))
        {
            return;
        }

        System.Action<bool,UserProfile> checkUserExistsCallback = (p_userExists, profile) =>
        {
            Blocker.Instance.Hide();
            if (p_userExists)
            {
                EventBus.Instance.PostEvent(new OnRequestResetEmailPassword() { EmailAddress = this.email });
                EventBus.Instance.PostEvent(new OnSendDisplayableMessage() { TheMessage = DisplayableMessage.ResetPassword });
            }
            else
            {
                EventBus.Instance.PostEvent(new OnSendDisplayableMessage() { TheMessage = DisplayableMessage.EmailNotFound });
            }
        };


        Blocker.Instance.Show("Verifying Account");
        DataManager.Instance.GetUserDetails(this.email, checkUserExistsCallback) ;
    }

    [UsedImplicitly]
    public void ButtonLogin()
    {
        // Sanity
        if (string.IsNullOrEmpty(email) || !email.Contains("@"))
        {
            return;
        }
        if (string.IsNullOrEmpty(password))
        {
            return;
        }

        OnRequestLogin loginEvent = new OnRequestLogin()
        {
            Email = this.email,
            Password = this.password,
            WhichNetwork = SocialNetwork.NONE
        };

        TryLogin(loginEvent);
    }

    [UsedImplicitlyAttribute]
    public void ButtonLoginFacebook()
    {
        OnRequestLogin loginEvent = new OnRequestLogin()
        {
            Email = string.Empty,
            Password = string.Empty,
            WhichNetwork = SocialNetwork.FACEBOOK
        };
        TryLogin(loginEvent);
    }

    [UsedImplicitly]
    public void ButtonLoginApple()
    {
        OnRequestLogin loginEvent = new OnRequestLogin()
        {
            Email = string.Empty,
            Password = string.Empty,
            WhichNetwork = SocialNetwork.APPLE
        };
        TryLogin(loginEvent);
    }

    private void TryLogin(OnRequestLogin loginRequest)
    {
        System.Action<bool, UserProfile> checkUserExistsCallback = (p_userExists, profile) =>
          {
              if (p_userExists)
              {
                  SendLoginRequest(loginRequest);
              }
              else
              {
                  Blocker.Instance.Hide();
                  if (DataManager.Instance.IsInternetConnected)
                  {
                       EventBus.Instance.PostEvent(new OnSendDisplayableMessage() { TheMessage = DisplayableMessage.EmailNotFound });
                  }
                  else //Connectin Error
                  {
                      EventBus.Instance.PostEvent(new OnSendDisplayableMessage() { TheMessage = DisplayableMessage.NoConnection });
                  }
              }
          };
        // Removing before adding keeps one subscription when a login ends with no result event.
        DataManager.Instance.OnFindInternetDown -= HandleInternetDown;
        DataManager.Instance.OnFindInternetDown += HandleInternetDown;
        MonoBehaviourSingleton<GuiManager>.Instance.ResetInternetLoopAndSetInterval(3f);
        Blocker.Instance.Show("Signing in");
        if (loginRequest.WhichNetwork == SocialNetwork.NONE)
        {
            DataManager.Instance.GetUserDetails(this.email, checkUserExistsCallback);
        }
        else
        {
            SendLoginRequest(loginRequest);
        }
    }

    private void SendLoginRequest(OnRequestLogin loginRequest)
    {
        StartCoroutine(SmallDelay(() => EventBus.Instance.PostEvent(loginRequest)));
    }

    private void HandleInternetDown()
    {
        Blocker.Instance.Hide();
    }

    [UsedImplicitly]
    public void InputEmailChanged(string value)
    {
        this.email = value;
        this.UpdateButtons();
    }

    [UsedImplicitly]
    public void InputPasswordChanged(string value)
    {
        this.password = value;
        this.UpdateButtons();
    }

    public void OnLoginFailure()
    {
        if (DataManager.Instance.VerifyInternetConnection())
        {
            DataManager.Instance.OnFindInternetDown -= HandleInternetDown;

            if (!IsOpen) return;
            Blocker.Instance.Hide();
        }
    }

    public void OnLoginSuccess()
    {
        if (DataManager.Instance.VerifyInternetConnection())
        {
            DataManager.Instance.OnFindInternetDown -= HandleInternetDown;

            if (!IsOpen) return;
            
            Close(() =>
            {
                Blocker.Instance.Hide();
                loginPanel.OpenSearchPanel();
            });
        }
    }

    public override void Open()
    {
        Clear();
        base.Open();
        emailField.Select();
        Blocker.Instance.Hide();
    }

    private void Clear()
    {
        InputField[] fields = GetComponentsInChildren<InputField>(true);
        foreach (var field in fields)
        {
            field.text = string.Empty;
        }
        this.email = string.Empty;
        this.password = string.Empty;
        this.UpdateButtons();
    }

    private void UpdateButtons()
    {
        bool isEmailValid = !string.IsNullOrEmpty(this.email) && this.email.Contains("@");
        bool isPasswordValid = !string.IsNullOrEmpty(this.password);

        this.loginButton.interactable = isEmailValid && isPasswordValid && this.isInternetUp;
        this.forgotButton.interactable = isEmailValid && this.isInternetUp;
        this.loginWithFacebokButton.interactable = this.isInternetUp;

        if(AppleSignInConnector.instance.EnableAppleSignIn())
        {
            this.loginWithAppleButton.interactable = this.isInternetUp;
        }
        else
        {
            this.loginWithAppleButton.interactable = false;
            this.loginWithAppleButton.gameObject.SetActive(false);
        }

#if UNITY_STANDALONE_WIN
        #region BECAUSE SOCIAL AUTH IS USELESS UNDER WINDOWS STANDALONE
        UnityEngine.Debug.Log("LOGIN PAGE WINDOWS PATH");
        facebookButtonLogo.enabled = false;
        appleButtonLogo.enabled = false;
        #endregion
#endif
    }

    private bool isInternetUp = true;

    public void InternetConnectionStatusChanged(bool p_isInternetUp)
    {
        this.isInternetUp = p_isInternetUp;
        this.UpdateButtons();
    }
}
