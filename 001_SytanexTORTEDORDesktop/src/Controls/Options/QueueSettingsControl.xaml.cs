/*
 * Edits a profile's real-time server URL, username, password and hunt pilots in text boxes and
 * reports whether any of them changed. Load must run first: it fills the boxes and records their
 * trimmed starting values, which IsChanged compares against the current trimmed text. Save writes
 * the trimmed text back onto the profile it is given and returns that same profile.
 */
namespace Sytanex.TORTEDOR.Desktop.Controls.Options
{
	using Services.Profiles;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for QueueSettingsControl.xaml
	/// </summary>
	public partial class QueueSettingsControl : UserControl
	{
		private string _oldServer;
		private string _oldUser;
		private string _oldPassword;
		private string _oldPilots;

		public QueueSettingsControl()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Before Load runs, the stored values are null, so this reports a change even when every
		/// box is empty.
		/// </summary>
		public bool IsChanged
		{
			get
			{
				return _oldServer != TxtServer.Text.Trim() ||
				_oldUser != TxtUser.Text.Trim() ||
				_oldPassword != TxtPassword.Password.Trim() ||
				_oldPilots != TxtPilots.Text.Trim();
			}
		}

		public void Load(Profile profile)
		{
			// The old values are kept trimmed, as IsChanged compares them with the trimmed boxes.
			if (!string.IsNullOrEmpty(profile.RealTimeServerUrl))
			{
				_oldServer = (TxtServer.Text = profile.RealTimeServerUrl).Trim();
			}
			else
			{
				_oldServer = TxtServer.Text = "http://" + profile.AxlPrimaryUrl + ":8080";
			}
			_oldUser = (TxtUser.Text = profile.RealTimeServerUsername ?? "").Trim();
			_oldPassword = (TxtPassword.Password = profile.RealTimeServerPassword ?? "").Trim();
			_oldPilots = (TxtPilots.Text = profile.HuntPilotsAsString).Trim();
		}
		public Profile Save(Profile profile)
		{
			profile.RealTimeServerUrl = TxtServer.Text.Trim();
			profile.RealTimeServerUsername = TxtUser.Text.Trim();
			profile.RealTimeServerPassword = TxtPassword.Password.Trim();
			// Tabs are stripped from the pilot list, but it is not trimmed like the other fields.
			profile.SetHuntPilots(TxtPilots.Text.Replace("\t", ""));
			return profile;
		}
	}
}
