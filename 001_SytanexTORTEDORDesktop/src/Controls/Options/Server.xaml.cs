/*
 * Backs the server options panel, with a ServerDataContext bound as the data context that holds
 * the server settings, the password and the authentication call. Load copies a Profile into the
 * context, and Save copies the context back into a Profile, stripping and then re-adding the
 * serverhttp prefix on the path. Toggling the managed-by-server check box resets the context and
 * raises IsConsoleManagedByServerEvent with the new state. Fetching a configuration hands the
 * downloaded profile to the enclosing Options window.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytanex.TORTEDOR.Collections.Options;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Profiles;

namespace Sytanex.TORTEDOR.Desktop.Controls.Options
{
    //-----------------------------------------------------
    public partial class Server : BaseControl
    {
        //-----------------------------------------------------
        public System.EventHandler<IsConsoleManagedByServerEventArgs> IsConsoleManagedByServerEvent;

        //-----------------------------------------------------
        private ServerDataContext _context = new ServerDataContext();

        //-----------------------------------------------------

        public Server()
        {
            InitializeComponent();

            DataContext = _context;
            
            txtAddresServer.Focus();
        }
        //-----------------------------------------------------
        private async void btnGetConfig_Click(object sender, RoutedEventArgs e)
        {
            // Turning off hit testing makes the button ignore clicks while the request runs, and
            // the progress bar spins meanwhile; both are restored after the await.
            btnGetConfig.IsHitTestVisible = false;
            prGetConfig.IsIndeterminate = true;

            // The options go on with the configuration downloaded, which OK applies.
            var downloaded = await _context.Authenticate();
            if (downloaded != null)
                FindUpVisualTree<Windows.Options>(this)?.Load(downloaded);

            prGetConfig.IsIndeterminate = false;
            btnGetConfig.IsHitTestVisible = true;
        }
        //-----------------------------------------------------
        public Profile Save(Profile p)
        {
            p.IsConsoleManegedByServer = _context.IsConsoleManagedByServer;
            // Load removed the serverhttp prefix, so it is put back here: with prefix P, a stored
            // path P+X loads as X and saves back as P+X.
            p.Aco4XWepApiPath = ApplicationConfigurationService.Current.serverhttp + _context.Aco4XWepApiPath;
            p.IsServerMultiTenant = _context.IsServerMultiTenant;
            // A null tenant is stored as an empty string.
            p.TenantId = _context.TenantId ?? "";

            if (p.IsConsoleManegedByServer)
            {
                // A managed profile is never saved as temporarily disabled. Together with Load,
                // this means a profile that was only temporarily disabled loads as managed and is
                // saved back with the disable flag cleared.
                p.IsServerTemporarilyDisabled = false;
            }

            return p;
        }
        //-----------------------------------------------------
        public Profile SaveAndGetCurrentProfile()
        {
            _context.Save();
            return ProfileConfigurationService.Current.Profile;
        }
        //-----------------------------------------------------
        private void txtPassword_KeyUp(object sender, KeyEventArgs e)
        {
            // The PasswordBox is copied into the context on each key release, so the context holds
            // the password typed so far.
            _context.Password = txtPassword.Password;
        }
        //-----------------------------------------------------
        public bool IsUsingServer()
        {
            return _context.IsConsoleManagedByServer;
        }
        //-----------------------------------------------------
        public void Load(Profile newProfile)
        {
            _context.IsConsoleManagedByServer = newProfile.IsConsoleManegedByServer || newProfile.IsServerTemporarilyDisabled;
            _context.IsServerMultiTenant = newProfile.IsServerMultiTenant;
            _context.TenantId = newProfile.TenantId;
            _context.IsServerTemporarilyDisabled = newProfile.IsServerTemporarilyDisabled;
            // wyrzucanie http z addressu serwera jeśli takie istnieje
            if (! string.IsNullOrEmpty(newProfile.Aco4XWepApiPath))
            {
                // Regex.Replace treats serverhttp as a pattern and removes every match in the
                // path, not only a leading one.
                _context.Aco4XWepApiPath = Regex.Replace(newProfile.Aco4XWepApiPath, ApplicationConfigurationService.Current.serverhttp, "");
                return;
            }
            _context.Aco4XWepApiPath = newProfile.Aco4XWepApiPath;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The context is reset on every toggle, in either direction, before listeners are told
            // the new state.
            _context.Reset();
            var isChecked = (sender as CheckBox).IsChecked.Value;
            HandleManagedByServer(isChecked);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _context.Reset();
            var isChecked = (sender as CheckBox).IsChecked.Value;
            HandleManagedByServer(isChecked);
        }

        private void HandleManagedByServer(bool isChecked)
        {
            // With no subscribers, a toggle only resets the context.
            if (IsConsoleManagedByServerEvent != null)
            {
                IsConsoleManagedByServerEvent(this, new IsConsoleManagedByServerEventArgs(isChecked));
            }
        }
    }
}
