/*
 * A Unity singleton that owns every UI panel below its GameObject, keyed by PanelType, and decides
 * which ones are open. It listens on the event bus for image, tab, library, legal-text, version
 * and message events. Most failures become modal alerts, sent through one reused
 * OnSendDisplayableMessage instance. Awake must finish first: it builds the panel dictionary and
 * the connection-panel list, subscribes to the bus and opens StartingPanel. Start then runs a loop
 * that asks DataManager to check the connection, and DataManager's up/down callbacks return here
 * as alerts that also update the registered connection panels. Update sends Escape to the topmost
 * escapable child and Tab to keyboard navigation.
 */
using briraTix.Login;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Environment;
using briraTix.Dalnodex.DataAccess;

namespace briraTix.Dalnodex.Ui
{
  /// <summary>
  /// Implements one IEventListener per event type. Awake registers all of them with a single
  /// EventBus.Instance.Subscribe(this), so none of the handlers below fire when RunUnitTests skips
  /// setup.
  /// </summary>
  public class GuiManager : MonoBehaviourSingleton<GuiManager>, IEventListener<OnUserImageDownloaded>, IEventListener<OnSendTabData>,
      IEventListener<OnSendLibraryEntries>, IEventListener<OnSendTabFromServerFinished>, IEventListener<OnSendDisplayableMessage>,
        IEventListener<OnSendLegalText>, IEventListener<OnVersionUpdateAvailable>, IEventListener<OnUserLoggedWithUpdatedVersion>
  {
    //Layout Management - Tablet resolution Hack
    private const float TabletScalerResolutionMultiplier = 0.85f;

    #region Messages

    /// <summary>
    /// Title and body pairs for the alerts. The displayable-message handler uses each pair in
    /// exactly one case of its switch.
    /// </summary>
    private static readonly string PasswordResetTitle = "Reset Password";
    private static readonly string PasswordResetBody = "We've sent you an e-mail with a link to reset your password";

    private static readonly string EmailPasswordMismatchTitle = "Email + Password";
    private static readonly string EmailPasswordMismatchBody = "Your email and password combination does not match";

    private static readonly string NewPasswordSameAsOldPasswordTitle = "Invalid New Password";
    private static readonly string NewPasswordSameAsOldPasswordBody = "Your new password is the same as the old password";

    private static readonly string ChangePasswordFailureTitle = "Change Password Failed";
    private static readonly string ChangePasswordFailureBody = "The system was unable to reset your password";

    private static readonly string ChangePasswordMissmatchTitle = "Change Password Failed";
    private static readonly string ChangePasswordMissmatchBody = "Your current password is incorrect.";

    private static readonly string EmailIsNotRegisteredTitle = "E-mail not found";
    private static readonly string EmailIsNotRegisteredBody = "This e-mail is not registered yet. Please, Sign Up to create a new account.";

    private static readonly string DownloadMidiFailureTitle = "Download Song Failed";
    private static readonly string DownloadMidiFailureBody = "The system was unable to download the song file from the server";

    private static readonly string InvalidMidiFailureTitle = "Open Song Failed";
    private static readonly string InvalidMidiFailureBody = "The system was unable to open the song file";

    private static readonly string ClickSongErrorTitle = "Find Song Failed";
    private static readonly string ClickSongErrorBody = "The system was unable to find the requested song";

    private static readonly string GetChordsFailureTitle = "Download Chords Failed";
    private static readonly string GetChordsFailureBody = "The system was unable to download the chords file from the server";

    private static readonly string NoAdReadyTitle = "No Ad Ready";
    private static readonly string NoAdReadyBody = "There isn't a video ready to watch yet";

    private static readonly string EmailInUseBySocialMediaTitle = "Email in Use";
    private static readonly string EmailInUseBySocialMediaBody = "That email is associated with another account";

    private static readonly string PasswordChangedTitle = "Password Change";
    private static readonly string PasswordChangedBody = "Your password changed successfully";

    private static readonly string ConnectionRegainedTitle = "Internet Connection Regained";
    private static readonly string ConnectionRegainedBody = "Your internet connection is back up.";

    private static readonly string ConnectionLostTitle = "No Internet Connection";
    private static readonly string ConnectionLostBody = "Your internet connection is down.";

    private static readonly string SocialNetworkLoginFailureTitle = "Social Network Login";
    private static readonly string SocialNetworkLoginFailureBody = "Login failed. Retry again";

    private static readonly string MonetizationNotInitializedTitle = "Connection Error";
    private static readonly string MonetizationNotInitializedBody = "Cannot connect with Purchasing Engine. Please retry";

    private static readonly string RewardsInquiryFailedTitle = "Server Error";
    private static readonly string RewardsInquiryFailedBody = "Could not fetch your rewards from server. Will retry later";

    private static readonly string NoConnectionNoUserFailedTitle = "Login Failure";
    private static readonly string NoConnectionNoUserFailedBody = "Could not login. Please retry later!";

    private static readonly string AutoLoginFailureTitle = "Autologin Failure";
    private static readonly string AutoLoginFailureBody = "Autologin failed. Please login again!";

    private static readonly string AdwatchNotCompletedFailureTitle = "Ad Watch Incomplete";
    private static readonly string AdwatchNotCompletedFailureBody = "Ad watch failed. Please try again!";

    private static readonly string CreditUserAdwatchFailureTitle = "Credit Ad Failure";
    private static readonly string CreditUserAdwatchFailureBody = "Ad watch credit failed. Please try again!";

    private static readonly string CreditUserAdwatchInformServerFailureTitle = "Credit Ad Server Failure";
    private static readonly string CreditUserAdwatchInformServerFailureBody = "Ad watch credit error. Please try again!";

    private static readonly string NoCreditsToBuySongTitle = "Not Enough Credits";
    private static readonly string NoCreditsToBuySongBody = "Your current balance is 0. Log in everyday on a streak to gain credits!";

    private static readonly string PurchaseValidationErrorTitle = "Your purchase has been flagged as invalid! ";
    private static readonly string PurchaseValidationErrorBody = "Please contact your app store or email help@songdesk.example to resolve this issue!";

    /// <summary>
    /// This text goes to the Fraud panel instead of the modal panel, and only the first time,
    /// because HasDisplayedFraudulentPanelAlready guards it.
    /// </summary>
    private static readonly string FraudDetectionErrorTitle = "Your points purchases have been marked as suspicious! ";
    private static readonly string FraudDetectionErrorBody =
      "Your account has been flagged for making purchases that have failed app store validation and your previous point purchases have been reversed.\n" +
      "If you enjoy using this app please consider supporting us." +
      "You can also use borrow to try out songs at no cost to you.\n" +
      "Any future fraudulent purchases will result in your account being terminated.";

    private static readonly string GetBalanceErrorTitle = "Error Loading Your Balance";
    private static readonly string GetBalanceErrorBody = "Could not retrieve your balance. Please, check your Internet connection.";

    private static readonly string StorePurchaseErrorTitle = "Store Purchase Failure";
    private static readonly string StorePurchaseErrorBody = "Please try again or contact support!";

    private static readonly string VideoPlayErrorTitle = "YouTube Error";
    private static readonly string VideoPlayErrorBody = "YouTube Ads blocking video. You can watch on browser!";

    #endregion

    /// <summary>
    /// Filled by StartDictionary from every BasePanel child, inactive ones included, keyed by each
    /// panel's Type. A duplicate Type makes Dictionary.Add throw during Awake. Only IsPanelActive
    /// and ActivatePanel check ContainsKey. Every other lookup indexes directly and throws for an
    /// unregistered type.
    /// </summary>
    private Dictionary<PanelType, BasePanel> panels;

    /// <summary>
    /// Assigned from outside. The OnUserLoggedWithUpdatedVersion handler calls a method on it, so
    /// it has to be set before that event is posted.
    /// </summary>
    public UserProfile UserProfile { get; set; }

    /// <summary>
    /// True for 0.75 seconds after an escape has been handled. While it is true, ActivateEscape
    /// returns at once, so several quick presses close only one layer.
    /// </summary>
    private bool CoolingDown;

    /// <summary>
    /// Every InternetConnectionPanelInterface component below this object, active or not. It is
    /// gathered once in Awake, so components added later are never told about connection changes.
    /// </summary>
    private List<InternetConnectionPanelInterface> PanelsToUpdateOnConnectionChange;

    /// <summary>
    /// Seconds of real time between connectivity checks. WaitForSecondsRealtime ignores
    /// Time.timeScale. ResetInternetLoopAndSetInterval replaces the value.
    /// </summary>
    private float IntervalInSecondsToCheckInternet = 4;

    /// <summary>
    /// The last connection status pushed to the panels. It starts as true, so panels are only told
    /// about a change once a NoConnection or ConnectionEstablished message arrives.
    /// </summary>
    private bool ShowingInternetConnectionUp = true;

    /// <summary>
    /// Handle to the running check loop. ResetInternetLoopAndSetInterval uses it to stop the old
    /// loop before starting a new one; without it, two loops would run side by side.
    /// </summary>
    private Coroutine internetLoopCoroutine;

    /// <summary>
    /// The panel types that ActivatePanel and ActivateExclusivePanel believe are open.
    /// ActivateExclusivePanel compares against this list. IsPanelActive does not read it and asks
    /// each panel for IsActive instead.
    /// </summary>
    private List<PanelType> activePanelTypes;

    public bool IsInternetUp
    {
      get
      {
        // Reads DataManager's flag directly and keeps no copy. ShowingInternetConnectionUp only
        // records what the panels were last told.
        return DataManager.Instance.IsInternetConnected;
      }
    }

    //Layout Management
    [SerializeField]
    private EventSystem eventSystem;
    /// <summary>
    /// There are three scalers, one per layout (vertical, horizontal, mixed). Each one groups a
    /// canvas, its CanvasScaler, the padding area and the backgrounds that ApplyiOSPaddingsToLayout
    /// expands.
    /// </summary>
    [Header("Layout Management")]
    [SerializeField]
    private LayoutChooser layoutChooser;
    [SerializeField]
    private LayoutScaler verticalLayoutScaler;
    [SerializeField]
    private LayoutScaler horizontalLayoutScaler;
    [SerializeField]
    private LayoutScaler mixedLayoutScaler;
    [SerializeField]
    private RectTransform[] statusBarBackgrounds;
    [SerializeField]
    private RectTransform[] containersAffectedByStatusBar;

    /// <summary>
    /// Read access to the inspector-assigned chooser. Awake initializes it before any panel is set
    /// up.
    /// </summary>
    public LayoutChooser Layout
    {
      get { return layoutChooser; }
      private set { layoutChooser = value; }
    }
    
    /// <summary>
    /// Safe-area insets for portrait: space at the top and bottom, none at the sides.
    /// ApplyiOSPaddingsToLayout converts them to canvas units through the canvas scale factor.
    /// </summary>
    private const float portraitTop = 44f;
    private const float portraitBottom = 34f;
    private const float portraitLeft = 0;
    private const float portraitRight = 0;

    /// <summary>
    /// Safe-area insets for landscape: space on both sides and at the bottom, none at the top.
    /// </summary>
    private const float landscapeTop = 0;
    private const float landscapeBottom = 21f;
    private const float landscapeLeft = 44f;
    private const float landscapeRight = 44f;

    /// <summary>
    /// The only inset, applied at the top of both layouts, when the device is neither the notched
    /// case nor a tablet.
    /// </summary>
    private const int statusBarPadding = 40;

    /// <summary>
    /// These event objects are created once in Awake and reused for every post, with their fields
    /// overwritten each time. A listener that keeps a reference will therefore see later values.
    /// They stay null when RunUnitTests skips Awake's setup, which is why the posts in this class
    /// check for null.
    /// </summary>
    private OnExperienceEnd OnExperienceEnd;
    private OnRequestOpenTab OnRequestOpenTab;
    /// <summary>
    /// Awake attaches the DataManager connection callbacks before it creates this object.
    /// OnFindInternetDown and OnFindInternetUp therefore create it themselves if it is still null.
    /// </summary>
    private OnSendDisplayableMessage OnSendDisplayableMessage;

    private OnAppHomeButtonPause OnAppHomeButtonPause;

    /// <summary>
    /// Returns false as written. CalculateIOSPaddings therefore picks the full safe-area insets
    /// only when ScreenHelper.IsTablet() is true.
    /// </summary>
    private bool deviceIsIphoneX
    {
      get { return false; }
    }

    [Header("Device Specific")]
    public bool AutoDetectIfTablet = false;
    /// <summary>
    /// Set the first time a FraudDetectedError message is handled. After that, such messages return
    /// before any panel is opened. It is public, so other code can reset it.
    /// </summary>
    public bool HasDisplayedFraudulentPanelAlready;
    public bool IsTablet = false;

    /// <summary>
    /// When true, Awake skips all UI setup and OnEnable runs the TestHarness component on this
    /// GameObject instead.
    /// </summary>
    [SerializeField]
    private bool RunUnitTests;

    /// <summary>
    /// The panels Awake opens, once the dictionary and activePanelTypes exist.
    /// </summary>
    public PanelType[] StartingPanel;

    /// <summary>
    /// Unloads the thumbnail cache, then posts OnExperienceEnd. Its ApplicationIsQuitting flag is
    /// still the false that Awake set, because nothing here changes it.
    /// </summary>
    public void OnApplicationQuit()
    {
      ThumbnailCache.Unload();

      if (OnExperienceEnd != null)
        EventBus.Instance.PostEvent(OnExperienceEnd);
    }

    /// <summary>
    /// Unity calls this with true when the app is paused and false when it resumes. The status is
    /// copied into the shared event before posting, so listeners read it from that one instance.
    /// </summary>
    public void OnApplicationPause(bool p_status)
    {
      Debug.Log("******** APPLICATION PAUSE ******** " + System.DateTime.Now + " STATUS " + p_status);
      if (OnAppHomeButtonPause != null)
      {
        OnAppHomeButtonPause.Status = p_status;
        EventBus.Instance.PostEvent(OnAppHomeButtonPause);
      }
    }

    /// <summary>
    /// The loop waits before its first check, so the first check happens one full interval after
    /// Start.
    /// </summary>
    public void Start()
    {
      internetLoopCoroutine = StartCoroutine(CheckInternetLoop());
    }

    private void OnEnable()
    {
      // Requires a TestHarness component on the same GameObject. GetComponent returns null without
      // it, and calling Run would then throw.
      if (RunUnitTests)
        gameObject.GetComponent<TestHarness>().Run();
    }

    protected override void Awake()
    {
      base.Awake();

      if (!RunUnitTests)
      {
        // The order of these steps matters. The dictionary must exist before
        // LoadInternetConnectionPanels and ActivatePanel run, and activePanelTypes must exist
        // before ActivatePanel adds to it. The bus subscription also comes before StartingPanel
        // opens.
        Layout.Initialize();

        DataManager.Instance.OnFindInternetDown += OnFindInternetDown;
        DataManager.Instance.OnFindInternetUp += OnFindInternetUp;

        StartDictionary();

        LoadInternetConnectionPanels();

        // Created before ActivatePanel below, which adds each opened type to it.
        activePanelTypes = new List<PanelType>();
        EventBus.Instance.Subscribe(this);

        ActivatePanel(true, StartingPanel);

        OnRequestOpenTab = new OnRequestOpenTab();
        OnExperienceEnd = new OnExperienceEnd() { ApplicationIsQuitting = false };
        OnAppHomeButtonPause = new OnAppHomeButtonPause();

        if (OnSendDisplayableMessage == null)
          OnSendDisplayableMessage = new OnSendDisplayableMessage();

        // Input from the EventSystem is switched on only at the end of a full setup. When
        // RunUnitTests is on, this line is skipped and the EventSystem is left as it is in the
        // scene.
        eventSystem.gameObject.SetActive(true);
      }
    }

    /// <summary>
    /// Dividing the reference resolution by 0.85 enlarges it. For example, 1080x1920 becomes about
    /// 1270.6x2258.8. Each call divides again, so this must run only once per scaler.
    /// </summary>
    private void TabletSpecificInitialization()
    {
      if (AutoDetectIfTablet)
        IsTablet = ScreenHelper.IsTablet();

      if (IsTablet)
      {
        //Simply resize the reference resolution for everything.
        //This prevents content from becoming too small which happens when there is a lot of content
        horizontalLayoutScaler.canvasScaler.referenceResolution /= TabletScalerResolutionMultiplier;
        verticalLayoutScaler.canvasScaler.referenceResolution /= TabletScalerResolutionMultiplier;
        mixedLayoutScaler.canvasScaler.referenceResolution /= TabletScalerResolutionMultiplier;
      }
    }

    /// <summary>
    /// Uses the full portrait and landscape insets on tablets. Any other device gets only a 40-unit
    /// top inset on both layouts. The mixed layout is not padded in either branch.
    /// </summary>
    private void CalculateIOSPaddings()
    {
      if (deviceIsIphoneX || ScreenHelper.IsTablet())
      {
        //For iPhone X use paddings that extend the status bar downwards
        ApplyiOSPaddingsToLayout(verticalLayoutScaler, portraitLeft, portraitRight, portraitTop, portraitBottom);
        ApplyiOSPaddingsToLayout(horizontalLayoutScaler, landscapeLeft, landscapeRight, landscapeTop, landscapeBottom);
      }
      else
      {
        //For Other iOS Devices just reduce the size of the window so our content is not below status bar
        ApplyiOSPaddingsToLayout(verticalLayoutScaler, 0, 0, statusBarPadding, 0);
        ApplyiOSPaddingsToLayout(horizontalLayoutScaler, 0, 0, statusBarPadding, 0);
      }
    }

    /// <summary>
    /// With useScaleFactor, each value is divided by the canvas scale factor; for example, 44 with
    /// a scale factor of 2 becomes 22 canvas units. With absolute false, each value is a fraction
    /// of the canvas size; for example, 0.05 × 1080 width × 1/2 gives 27.
    /// </summary>
    private void ApplyiOSPaddingsToLayout(LayoutScaler layout, float left, float right, float top, float bottom, bool absolute = true , bool useScaleFactor = true)
    {
      float unitLeft,unitRight,unitTop,unitBottom;

      float unitDefinition = useScaleFactor ? 1 / layout.scaleFactor : 1;

      if (absolute)
      {
        unitLeft = left * unitDefinition;
        unitRight = right * unitDefinition;
        unitTop = top * unitDefinition;
        unitBottom = bottom * unitDefinition;
      }
      else
      {
        unitLeft = left * layout.canvasRect.rect.width * unitDefinition;
        unitRight = right * layout.canvasRect.rect.width * unitDefinition;
        unitTop = top * layout.canvasRect.rect.height * unitDefinition;
        unitBottom = bottom * layout.canvasRect.rect.height * unitDefinition;
      }

      // Pulls the padding area inward: offsetMin moves the bottom-left corner up and right, and
      // the negated offsetMax moves the top-right corner down and left.
      layout.paddingArea.offsetMin = new Vector2(unitLeft, unitBottom);
      layout.paddingArea.offsetMax = new Vector2(-unitRight, -unitTop);

      // Backgrounds are pushed back outward by the same amounts so they still cover the inset
      // strips. Headers grow sideways and up, bodies only sideways, footers sideways and down, and
      // fullscreen backgrounds in all four directions.
      foreach (RectTransform backgroundToExpand in layout.headersBackgroundToExpand)
      {
        backgroundToExpand.offsetMin = new Vector2(-unitLeft, 0);
        backgroundToExpand.offsetMax = new Vector2(unitRight, unitTop);
      }
      foreach (RectTransform backgroundToExpand in layout.bodyBackgroundsToExpand)
      {
        backgroundToExpand.offsetMin = new Vector2(-unitLeft, 0);
        backgroundToExpand.offsetMax = new Vector2(unitRight, 0);
      }
      foreach (RectTransform backgroundToExpand in layout.footersBackgroundToExpand)
      {
        backgroundToExpand.offsetMin = new Vector2(-unitLeft, -unitBottom);
        backgroundToExpand.offsetMax = new Vector2(unitRight, 0);
      }
      foreach (RectTransform backgroundToExpand in layout.fullscreenBackgroundToExpand)
      {
        backgroundToExpand.offsetMin = new Vector2(-unitLeft, -unitBottom);
        backgroundToExpand.offsetMax = new Vector2(unitRight, unitTop);
      }
    }

    /// <summary>
    /// Setup is called on each panel as soon as it is registered, inactive panels included, because
    /// of GetComponentsInChildren(true).
    /// </summary>
    private void StartDictionary()
    {
      panels = new Dictionary<PanelType, BasePanel>();

      BasePanel[] allPanels = this.GetComponentsInChildren<BasePanel>(true);

      foreach (BasePanel panel in allPanels)
      {
        panels.Add(panel.Type, panel);
        panel.Setup();
      }
    }

    /// <summary>
    /// Collects connection-aware components once, inactive ones included, so
    /// InformPanelsOfInternetStatus can reach panels that are not open yet.
    /// </summary>
    private void LoadInternetConnectionPanels()
    {
      PanelsToUpdateOnConnectionChange = new List<InternetConnectionPanelInterface>();

      InternetConnectionPanelInterface[] allInternetConnectionPanels = this.GetComponentsInChildren<InternetConnectionPanelInterface>(true);

      foreach (InternetConnectionPanelInterface icPanel in allInternetConnectionPanels)
        PanelsToUpdateOnConnectionChange.Add(icPanel);
    }

    /// <summary>
    /// Does nothing unless a user is logged in. From the legal or change-password pages it goes
    /// back to the user and menu panels. Anywhere else it leaves only the menu and main panels
    /// open.
    /// </summary>
    private void ChangeMenuOrProfilePanel()
    {
      if (LoginInterface.Instance.UserLoggedIn == true)
      {
        if (IsPanelActive(PanelType.LegalPanel) || IsPanelActive(PanelType.ChangePasswordPanel))
        {
          ActivateExclusivePanel(PanelType.UserPanel, PanelType.MenuPanel);
        }
        else
        {
          if (IsPanelActive(PanelType.UserPanel))
            ClosePanel(panels[PanelType.UserPanel]);

          ActivateExclusivePanel(PanelType.MenuPanel, PanelType.MainPanel);
        }
      }
    }

    /// <summary>
    /// Uses the same navigation as ChangeMenuOrProfilePanel, so losing the connection sends a
    /// logged-in user back to the menu.
    /// </summary>
    public void LostInternetConnection()
    {
      ChangeMenuOrProfilePanel();
    }

    /// <summary>
    /// Navigation runs first, then MainPanel's own back handling. The cast throws if the panel
    /// registered as MainPanel is of another class.
    /// </summary>
    public void OnBackButton()
    {
      ChangeMenuOrProfilePanel();

      MainPanel panel = (MainPanel)panels[PanelType.MainPanel];

      panel.OnBackButton();
    }

    /// <summary>
    /// Types missing from the dictionary are skipped. Panels already in the requested state are
    /// left alone, so repeating a call neither reopens a panel nor adds its type to
    /// activePanelTypes twice.
    /// </summary>
    public void ActivatePanel(bool activate, params PanelType[] newPanel)
    {
      foreach (PanelType type in newPanel)
      {
        if (panels.ContainsKey(type) && panels[type].IsActive != activate)
        {
          BasePanel panel = panels[type];

          if (!activate)
          {
            ClosePanel(panel);
            activePanelTypes.Remove(type);
          }
          else
          {
            OpenPanel(panel);
            activePanelTypes.Add(type);
          }
        }
      }
    }

    /// <summary>
    /// Opens the panel without closing any other. The type is added to activePanelTypes even when
    /// the panel is already open. An unregistered type throws.
    /// </summary>
    public void ActivateAdditivepanel(PanelType newPanel)
    {
      activePanelTypes.Add(newPanel);

      var panel = panels[newPanel];

      if (!panel.IsActive)
      {
        OpenPanel(panel);
      }
    }

    /// <summary>
    /// For example, calling this with (UserPanel, MenuPanel) while MainPanel and ModalPanel are
    /// open closes both of those and opens the user and menu panels. The list is replaced before
    /// the null check, so a call made before the dictionary exists still records the requested set.
    /// </summary>
    public void ActivateExclusivePanel(params PanelType[] newPanel)
    {
      activePanelTypes.Clear();

      activePanelTypes.AddRange(newPanel);

      if (panels == null)
        return;

      foreach (var panelPairs in panels)
      {
        var panelType = panelPairs.Key;
        var panelShouldBeActive = activePanelTypes.Contains(panelType);

        if (panelPairs.Value.IsActive != panelShouldBeActive)
        {
          var panel = panelPairs.Value;

          if (!panelShouldBeActive)
          {
            ClosePanel(panel);
          }
          else
          {
            OpenPanel(panel);
          }
        }
      }
    }

    /// <summary>
    /// Returns false for a type with no registered panel, instead of throwing.
    /// </summary>
    public bool IsPanelActive(PanelType panelType)
    {
      return panels.ContainsKey(panelType) && panels[panelType].IsActive;
    }

    private void OpenPanel(BasePanel panel)
    {
      panel.Open();
    }

    private void ClosePanel(BasePanel panel)
    {
      panel.Close();
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unregistered type and InvalidCastException when the panel
    /// is not a T.
    /// </summary>
    public T GetPanel<T>(PanelType panelType) where T : BasePanel
    {
      return ((T)panels[panelType]);
    }

    #region Event Handling

    void IEventListener<OnUserImageDownloaded>.HandleEvent(OnUserImageDownloaded message)
    {
      GetPanel<UserPanel>(PanelType.UserPanel).AssignUserImage(message.UserImage);
    }

    void IEventListener<OnSendLegalText>.HandleEvent(OnSendLegalText message)
    {
      // Stored in a static field on LegalPanel, so the text is available whether or not the panel
      // is open.
      LegalPanel.LegalText = message.LegalText;
    }

    /// <summary>
    /// On success, the shared OnRequestOpenTab is reused with the downloaded song. On failure, the
    /// shared message's code and callback are set before posting; the callback makes the playback
    /// panel escape.
    /// </summary>
    void IEventListener<OnSendTabFromServerFinished>.HandleEvent(OnSendTabFromServerFinished message)
    {
      if (message.Success == true)
      {
        OnRequestOpenTab.Song = message.UserSong;
        EventBus.Instance.PostEvent(OnRequestOpenTab);
      }
      else
      {
        OnSendDisplayableMessage.TheMessage = DisplayableMessage.DownloadMidiFailure;

        PlaybackPanel panel = GetPanel<PlaybackPanel>(PanelType.Playback);

        OnSendDisplayableMessage.CallBack = delegate { panel.Escape(); };

        AudioManager.PlaySFX(Sounds.Error);

        if (briraTix.Dalnodex.Events.EventBus.Instance != null)
          briraTix.Dalnodex.Events.EventBus.Instance.PostEvent(OnSendDisplayableMessage);
      }
    }

    /// <summary>
    /// A null TabData is treated as an unreadable song file. The alert's callback then escapes the
    /// playback panel.
    /// </summary>
    void IEventListener<OnSendTabData>.HandleEvent(OnSendTabData message)
    {
      PlaybackPanel panel = GetPanel<PlaybackPanel>(PanelType.Playback);

      if (message.TabData != null)
      {
        panel.SetTabData(message.TabData);
      }
      else
      {
        OnSendDisplayableMessage.TheMessage = DisplayableMessage.InvalidMidiFailure;

        OnSendDisplayableMessage.CallBack = delegate { panel.Escape(); };

        AudioManager.PlaySFX(Sounds.Error);

        if (EventBus.Instance != null)
          EventBus.Instance.PostEvent(OnSendDisplayableMessage);
      }
    }

    /// <summary>
    /// The entries are handed over before the library is opened. If the library is already open,
    /// ActivatePanel leaves it as it is.
    /// </summary>
    void IEventListener<OnSendLibraryEntries>.HandleEvent(OnSendLibraryEntries message)
    {
      LibraryPanel panel = GetPanel<LibraryPanel>(PanelType.Library);

      if (panel != null)
        panel.SetEntriesList(message.LibraryEntries);
      ActivatePanel(true, PanelType.Library);
    }

    public void EnableLyrics(bool enable)
    {
    }

    /// <summary>
    /// Maps each message code to text on the modal panel and opens that panel, or the Fraud panel,
    /// at the end. If the modal is already open, Setup replaces its text and ActivatePanel leaves
    /// it open. Only DownloadMidiFailure, InvalidMidiFailure, ClickSongError and CannotPlayVideo
    /// pass message.CallBack on to the modal.
    /// </summary>
    void IEventListener<OnSendDisplayableMessage>.HandleEvent(OnSendDisplayableMessage message)
    {
      var alertPanel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ModalPanel>(PanelType.ModalPanel);

      bool panelShouldBeActive = true;
      var panelType = PanelType.ModalPanel;

      switch (message.TheMessage)
      {
        // This code opens no panel at all.
        case DisplayableMessage.EmailNotAuthorized:
          panelShouldBeActive = false;
          break;
        case DisplayableMessage.MonetizationNotInitialized:
          alertPanel.Setup(MonetizationNotInitializedTitle, MonetizationNotInitializedBody);
          break;
        case DisplayableMessage.EmailPasswordMismatch:
          alertPanel.Setup(EmailPasswordMismatchTitle, EmailPasswordMismatchBody);
          break;
        case DisplayableMessage.ResetPassword:
          alertPanel.Setup(PasswordResetTitle, PasswordResetBody);
          break;
        case DisplayableMessage.EmailNotFound:
          alertPanel.Setup(EmailIsNotRegisteredTitle, EmailIsNotRegisteredBody);
          break;
        case DisplayableMessage.NewPasswordSameAsOldPassword:
          alertPanel.Setup(NewPasswordSameAsOldPasswordTitle, NewPasswordSameAsOldPasswordBody);
          break;
        case DisplayableMessage.GetPointsBalanceFailure:
          alertPanel.Setup(GetBalanceErrorTitle, GetBalanceErrorBody);
          break;
        case DisplayableMessage.ChangePasswordFailure:
          alertPanel.Setup(ChangePasswordFailureTitle, ChangePasswordFailureBody);
          break;
        case DisplayableMessage.ChangePasswordMissmatch:
          alertPanel.Setup(ChangePasswordMissmatchTitle, ChangePasswordMissmatchBody);
          break;
        case DisplayableMessage.DownloadMidiFailure:
          alertPanel.Setup(DownloadMidiFailureTitle, DownloadMidiFailureBody, message.CallBack);
          break;
        case DisplayableMessage.InvalidMidiFailure:
          alertPanel.Setup(InvalidMidiFailureTitle, InvalidMidiFailureBody, message.CallBack);
          break;
        case DisplayableMessage.ClickSongError:
          alertPanel.Setup(ClickSongErrorTitle, ClickSongErrorBody, message.CallBack);
          break;
        case DisplayableMessage.GetChordsFailure:
          alertPanel.Setup(GetChordsFailureTitle, GetChordsFailureBody);
          break;
        case DisplayableMessage.NoAdReady:
          alertPanel.Setup(NoAdReadyTitle, NoAdReadyBody);
          break;
        case DisplayableMessage.EmailAlreadyInUseBySocialMediaAccount:
          alertPanel.Setup(EmailInUseBySocialMediaTitle, EmailInUseBySocialMediaBody);
          break;
        case DisplayableMessage.PasswordChanged:
          // After confirming, the user returns to the user and menu panels.
          alertPanel.Setup(PasswordChangedTitle, PasswordChangedBody, 
            () => { ActivateExclusivePanel(PanelType.UserPanel, PanelType.MenuPanel); });
          break;
        // Besides the alert, the status is pushed to every connection-aware panel.
        case DisplayableMessage.ConnectionEstablished:
          alertPanel.Setup(ConnectionRegainedTitle, ConnectionRegainedBody);
          InformPanelsOfInternetStatus(true);
          break;
        // Also hides the Blocker overlay, so it does not stay up over a lost connection.
        case DisplayableMessage.NoConnection:
          alertPanel.Setup(ConnectionLostTitle, ConnectionLostBody);
          InformPanelsOfInternetStatus(false);
          MonoBehaviourSingleton<Blocker>.Instance.Hide();
          break;
        case DisplayableMessage.SocialNetworkLoginFailure:
          alertPanel.Setup(SocialNetworkLoginFailureTitle, SocialNetworkLoginFailureBody);
          break;
        case DisplayableMessage.RewardsInquiryFailed:
          alertPanel.Setup(RewardsInquiryFailedTitle, RewardsInquiryFailedBody);
          break;
        case DisplayableMessage.NoConnectionNoUser:
          alertPanel.Setup(NoConnectionNoUserFailedTitle, NoConnectionNoUserFailedBody);
          break;
        case DisplayableMessage.EmailAutoLoginFailure:
          alertPanel.Setup(AutoLoginFailureTitle, AutoLoginFailureBody);
          break;
        case DisplayableMessage.AdwatchNotCompletedFailure:
          alertPanel.Setup(AdwatchNotCompletedFailureTitle, AdwatchNotCompletedFailureBody);
          break;
        case DisplayableMessage.CreditUserAdwatchFailure:
          alertPanel.Setup(CreditUserAdwatchFailureTitle, CreditUserAdwatchFailureBody);
          break;
        case DisplayableMessage.StorePurchaseError:
          alertPanel.Setup(StorePurchaseErrorTitle, StorePurchaseErrorBody);
          break;
        case DisplayableMessage.PurchaseValidationError:
          alertPanel.Setup(PurchaseValidationErrorTitle, PurchaseValidationErrorBody);
          break;
        // Only the first fraud message in a session opens anything. Later ones return before
        // reaching ActivatePanel.
        case DisplayableMessage.FraudDetectedError:
          {
            if (HasDisplayedFraudulentPanelAlready)
              return;
            else
              HasDisplayedFraudulentPanelAlready = true;

            panelType = PanelType.Fraud;
            MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<FraudPanel>(PanelType.Fraud).Setup(FraudDetectionErrorTitle, FraudDetectionErrorBody);
            break;
          }
        case DisplayableMessage.CreditUserAdwatchInformServerFailure:
          alertPanel.Setup(CreditUserAdwatchInformServerFailureTitle, CreditUserAdwatchInformServerFailureBody);
          break;
        case DisplayableMessage.NoCreditToBuySong:
          alertPanel.Setup(NoCreditsToBuySongTitle, NoCreditsToBuySongBody);
          break;
        case DisplayableMessage.CannotPlayVideo:
          alertPanel.Setup(VideoPlayErrorTitle, VideoPlayErrorBody, message.CallBack);
          break;
        // Any code without its own case gets a generic title, with the enum name as the body.
        default:
          alertPanel.Setup("Failed!", message.TheMessage.ToString());
          break;
      }
      if (panelShouldBeActive)
        ActivatePanel(true, panelType);
    }

    /// <summary>
    /// Records the status, then notifies each collected panel in list order, including inactive
    /// ones.
    /// </summary>
    private void InformPanelsOfInternetStatus(bool p_isInternetConnected)
    {
      ShowingInternetConnectionUp = p_isInternetConnected;
      for (int i = 0; i < PanelsToUpdateOnConnectionChange.Count; i++)
        PanelsToUpdateOnConnectionChange[i].InternetConnectionStatusChanged(ShowingInternetConnectionUp);
    }

    /// <summary>
    /// Reuses the shared message. Any CallBack left from an earlier post stays on it, but the
    /// NoConnection case does not pass CallBack to the modal.
    /// </summary>
    private void OnFindInternetDown()
    {
      if (OnSendDisplayableMessage == null)
        OnSendDisplayableMessage = new OnSendDisplayableMessage();

      OnSendDisplayableMessage.TheMessage = DisplayableMessage.NoConnection;

      if (briraTix.Dalnodex.Events.EventBus.Instance != null)
        briraTix.Dalnodex.Events.EventBus.Instance.PostEvent(OnSendDisplayableMessage);
    }

    /// <summary>
    /// Posts the alert first, then a new OnRequestFireStoredSessionsIfAny so that stored sessions
    /// can be sent once the connection is back.
    /// </summary>
    private void OnFindInternetUp()
    {
      if (OnSendDisplayableMessage == null)
        OnSendDisplayableMessage = new OnSendDisplayableMessage();

      OnSendDisplayableMessage.TheMessage = DisplayableMessage.ConnectionEstablished;
      EventBus.Instance.PostEvent(OnSendDisplayableMessage);
      EventBus.Instance.PostEvent(new OnRequestFireStoredSessionsIfAny());
    }

    /// <summary>
    /// Opens the popup without closing other panels, then hands it the language flags and the
    /// callback that receives them when it closes.
    /// </summary>
    public void ShowLanguagePopup(Dictionary<string,bool> dictOfLanguages, System.Action<Dictionary<string, bool>> onLanguagePopupClosed)
    {
      ActivateAdditivepanel(PanelType.Languages);
      GetPanel<LanguagePopup>(PanelType.Languages).Show(dictOfLanguages,onLanguagePopupClosed);
    }

    /// <summary>
    /// Prompts only when the running version differs from the offered one and the stored preference
    /// still allows prompting for that version. Both buttons close the panel. The preference is
    /// then saved as the opposite of the checkbox; for example, ticking the box for version X stops
    /// prompts for X only.
    /// </summary>
    void IEventListener<OnVersionUpdateAvailable>.HandleEvent(OnVersionUpdateAvailable message)
    {
      if (Utilities.Utilities.GetVersionNumber() != message.VersionUpdateInfo.version && PlayerPreferencesManager.ShouldCheckUpdateForVersion(message.VersionUpdateInfo.version))
      {
        ActivateAdditivepanel(PanelType.UpdateVersion);
        var updatePromptPanel = GetPanel<ModalCheckBoxYesNoPanel>(PanelType.UpdateVersion);
        updatePromptPanel.Setup("Update available!", message.VersionUpdateInfo.updateText, "Do not show this message again", "Skip", "Update", (pressedUpdate, checkboxState) =>
        {
          if (pressedUpdate)
          {
            Application.OpenURL(Utilities.Utilities.GetStoreLink());
            updatePromptPanel.Close();
          }
          else
          {
            updatePromptPanel.Close();
          }
          PlayerPreferencesManager.SetIfShouldCheckUpdateForVersion(message.VersionUpdateInfo.version, !checkboxState);
        });
      }
    }

    /// <summary>
    /// Picks one of two notices depending on UserProfile.WonSubscriptionViaRewards(). Pressing the
    /// confirm button opens the FAQ address from DataTransferURL; the other button only closes the
    /// dialog.
    /// </summary>
    void IEventListener<OnUserLoggedWithUpdatedVersion>.HandleEvent(OnUserLoggedWithUpdatedVersion message)
    {
      string updateMessage = "We are discontinuing the points based reward system and moving to a subscription basedmodel to support production of specially curated content. ";

      if(UserProfile.WonSubscriptionViaRewards())
      {
        updateMessage = "Thank you for continuing to use Dalnodex! We are moving to a subscription based model. Don’t worry! All the points your earned/bought will be converted so you can enjoy access to all Premium content.";
      }
      ModalYesNoPanel.Show("Update News", updateMessage, "More info", "Ok", (confirm) =>
      {
        if (confirm)
        {
          Application.OpenURL(DataTransferURL.SubscriptionFaqSite);
        }
      });
    }
    #endregion

    #region Update

    /// <summary>
    /// KeyCode.Escape also receives the Android back button, so back and Escape share one path.
    /// Keyboard navigation is checked every frame after it.
    /// </summary>
    private void Update()
    {
      if (Input.GetKeyDown(KeyCode.Escape))
        ActivateEscape();
      
      HandleGlobalNavigationEvents();
    }

    /// <summary>
    /// Runs only while something is selected. Tab moves to the selectable below and Shift+Tab to
    /// the one above, following each Selectable's navigation. An InputField target is also
    /// activated so typing can start at once.
    /// </summary>
    public void HandleGlobalNavigationEvents()
    {
      if (eventSystem.currentSelectedGameObject == null)
        return;

      if (Input.GetKeyDown(KeyCode.Tab))
      {
        Selectable currentSelectedSelectable = eventSystem.currentSelectedGameObject.GetComponent<Selectable>();
        if (currentSelectedSelectable == null)
          return;
        Selectable nextSelectable = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ? currentSelectedSelectable.FindSelectableOnUp() : currentSelectedSelectable.FindSelectableOnDown();
        if (nextSelectable == null)
          return;
        nextSelectable.Select();
        InputField nextInputField = nextSelectable.GetComponent<InputField>();
        if (nextInputField != null)
        {
          nextInputField.ActivateInputField();
        }
      }
    }

    #endregion

    /// <summary>
    /// Only active components are collected, and the last one in hierarchy order is escaped; in
    /// uGUI, a later sibling is drawn on top. The cooldown restarts by name, which works because it
    /// was started with the string overload. Nothing escapable means no cooldown.
    /// </summary>
    public void ActivateEscape()
    {
      if (CoolingDown)
        return;

      EscapePossibleInterface[] escapableComponents = this.GetComponentsInChildren<EscapePossibleInterface>(false);

      if (escapableComponents.Length > 0)
      {
          escapableComponents[escapableComponents.Length - 1].Escape();
          StopCoroutine("EscapeCoolDown");
          StartCoroutine("EscapeCoolDown");
      }
    }

    /// <summary>
    /// Uses scaled time, unlike the realtime connection loop. The 0.75 seconds therefore stretch or
    /// shrink with Time.timeScale.
    /// </summary>
    private IEnumerator EscapeCoolDown()
    { 
      CoolingDown = true;

      yield return new WaitForSeconds(.75f);

      CoolingDown = false;
    }

    /// <summary>
    /// Stops the current loop and starts a new one. For example, a timer of 10 means the next check
    /// comes 10 real seconds after this call, however close the old loop was to its own check.
    /// </summary>
    public void ResetInternetLoopAndSetInterval(float timer)
    {
      IntervalInSecondsToCheckInternet = timer;
      if (internetLoopCoroutine != null)
        StopCoroutine(internetLoopCoroutine);
      internetLoopCoroutine = StartCoroutine(CheckInternetLoop());
    }

    /// <summary>
    /// Runs until it is stopped by StopCoroutine or until the GameObject is deactivated or
    /// destroyed. Each pass first waits the current interval, so a changed interval applies from
    /// the next wait.
    /// </summary>
    private IEnumerator CheckInternetLoop()
    {
      while (true)
      {
        yield return new WaitForSecondsRealtime(IntervalInSecondsToCheckInternet);

        //if a song is being packed and played, do not run the internet verification loop so it does not mess with the Blocker
        if (GetPanel<PlaybackPanel>(PanelType.Playback).IsActive) continue;

        DataManager.Instance.VerifyInternetConnection();
      }
    }


    /// <summary>
    /// Inspector-edited group for one layout. canvasRect calls GetComponent on each access, and
    /// scaleFactor reads the canvas's current value. ApplyiOSPaddingsToLayout depends on both being
    /// read at call time.
    /// </summary>
    [System.Serializable]
    public class LayoutScaler
    {
      public RectTransform paddingArea;
      public Canvas layoutCanvas;
      public CanvasScaler canvasScaler;
      public RectTransform[] headersBackgroundToExpand;
      public RectTransform[] bodyBackgroundsToExpand;
      public RectTransform[] footersBackgroundToExpand;
      public RectTransform[] fullscreenBackgroundToExpand;

      public RectTransform canvasRect
      {
        get { return layoutCanvas.GetComponent<RectTransform>(); }
      }

      public float scaleFactor
      {
        get { return layoutCanvas.scaleFactor; }
      }
    }
  }
}
