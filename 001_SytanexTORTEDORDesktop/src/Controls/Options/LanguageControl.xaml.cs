/*
 * Option screen that offers the languages returned by LanguageItem.GetLanguages and holds the
 * selected language code, which starts as LanguageEn.
 */
using Sytanex.TORTEDOR.Models.Entities;
using System.Collections.Generic;

namespace Sytanex.TORTEDOR.Desktop.Controls.Options
{
    /// <summary>
    /// Interaction logic for LanguageControl.xaml
    /// </summary>
    public partial class LanguageControl : BaseControl
    {
        #region Properties
        private List<LanguageItem> _languageItems;
        private string _selectedLanguage;
        public List<LanguageItem> LanguageItems
        {
            get { return _languageItems; }
            set { _languageItems = value; }
        }
        public string SelectedLanguage
        {
            get { return _selectedLanguage; }
            set { _selectedLanguage = value; }
        }
        #endregion

        #region Constructors
        public LanguageControl()
        {
            // Both values are set before InitializeComponent, so they already hold data while the
            // XAML is being loaded.
            LanguageItems = LanguageItem.GetLanguages();
            SelectedLanguage = Services.Language.LanguageFile.LanguageEn;
            InitializeComponent();
        }
        #endregion
    }
}
