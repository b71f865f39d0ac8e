/*
 * Runs a phone keypad that collects digits in a text box and, unless prompt mode is on, sends each
 * digit at once as a key press to the first selected direct call. Digits arrive three ways: button
 * clicks, text input and key-down events. Each path appends to txtDigits and, when the prompt flag
 * is false, calls PressDigit. In prompt mode digits only build up in the box, and the caller reads
 * them through Number. The action button does not enter a digit; it raises ButtonActionClicked.
 */
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Desktop.Helpers;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls
{
    /// <summary>
    /// Interaction logic for DialPad.xaml.
    /// </summary>
    public partial class DialPadControl
    {
        #region Event Handlers
        /// <summary>
        /// The button action clicked.
        /// </summary>
        public EventHandler ButtonActionClicked;

        /// <summary>
        /// The prompt.
        /// </summary>
        private bool prompt;

        #endregion

        /// <summary>
        /// Gets the number.
        /// </summary>
        public string Number
        {
            get
            {
                // Returns everything the box holds, including digits typed in prompt mode that
                // were never sent.
                return txtDigits.Text;
            }
        }

      
        public DialPadControl()
        {
            this.InitializeComponent();
            txtDigits.Focus();
        }

        /// <summary>
        /// The show prompt.
        /// </summary>
        /// <param name="enabled">
        /// The enabled.
        /// </param>
        public void ShowPrompt(bool enabled)
        {
            // When true, digits are only collected in the box. When false, each digit is also sent
            // to the selected call as soon as it is entered. Button_Click,
            // DialPadControl_TextInput and KeyDownKeyboardHandler all check this flag.
            prompt = enabled;
        }

        #region DialPad methods

        /// <summary>
        /// The button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            if (button != null)
            {
                string text = null;
                // Each digit button is matched by its Name. A name not listed here leaves text
                // null.
                switch (button.Name)
                {
                    case "BtnDigit1":
                        text = "1";
                        break;
                    case "BtnDigit2":
                        text = "2";
                        break;
                    case "BtnDigit3":
                        text = "3";
                        break;
                    case "BtnDigit4":
                        text = "4";
                        break;
                    case "BtnDigit5":
                        text = "5";
                        break;
                    case "BtnDigit6":
                        text = "6";
                        break;
                    case "BtnDigit7":
                        text = "7";
                        break;
                    case "BtnDigit8":
                        text = "8";
                        break;
                    case "BtnDigit9":
                        text = "9";
                        break;
                    case "BtnDigitStar":
                        text = "*";
                        break;
                    case "BtnDigit0":
                        text = "0";
                        break;
                    case "BtnDigiNativeHash":
                        // This key's text comes from configuration, not a fixed character, so
                        // whatever that setting holds is appended.
                        text = ApplicationConfigurationService.Current.NativeStringSeparator;
                        break;
                    case "BtnDigitHash":
                        text = "#";
                        break;

                    // The action button only raises ButtonActionClicked and leaves text null, so
                    // nothing is appended or sent below. The event is skipped when nobody has
                    // subscribed.
                    case "BtnActionDTMF":
                        if (ButtonActionClicked != null)
                        {
                            ButtonActionClicked(this, new EventArgs());
                           
                        }
                        break;
                }

                // Appending null adds nothing to the box, so the action button and unknown names
                // change nothing here.
                AddDigit(text);

                // In prompt mode the digit stays in the box only. Otherwise it is also sent; for
                // example, BtnDigit5 appends "5" and sends '5'.
                if (!prompt&& text!=null)
                {
                    // press digit immediate
                    char charToSend = Convert.ToChar(text);
                    PressDigit(charToSend);
                }

                // Set Caret in last position
                // from https://stackoverflow.com/questions/10202702/set-cursor-to-end-of-text-in-textbox
                this.txtDigits.CaretIndex = this.txtDigits.Text.Length;
                // Focus returns to the box so typing can go on after a button click.
                this.txtDigits.Focus();
            }
            
        }
        #endregion

        /// <summary>
        /// The _ dial pad_ text input.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void DialPadControl_TextInput(object sender, TextCompositionEventArgs e)
        {
            string text = e.Text;

            List<char> validKeys = new List<char>(new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '*', '#' });
            // Keeps only the twelve keypad characters, in their original order. For example, input
            // "1a#" yields "1#", and the other characters are dropped.
            string keysInText = text.Where(validKeys.Contains).Aggregate(string.Empty, (current, key) => current + key);

            AddDigit(keysInText);
            // A tone is sent only when exactly one valid character arrived. Input such as "12" is
            // appended but not sent, and an empty result appends and sends nothing.
            if (!prompt && keysInText.Length == 1)
            {
                PressDigit(Convert.ToChar(keysInText));
            }
        }

        #region Private methods

        /// <summary>
        /// The press digit.
        /// </summary>
        /// <param name="digitToSend">
        /// The digit to send.
        /// </param>
        private void PressDigit(char digitToSend)
        {
            // Tones go only to the first selected direct call. With no selected call the digit
            // stays in the box and nothing is sent.
            var directCall = EventManager.GetSelectedDirectCalls().FirstOrDefault();
            if (directCall == null)
            {
                return;
            }

                    // The call's line MAC, line number, call ID and partition name are all passed
                    // with the key.
                    CUCMCommandManager.SendKey(digitToSend,
                    directCall.Line.MAC,
                    directCall.Line.Number,
                    directCall.ID,
                    directCall.Line.PartitionName);
        }

        /// <summary>
        /// The add digit.
        /// </summary>
        /// <param name="digit">
        /// The digit.
        /// </param>
        private void AddDigit(string digit)
        {
            this.txtDigits.Text += digit;
        }

        #endregion

        private void BaseControl_Initialized(object sender, EventArgs e)
        {
            txtDigits.Focus();
        }


        private void KeyDownKeyboardHandler(KeyEventArgs e)
        {
            // Keys that KeypadKeyConverter maps to null are ignored, and the event is left
            // untouched.
            char? keyToSend = KeypadKeyConverter.GetCharFromKey(e.Key);

            if (keyToSend == null)
            {
                return;
            }

            if (prompt)
            {
                if (e.Key == Key.Return) // if this event arg is set handled it won't fire the click event
                { e.Handled = false; return;  }

                // In prompt mode no tone is sent, and valid keypad keys are marked handled.
                e.Handled = KeypadKeyConverter.IsValid(e.Key);
            }
            else
            {
                // Outside prompt mode the tone is sent at once, and the event's Handled flag is
                // not changed.
                PressDigit(Convert.ToChar(keyToSend));
            } 
        }

        private void txtDigits_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the box's KeyDown is wired: it bubbles up to the control, whose KeyDown would
            // send each tone a second time.
            KeyDownKeyboardHandler(e);
        }

        private void BaseControl_KeyDown(object sender, KeyEventArgs e)
        {
            KeyDownKeyboardHandler(e);
           
        }

        private void BaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The label shows the same configured text that BtnDigiNativeHash appends.
            labelNativeSeparator.Content = ApplicationConfigurationService.Current.NativeStringSeparator;
        }

        private void BtnBackspace_Click(object sender, RoutedEventArgs e)
        {
            // Removes one character from the end. An empty box is left as it is.
            if (txtDigits.Text.Length > 0)
            { 
                txtDigits.Text = txtDigits.Text.Substring(0, txtDigits.Text.Length - 1);   
            }
        }
    }
}
