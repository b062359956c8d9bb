/*
 * Drives the e-mail registration page and its Facebook and Apple sign-up buttons. Input handlers
 * store the typed e-mail and passwords, clear or set the error label, and recompute which buttons
 * are interactable. E-mail sign-up first posts an availability check, and the reply reaches
 * OnNewUserNameQuality, which either reports the address as taken or posts the new user's data.
 * The event handlers return early while the page is closed. A Blocker overlay is shown during each
 * request and hidden on failure, on success, or when the page reopens.
 */
using JetBrains.Annotations;
using System.Linq;
using briraTix.Login;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Ui;
using UnityEngine;
using UnityEngine.UI;

public class RegisterPage : LoginSlidingPage
{

    [SerializeField] private Button registerButton = default;
    [SerializeField] private Button registerWithFacebookButton = default;
    [SerializeField] private Image facebookButtonLogo = default;

    [SerializeField] private Button registerWithAppleButton = default;
    [SerializeField] private Image appleButtonLogo = default;

    /// <summary>
    /// These hold the latest input-field values and are reset to empty strings by Clear on every
    /// Open.
    /// </summary>
    private string email;
    private string password;
    private string confirmPassword;
    /// <summary>
    /// Starts true and is changed only through InternetConnectionStatusChanged; UpdateButton uses
    /// it to gate all three sign-up buttons.
    /// </summary>
    private bool isInternetUp = true;

    [SerializeField] private InputField emailField = default;
    [SerializeField] private Text errorLabel = default;
    [SerializeField] private InputField confirmPasswordText = default;
    [SerializeField] private LoginPanel loginPanel = default;

    private const string InvalidEmail = "E-mail address must be valid";
    private const string InvalidPassword = "Password can't be empty";
    private const string NonMatchingPasswordError = "Passwords must match";

    [UsedImplicitly]
    public void ButtonSignUp()
    {
        // Repeats the checks from ValidateEmail, ValidatePassword and ValidateRepeatPassword and
        // returns without a message on failure; the error label is set by the input handlers
        // instead.
        if (string.IsNullOrEmpty(email))
        {
            return;
        }

        if (!email.Contains("@"))
        {
            return;
        }

        if (string.IsNullOrEmpty(password))
        {
            return;
        }

        if (password != confirmPassword)
        {
            return;
        }

        if (DataManager.Instance.VerifyInternetConnection())
        {
            Blocker.Instance.Show("Registering", null);
            // The availability reply is handled in OnNewUserNameQuality, which carries the flow on
            // from here.
            StartCoroutine(SmallDelay(() =>
            {
                EventBus.Instance.PostEvent(new OnSendCheckEmailAvailability { EmailToCheck = email });
            }));
        }
    }

    [UsedImplicitly]
    public void ButtonSignUpFacebook()
    {
        if (DataManager.Instance.VerifyInternetConnection())
        {
            Blocker.Instance.Show("Registering with Facebook", null);
            StartCoroutine(SmallDelay(() =>
            {
                // The SocialNetwork value picks the login route, so the e-mail and password are
                // sent empty.
                EventBus.Instance.PostEvent(new OnRequestLogin { Email = string.Empty, Password = string.Empty, WhichNetwork = SocialNetwork.FACEBOOK });
            }));
        }
    }

    #region AppleButton
    [UsedImplicitly]
    public void ButtonSignUpApple()
    {
        if (DataManager.Instance.VerifyInternetConnection())
        {
            Blocker.Instance.Show("Registering with Apple", null);
            StartCoroutine(SmallDelay(() =>
            {
                EventBus.Instance.PostEvent(new OnRequestLogin { Email = string.Empty, Password = string.Empty, WhichNetwork = SocialNetwork.APPLE });
            }));
        }
    }
    #endregion

    [UsedImplicitly]
    public void InputEmailChanged(string value)
    {
        email = value;
        // The error clears on every keystroke and is shown again only by the end-edit checks.
        ShowError(null);
        UpdateButton();

    }
    [UsedImplicitly]
    public void InputEmailEndEdit(string value)
    {
        if (!ValidateEmail())
        {
            ShowError(InvalidEmail);
        }
        
    }

    [UsedImplicitly]
    public void InputPasswordChanged(string value)
    {
        password = value;
        ShowError(null);
        UpdateButton();

        // A mismatch is reported only once the confirm field has text. For example, with password
        // "abc", an empty confirm field shows no error, while a confirm value of "ab" does.
        if (!ValidateRepeatPassword())
        {
            if (confirmPassword.Length > 0)
            {
                ShowError(NonMatchingPasswordError);
            }
        }
    }
    [UsedImplicitly]
    public void InputPasswordEndEdit(string value)
    {
        if (!ValidatePassword())
        {
            ShowError(InvalidPassword);
        }
    }

    [UsedImplicitly]
    public void InputRepeatPasswordChanged(string value)
    {
        confirmPassword = value;
        // The match is checked only at equal lengths. For a six-character password, typing four
        // confirm characters clears the error, and at six characters the end-edit check runs and
        // shows a mismatch if the strings differ.
        if (value.Length == password.Length)
        {
            InputRepeatPasswordEndEdit(value);
        }
        else
        {
            ShowError(null);
        }
        UpdateButton();
    }
    [UsedImplicitly]
    public void InputRepeatPasswordEndEdit(string value)
    {
        if (!ValidateRepeatPassword())
        {
            ShowError(NonMatchingPasswordError);
        }
    }

    public void OnCreatedNewFacebookUser(OnNewUserRequest message)
    {
        if (!IsOpen)
        {
            return;
        }

        // With a profile, the user counts as logged in through Facebook; without one, hiding the
        // blocker returns control to the page.
        if (message.UserProfile != null)
        {
            EventBus.Instance.PostEvent(new OnUserLoginSuccess { UserData = message.UserProfile, WhichNetwork = SocialNetwork.FACEBOOK });
        }
        else
        {
            Blocker.Instance.Hide();
        }
    }

    public void OnLoginFailure()
    {
        if (!IsOpen)
        {
            return;
        }

        Blocker.Instance.Hide();
    }

    public void OnLoginSuccess()
    {
        if (!IsOpen)
        {
            return;
        }

        // The blocker is hidden and the search panel opened only from the close callback, after
        // the page has finished closing.
        Close(() =>
        {
            Blocker.Instance.Hide();
            loginPanel.OpenSearchPanel();
        });
    }

    public void OnNewUserNameQuality(OnSendNewUserNameQuality message)
    {
        if (!IsOpen)
        {
            return;
        }

        // A returned profile means the address already belongs to an account, so registration
        // stops with a message.
        if (message.UserProfile != null)
        {
            Blocker.Instance.Hide();
            EventBus.Instance.PostEvent(new OnSendDisplayableMessage { TheMessage = DisplayableMessage.EmailAlreadyInUseBySocialMediaAccount });
        }
        else
        {
            // The first name is the text before the first '@' of the e-mail, and the last name is
            // a single space.
            EventBus.Instance.PostEvent(new OnNewUserDataSuplied { Email = email, Password = password, WhichSocialNetwork = SocialNetwork.NONE, FirstName = email.Split('@').FirstOrDefault() ?? "Anonymous", LastName = " " });
        }

    }

    public override void Open()
    {
        // Clearing runs before base.Open, so the page appears with empty fields, no error and
        // freshly computed buttons.
        Clear();

        base.Open();

        emailField.Select();

        Blocker.Instance.Hide();
    }

    private void Clear()
    {
        // Passing true also includes input fields on inactive children.
        foreach (var field in GetComponentsInChildren<InputField>(true))
        {
            field.text = string.Empty;
        }

        email = string.Empty;
        password = string.Empty;
        confirmPassword = string.Empty;

        UpdateButton();
        ShowError(null);
    }

    private void ShowError(string error)
    {
        if (string.IsNullOrEmpty(error))
        {
            errorLabel.text = string.Empty;
            errorLabel.gameObject.SetActive(false);
        }
        else
        {
            errorLabel.text = error;
            errorLabel.gameObject.SetActive(true);
        }
    }

    private void UpdateButton()
    {
        // Register needs a valid e-mail, a non-empty password, a matching confirmation and a
        // connection; the Facebook button needs only the connection.
        registerButton.interactable = ValidateEmail() && ValidatePassword() && ValidateRepeatPassword() && isInternetUp;
        registerWithFacebookButton.interactable = isInternetUp;
        Debug.Log("REGISTER PAGE WINDOWS PATH");

        //Logo button
        facebookButtonLogo.enabled = false;
        appleButtonLogo.enabled = false;

        // When Apple sign-in is reported as disabled, the Apple button is hidden as well as
        // disabled, and nothing in this class shows it again.
        if (AppleSignInConnector.instance.EnableAppleSignIn())
        {
            registerWithAppleButton.interactable = isInternetUp;
        }
        else
        {
            registerWithAppleButton.interactable = false;
            registerWithAppleButton.gameObject.SetActive(false);
        }
    }

    private bool ValidateEmail()
    {
        return !string.IsNullOrEmpty(email) && email.Contains("@");
    }

    private bool ValidatePassword()
    {
        return !string.IsNullOrEmpty(password);
    }

    private bool ValidateRepeatPassword()
    {
        // Two empty strings count as matching, but ValidatePassword still keeps the register
        // button disabled in that case.
        return password == confirmPassword;
    }

    public void InternetConnectionStatusChanged(bool p_isInternetUp)
    {
        isInternetUp = p_isInternetUp;
        UpdateButton();
        // Coming back online hides the blocker only while this page is open.
        if (isInternetUp)
        {
            if (IsOpen)
            {
                Blocker.Instance.Hide();
            }
        }
    }
}
