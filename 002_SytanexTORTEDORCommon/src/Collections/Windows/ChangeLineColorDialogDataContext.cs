using System;
using System.Collections.Generic;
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
        private bool _isChanged;

        public ChangeLineColorDialogDataContext(Line line, string textColor)
        {
            _line = line;
            TextColor = textColor;
        }

        public event EventHandler ClosingRequest;

        /// <summary>The line's label, or its number when it has none.</summary>
        public string Label => string.IsNullOrEmpty(_line.Label) ? _line.Number : _line.Label;

        /// <summary>The colour of the monitored lines' text.</summary>
        public string TextColor { get; }

        /// <summary>The line colours, as "#RRGGBB".</summary>
        public IEnumerable<string> Colors => LineColorHelper.DefaultColors.Values;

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
