/*
 * Options panel for call manager settings that moves values between its fields and a Profile. Load
 * sets the profile as DataContext and fills the two password boxes by hand, and Save copies
 * trimmed field values back onto a profile and then raises a custom data-changed event. While
 * loaded, it follows the profile's font size and weight and tracks the global font events until
 * unloaded. A Backspace handler writes one field into the loaded profile, and the validation
 * handlers show binding errors as tooltips.
 */
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Profiles;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls.Options
{
	public partial class CallManagerControl : BaseControl
	{
		public CallManagerControl()
		{
			InitializeComponent();

			txtCUCMPrimaryIP.Focus();
		}

		#region Events

		private void BaseControlLoaded(object sender, RoutedEventArgs e)
		{
			// Returns early in the designer, so the designer neither reads the profile nor
			// subscribes to events.
			if (DesignerProperties.GetIsInDesignMode(this)) return;

			// ++ [TORTEDOR ver 4.2] Change Font -Size and -Weight
			//    change font Size
			FontSize = ProfileConfigurationService.Current.Profile.FontSize;
			// The event is static, so this subscription keeps the control reachable until the
			// Unloaded handler removes it.
			EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;
			//	  change font weight
			FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
			EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;
		}

		private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
		{
			FontSize = args.FontSize;
		}

		private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
		{
			FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
		}

		private void BaseControlUnloaded(object sender, RoutedEventArgs e)
		{
			// Loaded subscribes again and re-reads the profile's font.
			EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
			EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
		}

		#endregion

		#region Local Members

		/// <summary>
		/// Set only by Load, so UpdateSource does nothing until Load has run.
		/// </summary>
		private Profile _oProfile;

		#endregion

		#region Fields read by the wizard

		/// <summary>
		/// These return the controls themselves rather than their text, so the wizard reads current
		/// input directly.
		/// </summary>
		public TextBox CUCMAddress1 { get { return txtCUCMPrimaryIP; } }
		public TextBox CUCMAddress2 { get { return txtCUCMSecondaryIP; } }
		public TextBox CUCMAddress3 { get { return txtCUCMTertiaryIP; } }
		public TextBox AXLAddress { get { return txtAxlPrimaryUrl; } }
		public TextBox AXLAddress2 { get { return txtAxlSecondUrl; } }
		public TextBox AXLAddress3 { get { return txtAxlThirdUrl; } }
		public TextBox CUCMAppUserName { get { return txtCUCMAppUser; } }
		public PasswordBox CUCMAppPassword { get { return pbAppPassword; } }
		public TextBox AXLAppUserName { get { return txtUserName; } }
		public PasswordBox AXLAppPassword { get { return pbAXLPassword; } }

		#endregion

		#region Public Methods

		public Profile Save(Profile p)
		{
			if (p != null)
			{
				p.CUCMAppPassword = pbAppPassword.Password;
				p.AxlPassword = pbAXLPassword.Password;

				p.CUCMPrimaryIP = txtCUCMPrimaryIP.Text.Trim();
				p.CUCMSecondaryIP = txtCUCMSecondaryIP.Text.Trim();
				p.CUCMTertiaryIP = txtCUCMTertiaryIP.Text.Trim();
				p.CUCMAppUser = txtCUCMAppUser.Text.Trim();
				p.VoicemailPrefix = txtVoicemailPrefix.Text.Trim();
				p.VoicemailPilot = txtVoicemailPilot.Text.Trim();
				p.AxlPrimaryUrl = txtAxlPrimaryUrl.Text.Trim();
				p.AxlSecondUrl = txtAxlSecondUrl.Text.Trim();
				p.AxlThirdUrl = txtAxlThirdUrl.Text.Trim();
				p.AxlUserName = txtUserName.Text.Trim();

				// Raised only after every field has been copied.
				EventManager.CustomDataChanged("Call Manager_Save_CM Data", false);
			}

			return p;
		}

		/// <summary>
		/// On Added, the error text becomes the tooltip, and one with no content leaves the old
		/// tooltip. Any other action clears it.
		/// </summary>
		private void txtCUCMIP_Error(object sender, ValidationErrorEventArgs e)
		{
			if (e != null && (e.Action == ValidationErrorEventAction.Added))
			{
				if (e.Error != null && e.Error.ErrorContent != null)
					(sender as Control).ToolTip = e.Error.ErrorContent.ToString();
			}
			else if (sender != null)
				(sender as Control).ToolTip = "";
		}

		private void txtAxlIP_Error(object sender, ValidationErrorEventArgs e)
		{
			if (e != null && (e.Action == ValidationErrorEventAction.Added))
			{
				if (e.Error != null && e.Error.ErrorContent != null)
					(sender as Control).ToolTip = e.Error.ErrorContent.ToString();
			}
			else if (sender != null)
				(sender as Control).ToolTip = "";
		}

		/// <summary>
		/// The profile must not be null, because the password lines dereference it.
		/// </summary>
		public void Load(Profile profile)
		{
			DataContext = _oProfile = profile;
			// The password boxes have no binding, so Save keeps the stored passwords only if they are shown.
			pbAppPassword.Password = profile.CUCMAppPassword;
			pbAXLPassword.Password = profile.AxlPassword;
			
		}

		#endregion

		#region Local Methods

		/// <summary>
		/// Acts only on Backspace and only after Load. The control's Tag must hold the profile
		/// property name, so a Tag of "CUCMAppUser" with text " admin" sets
		/// _oProfile["CUCMAppUser"] to "admin".
		/// </summary>
		private void UpdateSource(object sender, KeyEventArgs e)
		{
			if (_oProfile == null || e.Key != Key.Back)
				return;
			
			string strValue;
			string strProp;

			if (sender is TextBox)
			{
				strValue = (sender as TextBox).Text.Trim();
				strProp = (sender as TextBox).Tag.ToString();
			}
			else if (sender is PasswordBox)
			{
				strValue = (sender as PasswordBox).Password.Trim();
				strProp = (sender as PasswordBox).Tag.ToString();
			}
			else
			{
				// Senders other than text or password boxes are ignored.
				return;
			}

			_oProfile[strProp] = strValue;
			_oProfile.UpdateSource();
		}

		#endregion
	}
}
