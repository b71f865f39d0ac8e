/*
 * Edits either a profile's dial rules or its directory lookup rules in one list, whose DataContext
 * is the collection being edited. Load stores the profile and fills in empty collections, and it
 * must run before ShowDialRules or ShowDirectoryRules, which choose the collection and refresh the
 * buttons. The add, edit and delete handlers copy the text boxes into a rule through
 * UpdateDialRule and report through EventManager.CustomDataChanged, keyed by the control's Tag.
 * ShowDirectoryRules keeps cloned copies so that GetDirectoryChangeState can compare against them.
 * RulesChanged, IsSaved and IsDirectoryRule are static, so every instance of this control shares
 * them.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Desktop.Controls.Options
{
    /// <summary>
    /// Interaction logic for DialRulesControl.xaml
    /// </summary>
    public partial class DialRulesControl : BaseControl
    {
        #region Private Fields

        private Services.Profiles.Profile _profile;
        /// <summary>
        /// Sent with each CustomDataChanged call; UpdateButtons can only raise it, while the edit
        /// handler resets it.
        /// </summary>
        bool _controlStatus;

        /// <summary>
        /// Set to true by add and delete and never cleared here.
        /// </summary>
        public static bool RulesChanged;

        static bool IsSaved;
        /// <summary>
        /// True while lstRules shows DirectoryLookupRules; GetDirectoryChangeState and the edit
        /// handler read it.
        /// </summary>
        static bool IsDirectoryRule;
        EventsArgs.Events.CustomDataChangedEventArg customDataChangedEvent;
        EventsArgs.Events.ConfigurationChangedEventArg configurationChangedEvent;
        /// <summary>
        /// Clones taken when directory rules are shown, used as the baseline for
        /// GetDirectoryChangeState.
        /// </summary>
        private ObservableCollection<Models.Entities.DialRule> _directoryRules;
        #endregion

        #region Constructor



        public DialRulesControl()
        {
            InitializeComponent();
        }

        #endregion


        #region Private Properties

        /// <summary>
        /// Returns whichever collection is currently bound, not necessarily profile.DialRules.
        /// </summary>
        private ObservableCollection<Models.Entities.DialRule> DialRules
        {
            get
            {
                if (lstRules != null)
                {
                    return (ObservableCollection<Models.Entities.DialRule>)lstRules.DataContext;
                }
                return null;
            }
        }

        #endregion
        #region public methods


        /// <summary>
        /// Method to check whether the rule is modified.
        /// </summary>
        /// <returns></returns>
        public bool GetDirectoryChangeState()
        {
            // Dial rules are never reported here; only the directory rules have a baseline.
            if (!IsDirectoryRule)
                return false;
            ObservableCollection<Models.Entities.DialRule> rules = this.lstRules.DataContext as ObservableCollection<Models.Entities.DialRule>;
            if (rules == null)
                return false;
            else
            {
                if (rules.Count != this._directoryRules.Count)
                    return true;
                else
                {
                    for (int i = 0; i < rules.Count; i++)
                    {
                        // Compares position by position with DialRule.Equals, so order matters: if
                        // two rules that are unequal swap places, this returns true even though
                        // the counts match.
                        if (!rules[i].Equals(this._directoryRules[i]))
                            return true;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// A null profile is ignored and leaves any earlier profile in place; the other methods
        /// dereference _profile, so Load must have set it first.
        /// </summary>
        public void Load(Services.Profiles.Profile profile)
        {
            if (profile == null)
                return;
            else
            {
                if (profile.DialRules == null)
                    profile.DialRules = new ObservableCollection<Models.Entities.DialRule>();
                if (profile.DirectoryLookupRules == null)
                    profile.DirectoryLookupRules = new ObservableCollection<Models.Entities.DialRule>();

            }
            this._profile = profile;
        }


        public void ShowDialRules()
        {
            lstRules.DataContext = this._profile.DialRules;
            IsDirectoryRule = false;
            UpdateButtons();
        }

        public void ShowDirectoryRules()
        {
            lstRules.DataContext = this._profile.DirectoryLookupRules;
            IsDirectoryRule = true;
            // The copies are clones because UpdateDialRule changes the selected rule in place;
            // without them, the baseline would change along with the list.
            _directoryRules = new ObservableCollection<Models.Entities.DialRule>();
            foreach (Models.Entities.DialRule rule in _profile.DirectoryLookupRules)
            {
                _directoryRules.Add(rule.Clone() as Models.Entities.DialRule);
            }
            UpdateButtons();
        }



        public void UpdateButtons()
        {
            // Clearing IsSaved here means it stays true only until the next selection or text
            // change.
            IsSaved = false;
            if (this._profile.SyncDialRulesWithCUCM)
            {
                this.btnAdd.IsEnabled = false;
                this.btnEdit.IsEnabled = false;
                this.btnDelete.IsEnabled = false;
            }
            else
            {
                // Name, number of digits and digits removed must all be non-empty before a rule
                // can be added; prefix, applied prefix and ignored character may be blank.
                this.btnAdd.IsEnabled = !txtName.Text.Equals(string.Empty) && !txtNumberOfDigits.Text.Equals(string.Empty) && !txtDigitsRemoved.Text.Equals(string.Empty);
                bool enableUpDownButton = this.lstRules.SelectedItems.Count > 0;
                this.btnDelete.IsEnabled = enableUpDownButton;
                this.btnEdit.IsEnabled = enableUpDownButton;
                // Once true, the flag stays true through later calls, even after the selection is
                // cleared.
                _controlStatus = _controlStatus == true || enableUpDownButton;
                // Tag must be set, because its string identifies this control to listeners.
                EventManagers.Classes.EventManager.CustomDataChanged(this.Tag.ToString(), _controlStatus);
            }
        }


        /// <summary>
        /// For an edit, the selected rule itself is overwritten and returned, not a copy; a fresh
        /// rule is used only when nothing is selected.
        /// </summary>
        private Models.Entities.DialRule UpdateDialRule(bool isNew)
        {
            Models.Entities.DialRule selectedRule;
            if (isNew)
                selectedRule = new Models.Entities.DialRule();
            else
                selectedRule = lstRules != null && lstRules.SelectedItem != null ? lstRules.SelectedItem as Models.Entities.DialRule : new Models.Entities.DialRule();

            if (selectedRule != null)
            {
                selectedRule.Name = txtName.Text;
                selectedRule.Prefix = txtPrefix.Text;
                selectedRule.NumberOfDigits = txtNumberOfDigits.Text;
                // Convert.ToInt32 throws on non-numeric text, so callers run IsNumeric first.
                selectedRule.DigitsToRemove = Convert.ToInt32(txtDigitsRemoved.Text);
                selectedRule.AppliedPrefix = txtAppliedPrefix.Text;
                selectedRule.IgnoredChar = txtIgnoreChar.Text;
                // A null (indeterminate) checkbox leaves the rule's existing flag unchanged.
                if (chkRemoveNonDigits.IsChecked != null)
                    selectedRule.RemoveNonDigits = chkRemoveNonDigits.IsChecked.GetValueOrDefault();
                if (chkApplyAfterNonDigits.IsChecked != null)
                    selectedRule.ApplyAfterNonDigits = chkApplyAfterNonDigits.IsChecked.GetValueOrDefault();
                return selectedRule;
            }
            return null;
        }

        private void BtnAddClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsNumeric())
                return;
            var ruleList = (ObservableCollection<Models.Entities.DialRule>)lstRules.DataContext;
            // The new rule is appended at the end and then selected, which refills the editors
            // through LstRulesSelectionChanged.
            ruleList.Add(UpdateDialRule(true));

            if (ruleList.Count > 0)
                lstRules.SelectedIndex = ruleList.Count - 1;

            RulesChanged = true;
            _controlStatus = true;
            EventManagers.Classes.EventManager.CustomDataChanged(this.Tag.ToString(), _controlStatus);


        }

        private void BtnEditClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!IsNumeric())
                return;
            // Set before the checks below, so it is true even when nothing gets edited.
            IsSaved = true;
            if (DialRules == null) return;

            if (lstRules == null) return;
            if (lstRules.SelectedIndex < 0)
            {
                _controlStatus = false;
                EventManagers.Classes.EventManager.CustomDataChanged(this.Tag.ToString(), false);
                return;
            }
            var index = lstRules.SelectedIndex;
            // Assigning the modified rule back to its own index raises a replace notification so
            // the list refreshes; the saved index is then reapplied.
            DialRules[lstRules.SelectedIndex] = UpdateDialRule(false);

            var ruleList = (ObservableCollection<Models.Entities.DialRule>)lstRules.DataContext;

            if (ruleList != null && ruleList.Count > 0)
            {
                lstRules.SelectedIndex = index;
            }

            // For dial rules the status is reported as false; directory rules go on to report
            // true.
            _controlStatus = false;
            EventManagers.Classes.EventManager.CustomDataChanged(this.Tag.ToString(), _controlStatus);

            if (!IsDirectoryRule)
                return;
            _controlStatus = true;
            EventManagers.Classes.EventManager.CustomDataChanged(this.Tag.ToString(), true);
        }

        /// <summary>
        /// On failure, the localized invalid-value text is put into the box, which is then focused
        /// and fully selected so that the next keystroke replaces it.
        /// </summary>
        private bool IsNumeric()
        {
            if (this.txtDigitsRemoved != null)
            {
                int numeric;
                if (!int.TryParse(this.txtDigitsRemoved.Text, out numeric))
                {
                    this.txtDigitsRemoved.Text = LanguageService.Current.DialRulesControlTextInvalidvalue;
                    this.txtDigitsRemoved.Focus();
                    this.txtDigitsRemoved.SelectAll();
                    return false;
                }
            }
            return true;
        }




        private void BtnDeleteClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (lstRules != null)
            {
                ObservableCollection<Models.Entities.DialRule> ruleList = lstRules.DataContext as ObservableCollection<Models.Entities.DialRule>;

                // With no selection, Remove(null) removes nothing, yet the change flags below are
                // still set.
                if (ruleList != null) ruleList.Remove(lstRules.SelectedItem as Models.Entities.DialRule);
            }
            RulesChanged = true;
            _controlStatus = true;
            EventManagers.Classes.EventManager.CustomDataChanged(this.Tag.ToString(), _controlStatus);
        }

        private void LstRulesSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Clears any earlier status message from the evaluate button.
            this.lblValuateStatus.Text = "";

            var rule = lstRules.SelectedItem as Models.Entities.DialRule;
            if (rule == null) return;
            txtName.Text = rule.Name;
            txtPrefix.Text = rule.Prefix;
            txtDigitsRemoved.Text = Convert.ToString(rule.DigitsToRemove);
            txtNumberOfDigits.Text = rule.NumberOfDigits;
            txtAppliedPrefix.Text = rule.AppliedPrefix;
            chkRemoveNonDigits.IsChecked = rule.RemoveNonDigits;
            chkApplyAfterNonDigits.IsChecked = rule.ApplyAfterNonDigits;
            txtIgnoreChar.Text = rule.IgnoredChar;
            int digitsToRemove;
            if (!int.TryParse(txtDigitsRemoved.Text, out digitsToRemove))
            {
                txtDigitsRemoved.Text = string.Empty;
            }
            UpdateButtons();
        }

        private void TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateButtons();
        }
        /// <summary>
        /// Applies the stored selected rule, not any unsaved text-box edits, to the sample number.
        /// </summary>
        private void BtnValuateClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.lstRules != null)
            {
                if (lstRules.SelectedIndex < 0)
                {
                    this.lblValuateStatus.Text = LanguageService.Current.DialRulesControlTextSelectRule;
                    return;
                }
                else
                {
                    var selectedRule = lstRules.SelectedItem as Models.Entities.DialRule;
                    if (string.IsNullOrEmpty(txtSampleNumber.Text))
                    {
                        lblValuateStatus.Text = LanguageService.Current.DialRulesControlTextEnterSampleNumber;
                        return;
                    }
                    if (selectedRule != null)
                        txtOutputNumber.Text = selectedRule.TransformNumber(txtSampleNumber.Text);
                    else
                        this.lblValuateStatus.Text = LanguageService.Current.DialRulesControlTextSelectRule;
                }

            }
        }
        private void DialRuleMenuItemUpClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ObservableCollection<Models.Entities.DialRule> ruleList = (ObservableCollection<Models.Entities.DialRule>)lstRules.DataContext;
            // At index 0 or with no selection (-1), nothing moves.
            if (lstRules.SelectedIndex > 0)
                ruleList.Move(lstRules.SelectedIndex, lstRules.SelectedIndex - 1);
        }

        private void DialRuleMenuItemUpDownClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ObservableCollection<Models.Entities.DialRule> ruleList = (ObservableCollection<Models.Entities.DialRule>)lstRules.DataContext;
            // The last item, or no selection, leaves the order unchanged.
            if (lstRules.SelectedIndex >= 0 && lstRules.SelectedIndex < ruleList.Count - 1)
                ruleList.Move(lstRules.SelectedIndex, lstRules.SelectedIndex + 1);
        }

        /// <summary>
        /// When focus leaves, non-integer text is replaced with the invalid-value message. For
        /// example, "abc" becomes that message, and the got-focus handler clears it again.
        /// </summary>
        private void txtDigitsRemoved_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            int n;
            var isNumeric = int.TryParse(((TextBox)sender).Text, out n);
            if (!isNumeric)
                this.txtDigitsRemoved.Text = LanguageService.Current.DialRulesControlTextInvalidvalue;
        }

        /// <summary>
        /// Clears any non-integer text, including the invalid-value message, so the user starts
        /// from an empty box.
        /// </summary>
        private void txtDigitsRemoved_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                int numeric;
                if (!int.TryParse(textBox.Text, out numeric))
                    textBox.Text = "";
            }
        }

        #endregion


    }
}
