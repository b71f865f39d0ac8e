using System;
using System.Collections.Generic;
using System.Linq;
using Sytanex.TORTEDOR.Common.Helpers;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Models.BaseEntities;

namespace Sytanex.TORTEDOR.Collections.Windows
{
    /// <summary>
    /// The line colour dialog: the line's label shown on each line colour; picking one gives it to
    /// the line and closes the dialog, which then writes it into the profile.
    /// </summary>
    public class ChangeLineColorDialogDataContext
    {
        private readonly Line _line;
        private readonly string _theme;
        private bool _isChanged;

        /// <param name="theme">The name of the theme in use, which sets the line colours.</param>
        public ChangeLineColorDialogDataContext(Line line, string textColor, string theme)
        {
            _line = line;
            TextColor = textColor;
            _theme = theme;
        }

        public event EventHandler ClosingRequest;

        /// <summary>The line's label, or its number when it has none.</summary>
        public string Label => string.IsNullOrEmpty(_line.Label) ? _line.Number : _line.Label;

        /// <summary>The colour of the monitored lines' text.</summary>
        public string TextColor { get; }

        /// <summary>The line colours of the theme, as "#RRGGBB".</summary>
        public IEnumerable<string> Colors => LineColorHelper.DefaultColors.Keys.Select(number => LineColorHelper.GetColor(number, _theme));

        public string SelectedColor
        {
            get { return _line.LineColor; }
            set
            {
                _line.LineColor = value;
                _isChanged = true;
                ClosingRequest?.Invoke(this, EventArgs.Empty);
            }
        }

        public void OnPreferencesDialogClosed(object sender, EventArgs e)
        {
            if (_isChanged)
            {
                EventManager.SaveProfileLines();
            }
        }
    }
}
