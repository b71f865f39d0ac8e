/*
 * Supplies every user-facing text of the program from a ResourceManager in one chosen culture.
 * Init builds the single instance that Current returns, and each text property asks the private
 * Get method on every read, so nothing is cached. ApplyCallForwardStatus uses three of these texts
 * to fill a speed dial's status from its forward state. Callers such as the directory source
 * checks read LanguageService.Current directly, so Init has to run before any text is needed.
 */
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Services.Config
{
    /// <summary>
    /// The program's texts: each property is the resource of its own name, in the culture given to Init.
    /// </summary>
    public class LanguageService
    {
        /// <summary>
        /// Both fields are fixed at construction; changing language means calling Init again, which
        /// builds a new instance rather than altering this one.
        /// </summary>
        private readonly ResourceManager _resourceManager;
        private readonly CultureInfo _culture;

        /// <summary>
        /// This constructor is private, so Init is the only way to build an instance.
        /// </summary>
        private LanguageService(ResourceManager resourceManager, CultureInfo culture)
        {
            _resourceManager = resourceManager;
            _culture = culture;
        }

        /// <summary>
        /// Current is null until Init runs, so reading a text through it before then throws
        /// NullReferenceException.
        /// </summary>
        public static LanguageService Current { get; private set; }

        /// <summary>
        /// Replaces Current outright. Code holding the previous instance keeps getting the old
        /// culture's texts, while reads through Current switch at once.
        /// </summary>
        public static void Init(ResourceManager resourceManager, CultureInfo culture)
        {
            Current = new LanguageService(resourceManager, culture);
        }

        /// <summary>
        /// CallerMemberName fills name at compile time; for example, reading DialogOkButton looks
        /// up the key "DialogOkButton". GetString falls back through parent cultures to the neutral
        /// resources and returns null when no resource has the key, so a missing key yields null
        /// rather than an exception. If no resource set can be found at all, it throws
        /// MissingManifestResourceException. A null culture means the current UI culture.
        /// </summary>
        private string Get([CallerMemberName] string name = null)
        {
            return _resourceManager.GetString(name, _culture);
        }

        /// <summary>
        /// Each property's name is its resource key, character for character and spelled exactly as
        /// written. Renaming a property without renaming its resource makes that text null, and
        /// adding a text means adding a resource of the same name.
        /// </summary>
        public string AXLServiceUnableToConnect => Get();
        public string AXLServiceUnableToConnectAxl => Get();
        public string AboutSendEmail => Get();
        public string AboutUserDocumentation => Get();
        public string AboutWebSite => Get();
        public string AppLicenseNoValidate => Get();
        public string AppLicenseNoValidateTitle => Get();
        public string AppLicenseTrialExpired => Get();
        public string AppLicenseTrialExpiredTitle => Get();
        public string AppUnexpectedExceptionAnother => Get();
        public string AppUnexpectedExceptionHeader => Get();
        public string AppUnexpectedExceptionSocketErrorAddressAlreadyInUse => Get();
        public string AppUnexpectedExceptionTitle => Get();
        public string AppUnexpectedExceptionUnathorizedAccess => Get();
        public string AppWindowCutomWindowProfileImportContent => Get();
        public string AppWindowCutomWindowProfileImportNo => Get();
        public string AppWindowCutomWindowProfileImportSuccesful => Get();
        public string AppWindowCutomWindowProfileImportTitle => Get();
        public string AppWindowCutomWindowProfileImportYes => Get();
        public string AppWindowLockSpeedDials => Get();
        public string AppWindowMainMenuInitiallizing => Get();
        public string AppWindowMessageAxlConnectionFailed => Get();
        public string AppWindowRemoteConfigErrorMessage => Get();
        public string AppWindowRemoteConfigErrorMessageTitle => Get();
        public string AppWindowUnLockSpeedDials => Get();
        public string AxlPrimaryUrlValidationMessage => Get();
        public string CUCMPrimaryIPValidationMessage => Get();
        /// <summary>
        /// These three are the texts ApplyCallForwardStatus writes; CallForwardStateNotEnabled also
        /// covers every state the method does not name.
        /// </summary>
        public string CallForwardStateNotEnabled => Get();
        public string CallForwardStateToNumber => Get();
        public string CallForwardStateToVoiceMail => Get();
        public string CallManagerControlHeader => Get();
        public string ConfigDirectoryRuleDisclaimerFull => Get();
        public string ConfigurationControlEnableDebugMode => Get();
        public string CredentialDialogAuthFailed => Get();
        public string CredentialDialogInvalidCredentials => Get();
        public string CredentialDialogMessageAuthFailed => Get();
        public string DebugModeMesage => Get();
        public string DebugModeWindowCancel => Get();
        public string DebugModeWindowOK => Get();
        public string DeviceOptionsControlMessageNoDevice => Get();
        public string DialPadButtonCall => Get();
        public string DialPadButtonConference => Get();
        public string DialPadButtonConsultTransfer => Get();
        public string DialPadButtonTransfer => Get();
        public string DialPadTitleCompleteConference => Get();
        public string DialPadTitleCompleteTransfer => Get();
        public string DialPadTitleDestNumber => Get();
        public string DialPadTitlePlaceCall => Get();
        public string DialPadWindowDefaultTitle => Get();
        public string DialRulesControlTextEnterSampleNumber => Get();
        public string DialRulesControlTextInvalidvalue => Get();
        public string DialRulesControlTextSelectRule => Get();
        public string DialogNoButton => Get();
        public string DialogOkButton => Get();
        public string DialogYesButton => Get();
        public string DirectoryListViewColumnExchange => Get();
        public string DirectoryListViewColumnNotes => Get();
        public string DirectoryListViewColumnStatus => Get();
        public string DirectorySourceControlLDAPConnectionFailed => Get();
        public string DirectorySourceControlMessageAccessDenied => Get();
        public string DirectorySourceControlMessageCSVNoData => Get();
        public string DirectorySourceControlMessageErrorOpenFile => Get();
        public string DirectorySourceControlMessageImportWarning => Get();
        public string DirectorySourceControlMessageTitleErrorOpenFile => Get();
        public string DirectorySourceControlMessageUreconHeaders => Get();
        /// <summary>
        /// The LDAP check uses this as a format string and passes a sample path as its first
        /// argument; the resource needs a {0} placeholder for that sample to appear.
        /// </summary>
        public string DirectorySourceLDAPValidateBadConnectionStringFormat => Get();
        /// <summary>
        /// This is the message the LDAP check shows when the connection string is null, empty or
        /// whitespace.
        /// </summary>
        public string DirectorySourceLDAPValidateNoConnectionString => Get();
        public string DirectorySourceLDAPValidateSuccessMessage => Get();
        public string ExchangeOptionsControlDiscoverEmptyEmail => Get();
        public string ExchangeOptionsControlDiscoverEmptyPassword => Get();
        public string ExchangeOptionsControlDiscoverError => Get();
        public string ExchangeOptionsControlDiscoverInfo => Get();
        public string ExchangeOptionsControlDiscoverUnableToFindServer => Get();
        public string ExchangeOptionsControlDiscoverWarning => Get();
        public string ExchangeOptionsControlValidateEmptyEmail => Get();
        public string ExchangeOptionsControlValidateEmptyPassword => Get();
        public string ExchangeOptionsControlValidateEmptyUrl => Get();
        public string ExchangeOptionsControlValidateFailed => Get();
        public string ExchangeOptionsControlValidateSucceeded => Get();
        public string FieldMappingDataContextMandataryStringMandatatoryField => Get();
        public string FieldMappingDataContextMandataryStringOr => Get();
        public string FieldMappingDataContextMandataryStringShouldHaveAtLeast => Get();
        public string FieldMappingServiceMappingNameBusinessNumber => Get();
        public string FieldMappingServiceMappingNameDepartment => Get();
        public string FieldMappingServiceMappingNameEmail => Get();
        public string FieldMappingServiceMappingNameFirstName => Get();
        public string FieldMappingServiceMappingNameHomeNumber => Get();
        public string FieldMappingServiceMappingNameLastName => Get();
        public string FieldMappingServiceMappingNameManagerId => Get();
        public string FieldMappingServiceMappingNameMobileNumber => Get();
        public string FieldMappingServiceMappingNamePartition => Get();
        public string FieldMappingServiceMappingNameTitle => Get();
        public string HelpMediaInitView => Get();
        public string InitialConfigWizardButtonFinish => Get();
        public string InitialConfigWizardButtonNext => Get();
        public string InitialConfigWizardCancelMessage => Get();
        public string InitialConfigWizardCancelMessageTitle => Get();
        public string InitialConfigWizardHelpOpenMessage => Get();
        public string InitialConfigWizardHelpOpenTitle => Get();
        public string InitialConfigWizardTextCallManager => Get();
        public string InitialConfigWizardTextDevice => Get();
        public string InitialConfigWizardTextShowPassword => Get();
        public string InitialConfigWizardTitleDevice => Get();
        public string InitialConfigWizardTitleDialRule => Get();
        public string InitialConfigWizardTitleShowPassword => Get();
        public string LicenseFormButtonSubmit => Get();
        public string LicenseFormButtonWait => Get();
        public string LicenseFormHardwareID => Get();
        public string LicenseFormLicenseExpired => Get();
        public string LicenseFormLicenseGenerationContactSupport => Get();
        public string LicenseFormLicenseGenerationFail => Get();
        public string LicenseFormLicenseGenerationSuccessful => Get();
        public string LicenseFormLicenseMaxOut => Get();
        public string LicenseFormLicenseRegenerationSuccessful => Get();
        public string LicenseFormLicenseRevoked => Get();
        public string LicenseFormMessageImportError => Get();
        public string LicenseFormMessagetTitleImportError => Get();
        public string LicenseServiceLicenseFileLocation => Get();
        public string LicenseServiceLicenseStatusTemplate => Get();
        public string LicenseServiceLicenseTrialTemplate => Get();
        public string LicenseServiceSubscriptionLicenseStatusTemplate => Get();
        public string LogFilePackageServiceMessageDirectoryDoesnotExist => Get();
        public string LogFilePackageServiceMessageLogSaved => Get();
        public string LogFilePackageServiceMessagePackageFailed => Get();
        public string LogFilePackageServiceMessageTitleLogSaved => Get();
        public string MainWindowMessageAxlPrimaryIPFailed => Get();
        public string MainWindowMessageAxlSecondIPFailed => Get();
        public string MainWindowMessageAxlThirdIPFailed => Get();
        public string MainWindowMessageConfigChanged => Get();
        public string MainWindowMessageJTAPIDownloadFailed => Get();
        public string MainWindowMessageJavaStartFailed => Get();
        public string MainWindowMessageLanguageChanged => Get();
        public string MainWindowMessagePrimaryIPFailed => Get();
        public string MainWindowMessageRedoOptions => Get();
        public string MainWindowMessageSecondaryIPFailed => Get();
        public string MainWindowMessageTertiaryIPFailed => Get();
        public string MainWindowMessageTitleContentError => Get();
        public string MainWindowMessageTitleLanguageChanged => Get();
        public string MainWindowStatusCannotCommunicate => Get();
        public string MainWindowStatusJTAPIDownloadFailed => Get();
        public string MainWindowStatusJavaShutDownComplete => Get();
        public string MainWindowStatusJavaStartFailed => Get();
        public string MainWindowStatusJavaStarted => Get();
        public string MainWindowStatusJavaStopping => Get();
        public string MainWindowStatusLoadingJTAPI => Get();
        public string MainWindowStatusReady => Get();
        public string MainWindowStatusReadyNoParkReg => Get();
        public string MainWindowStatusServerUnreachable => Get();
        public string MainWindowStatusStartJava => Get();
        public string MainWindowStatusWaitingForJava => Get();
        public string MainWindowStatusWaitingToConnect => Get();
        public string MainWindowStatusWaitingToConnectNoLine => Get();
        public string MainWindowStatusWaitingToConnectYetNoLine => Get();
        public string MainWindowTitleEnterLineLabel => Get();
        public string NotePopTitleString => Get();
        public string NotesTypesCallControl => Get();
        public string NotesTypesGeneral => Get();
        public string NotesTypesOnCall => Get();
        public string NotesTypesOnHold => Get();
        public string NotesTypesParked => Get();
        public string NotesTypesSpeedDial => Get();
        public string OptionsDialogTitleDialRules => Get();
        public string PDFNeededToViewFile => Get();
        public string QueuedCallsCounterHuntPilot => Get();
        public string ResetPasswordEntryInvalidCredentials => Get();
        public string SendTextWindowSendMessagaTitle => Get();
        public string SendTextWindowSendMessage => Get();
        public string ServerControlHeader => Get();
        public string SettingsControlContentNullPassword => Get();
        public string SettingsControlContentPasswordsMatch => Get();
        public string SettingsControlContentPasswordsNotMatch => Get();
        public string SpeedDialControlContactsTabHeader => Get();
        public string SpeedDialControlImportError => Get();
        public string SpeedDialControlMessageCSVNoData => Get();
        public string SpeedDialControlMessageErrorReadingFile => Get();
        public string SpeedDialControlNewTabHeader => Get();
        public string SpeedDialControlSearchAllTabHeader => Get();
        public string SpeedDialDelete => Get();
        public string SpeedDialTabItemColStatus => Get();
        public string StatusBarStatusLoading => Get();
        public string StatusBarStatusLoadingData => Get();
        public string StatusBarStatusStartingAuthentication => Get();
        public string StatusBarStatusStartingServices => Get();
        public string TrialInvalidEmail => Get();
        public string TrialValidationMsg => Get();

        /// <summary>
        /// Writes the speed dial's CallForwardStatus, the text of its CallForwardState.
        /// </summary>
        public void ApplyCallForwardStatus(Models.Entities.SpeedDial speedDial)
        {
            // Inside Services, SpeedDial names the namespace Services.SpeedDial.
            switch (speedDial.CallForwardState)
            {
                // Example: ToVoiceMail sets the CallForwardStateToVoiceMail text in the Init
                // culture. Any value other than the two named, including an unset enum, goes to
                // default and gets the not-enabled text. A null speed dial throws when its state
                // is read.
                case CallForwardStates.ToNumber:
                    speedDial.CallForwardStatus = CallForwardStateToNumber;
                    break;
                case CallForwardStates.ToVoiceMail:
                    speedDial.CallForwardStatus = CallForwardStateToVoiceMail;
                    break;
                default:
                    speedDial.CallForwardStatus = CallForwardStateNotEnabled;
                    break;
            }
        }
    }
}
