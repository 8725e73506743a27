/*
 * Describes one device key: its display name, the name used on the device side, and the keyboard
 * shortcut bound to it. The constructor also builds a tooltip string from these values, just once.
 * KeyManager creates these entries, reads the shortcut fields when it matches keystrokes, and
 * shows Tips as an element's tooltip.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace Virtual_Console.Model
{
    public class KeyDescription
    {
        /// <summary>
        /// Tips is computed only here. Later changes to Name or to the shortcut properties do not
        /// update it, so any other text must be assigned to Tips directly, as KeyManager does for
        /// the sign key.
        /// </summary>
        public KeyDescription(string name, string deviceKey, System.Windows.Input.Key shortCutKey, ModifierKeys keyModifer = ModifierKeys.None)
        {
            DeviceKey = deviceKey;
            Name = name;
            Shortcut_ModiferKey = keyModifer;
            Shortcut_Key = shortCutKey;

            // The tip is the name, a line break, the shortcut label, then an optional modifier
            // prefix and the key's display name. Example: name "Sine" with Alt and Key.S gives
            // name + newline + label + "Alt+S".
            Tips = Name + "\n" + Virtual_Console.Properties.Resources.STR_KEY_NAME_SHORTCUT;
            if (Shortcut_ModiferKey != ModifierKeys.None)
            {
                // ModifierKeys is a flags enum, so a combined mask such as Alt with Control prints
                // as "Alt, Control" before the plus sign.
                Tips += Shortcut_ModiferKey.ToString() + "+";
            }
            // Starts as the enum name (e.g. "F5" or "M") and is replaced below only for the keys
            // listed with an assignment.
            string keyName = Shortcut_Key.ToString();
            string str_Key_Num = Virtual_Console.Properties.Resources.STR_KEY_NAME_NUM;
            switch (Shortcut_Key)
            {
                case System.Windows.Input.Key.D1:
                    keyName = "1";
                    break;
                case System.Windows.Input.Key.D2:
                    keyName = "2";
                    break;
                case System.Windows.Input.Key.D3:
                    keyName = "3";
                    break;
                case System.Windows.Input.Key.D4:
                    keyName = "4";
                    break;
                case System.Windows.Input.Key.D5:
                    keyName = "5";
                    break;
                case System.Windows.Input.Key.D6:
                    keyName = "6";
                    break;
                // D0 keeps its enum name "D0"; only D1 to D6 are shortened to bare digits.
                case System.Windows.Input.Key.D0:
                    break;
                case System.Windows.Input.Key.Return:
                    keyName = "Enter";
                    break;
                case System.Windows.Input.Key.Up:
                    keyName = "↑";
                    break;
                case System.Windows.Input.Key.Down:
                    keyName = "↓";
                    break;
                // Left also names Back because KeyManager.AnalyseKeyBoardInput routes the
                // Backspace key to the Left device key.
                case System.Windows.Input.Key.Left:
                    keyName = "←/Back";
                    break;
                case System.Windows.Input.Key.Right:
                    keyName = "→";
                    break;
                // Numeric-pad keys get the keypad prefix from the resources, which tells them
                // apart from the top-row digits shown as bare numbers above.
                case System.Windows.Input.Key.NumPad0:
                    keyName = str_Key_Num + "0";
                    break;
                case System.Windows.Input.Key.NumPad1:
                    keyName = str_Key_Num + "1";
                    break;
                case System.Windows.Input.Key.NumPad2:
                    keyName = str_Key_Num + "2";
                    break;
                case System.Windows.Input.Key.NumPad3:
                    keyName = str_Key_Num + "3";
                    break;
                case System.Windows.Input.Key.NumPad4:
                    keyName = str_Key_Num + "4";
                    break;
                case System.Windows.Input.Key.NumPad5:
                    keyName = str_Key_Num + "5";
                    break;
                case System.Windows.Input.Key.NumPad6:
                    keyName = str_Key_Num + "6";
                    break;
                case System.Windows.Input.Key.NumPad7:
                    keyName = str_Key_Num + "7";
                    break;
                case System.Windows.Input.Key.NumPad8:
                    keyName = str_Key_Num + "8";
                    break;
                case System.Windows.Input.Key.NumPad9:
                    keyName = str_Key_Num + "9";
                    break;
                // Decimal shows the dot wrapped in quotation marks after the keypad prefix.
                case System.Windows.Input.Key.Decimal:
                    keyName = str_Key_Num + "\".\"";
                    break;
                case System.Windows.Input.Key.Add:
                    keyName = str_Key_Num + "+";
                    break;
                case System.Windows.Input.Key.Subtract:
                    keyName = str_Key_Num + "-";
                    break;
                // These cases and the default keep the enum name unchanged.
                case System.Windows.Input.Key.Select:
                    break;
                case System.Windows.Input.Key.Separator:
                    break;
                case System.Windows.Input.Key.Multiply:
                    break;
                case System.Windows.Input.Key.Print:
                    break;
                case System.Windows.Input.Key.Execute:
                    break;
                case System.Windows.Input.Key.Snapshot:
                    break;
                case System.Windows.Input.Key.Insert:
                    break;
                case System.Windows.Input.Key.Delete:
                    break;
                case System.Windows.Input.Key.Help:
                    break;
                default:
                    break;
            }
            Tips += keyName;
        }
        /// <summary>
        /// Name of the device Key
        /// </summary>
        public string DeviceKey { get; set; }
        /// <summary>
        /// Shown first in Tips; KeyManager passes either a resource string or a literal.
        /// </summary>
        public string Name { get; set; }
        public string Tips { get; set; }
        public System.Windows.Input.ModifierKeys Shortcut_ModiferKey { get; set; }
        public System.Windows.Input.Key Shortcut_Key { get; set; }
    }
}
