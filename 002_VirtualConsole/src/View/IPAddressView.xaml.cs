using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Virtual_Console.View
{
    /// <summary>
    /// Interaction logic for IPAddressView.xaml
    /// </summary>
    public partial class IPAddressView : UserControl
    {
        public IPAddressView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is event handler when content of field1 changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void field1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // True means the part was finished by this change, so focus moves on and the next
            // part's text is selected for overwriting.
            if (TextChangedHandler(sender, e))
            {
                // Locate Textbox2 after click '.' or textbox1 is full
                field2.Focus();
                // Select all text that has been contained by textbox2 when it gains focus
                field2.SelectAll();
            }
        }

        private void field2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextChangedHandler(sender, e))
            {
                field3.Focus();
                field3.SelectAll();
            }
        }

        private void field3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextChangedHandler(sender, e))
            {
                field4.Focus();
                field4.SelectAll();
            }
        }

        private void field4_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The last part has nowhere to move, so the result is ignored.
            TextChangedHandler(sender, e);
        }

        /// <summary>
        /// This is event handler when input the arrow key in field1.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void field1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The first part has no previous box and the last part has no next box, so the arrows
            // do not wrap around.
            SwitchTextBox(null, field1, field2, e);
        }

        private void field2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            SwitchTextBox(field1, field2, field3, e);
        }

        private void field3_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            SwitchTextBox(field2, field3, field4, e);
        }

        private void field4_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            SwitchTextBox(field3, field4, null, e);
        }

        /// <summary>
        /// Whether the text input by user is valid 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool TextChangedHandler(object sender, TextChangedEventArgs e)
        {
            // Get the textbox which raised the event
            TextBox cur = sender as TextBox;

            // Get all changes in an array
            TextChange[] list = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(list, 0);

            // Get the text before it is validated
            string lastStr = cur.Text;
            // Only the first change is examined, and only when it added characters. Deletions skip
            // validation entirely and never move focus, so clearing a field leaves it empty. A
            // typed '.' finishes the part; otherwise the length counts after validation, so a
            // removed letter does not.
            if (list[0].AddedLength > 0)
            {
                TextValidate(cur, list[0]);
                if (IsTextBoxLostFocus(lastStr.EndsWith(".") ? lastStr : cur.Text))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Validate the text input
        /// </summary>
        /// <param name="tb"></param>
        /// <param name="change"></param>
        private void TextValidate(TextBox tb, TextChange change)
        {
            ushort index = 0;

            // Remove the added characters if the text is invalid
            if (!UInt16.TryParse(tb.Text, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out index))
            {
                // Parsing fails on any non-digit, including a space or sign, or on values above
                // 65535, so the inserted characters are removed and the caret is put where they
                // were. For example, "12." becomes "12". Assigning Text raises TextChanged again,
                // and the new text is validated once more.
                tb.Text = tb.Text.Remove(change.Offset, change.AddedLength);
                tb.Select(change.Offset, 0);
            }

            // Modify the content of textbox
            if (string.IsNullOrEmpty(tb.Text))
            {
                // After a failed parse, index stays 0, so only this branch or neither applies. For
                // example, letters pasted into an empty field leave "0".
                tb.Text = "0";
            }
            else if (index > 255)
            {
                // Values that parse but exceed a byte are clamped. For example, "300" becomes
                // "255".
                tb.Text = "255";
            }
        }

        /// <summary>
        /// Whether current text input is finished
        /// </summary>
        /// <param name="inputString"></param>
        /// <returns></returns>
        private bool IsTextBoxLostFocus(string inputString)
        {
            // A part counts as finished when it ends with '.' or has reached three characters.
            if ((inputString.Length > 0 && inputString[inputString.Length - 1].Equals('.'))
                || inputString.Length >= 3)
                return true;
            return false;
        }

        /// <summary>
        /// if textbox1 is full，locate Textbox2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void TextCompositionEventHandler(object sender, TextCompositionEventArgs e)
        {
            // This moves to field2 once field1 holds three characters, without selecting field2's
            // text.
            if (field1.GetLineLength(0) >= 3)
            {
                field2.Focus();
            }
        }

        /// <summary>
        /// This is push keys switch textbox
        /// </summary>
        /// <param name="lastBox"></param>The textbox which locate location before current textbox
        /// <param name="curBox"></param> Current textbox
        /// <param name="nextBox"></param> The textbox after current textbox
        /// <param name="e"></param>
        private void SwitchTextBox(TextBox lastBox, TextBox curBox, TextBox nextBox, KeyEventArgs e)
        {
            if (curBox == null)
                return;

            // Condition 1: When current textbox input is finished and its text is not all selected,
            //              nextBox is not empty, and the key is not an arrow key, Backspace or Delete
            if (IsTextBoxLostFocus(curBox.Text)
                && curBox.SelectionLength != curBox.Text.Length && nextBox != null
                && e.Key != Key.Right && e.Key != Key.Left && e.Key != Key.Up && e.Key != Key.Down
                && e.Key != Key.Back && e.Key != Key.Delete)
            {
                nextBox.Focus();
                nextBox.SelectAll();
                e.Handled = true;
                return;
            }

            // Condition 2: When current textbox has text but no selection. Text or cursor is on the right.nextBox is not empty. Key is right.
            if (curBox.SelectionLength == curBox.Text.Length || curBox.CaretIndex == curBox.Text.Length)
            {
                // Right moves on only when the caret is at the end of the text or everything is
                // selected. Otherwise the caret moves normally within the part.
                if (e.Key == Key.Right && nextBox != null)
                {
                    nextBox.Focus();
                    nextBox.SelectAll();
                    e.Handled = true;
                    return;
                }
            }

            // Condition 3: When current textbox has text but no selection. Text or cursor is on the left. lastBox is not empty. Key is left.
            if (curBox.SelectionLength == curBox.Text.Length || curBox.CaretIndex == 0)
            {

                // Left goes back only from the start of the text or when everything is selected.
                if (e.Key == Key.Left && lastBox != null)
                {
                    lastBox.Focus();
                    lastBox.SelectAll();
                    e.Handled = true;
                }
            }
        }


    }
}
