/*
 * Builds one static table from SGKey values to KeyDescription entries for the connected device
 * family, then translates keyboard events and tooltip requests through it. CreateMaps must run
 * first. It resets both dictionaries, lets a group-specific builder fill the device-name table and
 * add its own entries, and then registers the keys that both groups share. AddKey joins the two
 * tables and silently skips a key the device-name table lacks or one that is already registered.
 * AnalyseKeyBoardInput and SetToolTip then only read KeyMaps; all state is static and shared by
 * every caller.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using uci;

namespace Virtual_Console.Model
{
    /// <summary>
    /// All members are static, and the class is abstract, so it is never instantiated.
    /// </summary>
    public abstract class KeyManager
    {
        /// <summary>
        /// Null until the first CreateMaps call, and AnalyseKeyBoardInput enumerates it without a
        /// null check.
        /// </summary>
        private static Dictionary<SGKey, KeyDescription> _KeyMaps;
        /// <summary>
        /// Device-side key names that AddKey copies into KeyDescription.DeviceKey; an entry must
        /// exist here before AddKey is called for that key.
        /// </summary>
        private static Dictionary<SGKey, string> _DevKeyMaps;
        public static Dictionary<SGKey, KeyDescription> KeyMaps
        {
            get { return KeyManager._KeyMaps; }
            set { KeyManager._KeyMaps = value; }
        }
        /// <summary>
        /// Each call replaces both tables, so entries from a previously selected device do not
        /// remain. The name must compare equal to one of the listed AppSetting.DevNames values.
        /// </summary>
        public static void CreateMaps(string deviceName)
        {
            KeyMaps = new Dictionary<SGKey, KeyDescription>();
            _DevKeyMaps = new Dictionary<SGKey, string>();
            if (deviceName.CompareTo(AppSetting.DevNames.SG_UTG2062A) == 0 ||
                deviceName.CompareTo(AppSetting.DevNames.SG_UTG2025A) == 0 ||
                deviceName.CompareTo(AppSetting.DevNames.SG_UTG1000A) == 0 ||
                deviceName.CompareTo(AppSetting.DevNames.SG_UTG6000B) == 0 ||
                deviceName.CompareTo(AppSetting.DevNames.SG_UTG1000L) == 0 ||
                deviceName.CompareTo(AppSetting.DevNames.SG_UTG2025A_NEW) == 0 ||
                deviceName.CompareTo(AppSetting.DevNames.SG_UTG2122A) == 0 ||
                deviceName.CompareTo(AppSetting.DevNames.SG_UTG2000B) == 0)
            {
                // The builder fills _DevKeyMaps first, and the common AddKey calls below depend on
                // those entries.
                CreateKeyMaps_UTG2062A();
            }
            else if (deviceName.CompareTo(AppSetting.DevNames.SG_UTG4162A) == 0 ||
                    deviceName.CompareTo(AppSetting.DevNames.SG_UTG4122A) == 0 ||
                    deviceName.CompareTo(AppSetting.DevNames.SG_UTG4102A) == 0 ||
                    deviceName.CompareTo(AppSetting.DevNames.SG_UTG4082A) == 0 ||
                    deviceName.CompareTo(AppSetting.DevNames.SG_UTG4000A) == 0)
            {
                CreateKeyMaps_UTG4162A();
            }
            else
            {
                // For an unknown device both tables stay empty rather than null.
                // AnalyseKeyBoardInput then returns None except for the hard-coded Add, Subtract
                // and Back cases.
                MessageBox.Show("不支持的机型!");
                return;
            }
            // These keys are common to both groups. Because AddKey ignores duplicates, any SGKey
            // that a group builder already registered keeps the builder's entry.
            string str_Key_Fun = Virtual_Console.Properties.Resources.STR_KEY_NAME_FUN;
            AddKey(SGKey.F1, str_Key_Fun + "1", System.Windows.Input.Key.F1, ModifierKeys.None);
            AddKey(SGKey.F2, str_Key_Fun + "2", System.Windows.Input.Key.F2, ModifierKeys.None);
            AddKey(SGKey.F3, str_Key_Fun + "3", System.Windows.Input.Key.F3, ModifierKeys.None);
            AddKey(SGKey.F4, str_Key_Fun + "4", System.Windows.Input.Key.F4, ModifierKeys.None);
            AddKey(SGKey.F5, str_Key_Fun + "5", System.Windows.Input.Key.F5, ModifierKeys.None);
            AddKey(SGKey.F6, str_Key_Fun + "6", System.Windows.Input.Key.F6, ModifierKeys.None);
            


            string str_Key_Num = Virtual_Console.Properties.Resources.STR_KEY_NAME_NUM;
            AddKey(SGKey.Num0, str_Key_Num + "0", System.Windows.Input.Key.NumPad0, ModifierKeys.None);
            AddKey(SGKey.Num1, str_Key_Num + "1", System.Windows.Input.Key.NumPad1, ModifierKeys.None);
            AddKey(SGKey.Num2, str_Key_Num + "2", System.Windows.Input.Key.NumPad2, ModifierKeys.None);
            AddKey(SGKey.Num3, str_Key_Num + "3", System.Windows.Input.Key.NumPad3, ModifierKeys.None);
            AddKey(SGKey.Num4, str_Key_Num + "4", System.Windows.Input.Key.NumPad4, ModifierKeys.None);
            AddKey(SGKey.Num5, str_Key_Num + "5", System.Windows.Input.Key.NumPad5, ModifierKeys.None);
            AddKey(SGKey.Num6, str_Key_Num + "6", System.Windows.Input.Key.NumPad6, ModifierKeys.None);
            AddKey(SGKey.Num7, str_Key_Num + "7", System.Windows.Input.Key.NumPad7, ModifierKeys.None);
            AddKey(SGKey.Num8, str_Key_Num + "8", System.Windows.Input.Key.NumPad8, ModifierKeys.None);
            AddKey(SGKey.Num9, str_Key_Num + "9", System.Windows.Input.Key.NumPad9, ModifierKeys.None);
            // The sign key is bound to keypad Add. AnalyseKeyBoardInput also sends keypad Subtract
            // to it.
            AddKey(SGKey.NumSign, str_Key_Num + "+/-", System.Windows.Input.Key.Add, ModifierKeys.None);
            AddKey(SGKey.NumDot, str_Key_Num + ".", System.Windows.Input.Key.Decimal, ModifierKeys.None);

            // Top-row 1 and 2 select channels without a modifier; the first group also maps Alt
            // plus the same digits to auxiliary functions.
            AddKey(SGKey.CH1, Virtual_Console.Properties.Resources.STR_KEY_NAME_CH1_BTN, System.Windows.Input.Key.D1, ModifierKeys.None);
            AddKey(SGKey.CH2, Virtual_Console.Properties.Resources.STR_KEY_NAME_CH2_BTN, System.Windows.Input.Key.D2, ModifierKeys.None);
            string str_Key_Arrow = Virtual_Console.Properties.Resources.STR_KEY_NAME_ARROW_KEY;
            AddKey(SGKey.Up, str_Key_Arrow + Virtual_Console.Properties.Resources.STR_KEY_NAME_UP, System.Windows.Input.Key.Up, ModifierKeys.None);
            AddKey(SGKey.Down, str_Key_Arrow + Virtual_Console.Properties.Resources.STR_KEY_NAME_DOWN, System.Windows.Input.Key.Down, ModifierKeys.None);
            AddKey(SGKey.Left, str_Key_Arrow + Virtual_Console.Properties.Resources.STR_KEY_NAME_LEFT, System.Windows.Input.Key.Left, ModifierKeys.None);
            AddKey(SGKey.Right, str_Key_Arrow + Virtual_Console.Properties.Resources.STR_KEY_NAME_RIGHT, System.Windows.Input.Key.Right, ModifierKeys.None);
            AddKey(SGKey.Enter, Virtual_Console.Properties.Resources.STR_KEY_NAME_ENTER, System.Windows.Input.Key.Return, ModifierKeys.None);
            AddKey(SGKey.Trigger, Virtual_Console.Properties.Resources.STR_KEY_NAME_SETING_TRIGGER, System.Windows.Input.Key.T, ModifierKeys.None);
            // Alt+F4 maps to Power, while plain F4 stays the F4 key, because matching compares
            // modifiers exactly.
            AddKey(SGKey.Power, Virtual_Console.Properties.Resources.STR_KEY_NAME_EXIT_APP, System.Windows.Input.Key.F4, ModifierKeys.Alt);

            // Assigning through the indexer replaces the whole tooltip and drops the shortcut
            // text. It would throw if NumSign were absent; it is present because both device-name
            // tables define it.
            KeyMaps[SGKey.NumSign].Tips = Virtual_Console.Properties.Resources.STR_KEY_NAME_SIGN;

            // 功能菜单键
            KeyMaps.Add(SGKey.More, new KeyDescription(Virtual_Console.Properties.Resources.STR_KEY_NAME_MORE, "", System.Windows.Input.Key.B, ModifierKeys.None));

        }
        /// <summary>
        /// Device-side names for the first group. Up and Down are sent as "FKNL" and "FKNR", the
        /// reverse of the second group's table.
        /// </summary>
        private static void CreateDevKeyMaps_2062A()
        {
            //绑定内核CGI使用的按键名和内核使用的按键名
            _DevKeyMaps.Add(SGKey.F1, "F1");
            _DevKeyMaps.Add(SGKey.F2, "F2");
            _DevKeyMaps.Add(SGKey.F3, "F3");
            _DevKeyMaps.Add(SGKey.F4, "F4");
            _DevKeyMaps.Add(SGKey.F5, "F5");
            _DevKeyMaps.Add(SGKey.F6, "F6");

            _DevKeyMaps.Add(SGKey.Num0, "0");
            _DevKeyMaps.Add(SGKey.Num1, "1");
            _DevKeyMaps.Add(SGKey.Num2, "2");
            _DevKeyMaps.Add(SGKey.Num3, "3");
            _DevKeyMaps.Add(SGKey.Num4, "4");
            _DevKeyMaps.Add(SGKey.Num5, "5");
            _DevKeyMaps.Add(SGKey.Num6, "6");
            _DevKeyMaps.Add(SGKey.Num7, "7");
            _DevKeyMaps.Add(SGKey.Num8, "8");
            _DevKeyMaps.Add(SGKey.Num9, "9");

            _DevKeyMaps.Add(SGKey.NumSign, "SIGN");
            _DevKeyMaps.Add(SGKey.NumDot, ".");

            _DevKeyMaps.Add(SGKey.CH1, "C1");
            _DevKeyMaps.Add(SGKey.CH2, "C2");
            _DevKeyMaps.Add(SGKey.Up, "FKNL");
            _DevKeyMaps.Add(SGKey.Down, "FKNR");
            _DevKeyMaps.Add(SGKey.Left, "L");
            _DevKeyMaps.Add(SGKey.Right, "R");
            _DevKeyMaps.Add(SGKey.Enter, "FKN");
            _DevKeyMaps.Add(SGKey.Trigger, "TG");
            _DevKeyMaps.Add(SGKey.Power, "POWER");

        }
        /// <summary>
        /// Menu, Utility and the six auxiliary keys are added with KeyMaps.Add and literal device
        /// names, bypassing _DevKeyMaps and AddKey. Because of that, a duplicate SGKey here would
        /// throw instead of being skipped.
        /// </summary>
        private static void CreateKeyMaps_UTG2062A()
        {
            CreateDevKeyMaps_2062A();
            //添加2062A设备需要的控制按钮
            KeyMaps.Add(SGKey.Menu, new KeyDescription(Virtual_Console.Properties.Resources.STR_KEY_NAME_MENU, "MENU", System.Windows.Input.Key.M, ModifierKeys.None));
            KeyMaps.Add(SGKey.Utility, new KeyDescription(Virtual_Console.Properties.Resources.STR_KEY_NAME_SYS_SETTING, "util", System.Windows.Input.Key.U, ModifierKeys.None));
            string str_Key_AuxFun = Virtual_Console.Properties.Resources.STR_KEY_NAME_AUX_FUN;
            // Alt plus a top-row digit gives the auxiliary keys, e.g. Alt+1 gives AuxF1 with
            // device name "AF1".
            KeyMaps.Add(SGKey.AuxF1, new KeyDescription(str_Key_AuxFun + "1", "AF1", System.Windows.Input.Key.D1, ModifierKeys.Alt));
            KeyMaps.Add(SGKey.AuxF2, new KeyDescription(str_Key_AuxFun + "2", "AF2", System.Windows.Input.Key.D2, ModifierKeys.Alt));
            KeyMaps.Add(SGKey.AuxF3, new KeyDescription(str_Key_AuxFun + "3", "AF3", System.Windows.Input.Key.D3, ModifierKeys.Alt));
            KeyMaps.Add(SGKey.AuxF4, new KeyDescription(str_Key_AuxFun + "4", "AF4", System.Windows.Input.Key.D4, ModifierKeys.Alt));
            KeyMaps.Add(SGKey.AuxF5, new KeyDescription(str_Key_AuxFun + "5", "AF5", System.Windows.Input.Key.D5, ModifierKeys.Alt));
            KeyMaps.Add(SGKey.AuxF6, new KeyDescription(str_Key_AuxFun + "6", "AF6", System.Windows.Input.Key.D6, ModifierKeys.Alt));
        }
        /// <summary>
        /// Device-side names for the second group. It adds waveform, mode and system keys that the
        /// first group's table lacks, and AddKey in both the builder and CreateMaps looks them up.
        /// </summary>
        private static void CreateDevKeyMaps_UTG4162A()
        {
            //绑定内核CGI使用的按键名和内核使用的按键名
            _DevKeyMaps.Add(SGKey.Power, "power");
            _DevKeyMaps.Add(SGKey.F1, "F1");
            _DevKeyMaps.Add(SGKey.F2, "F2");
            _DevKeyMaps.Add(SGKey.F3, "F3");
            _DevKeyMaps.Add(SGKey.F4, "F4");
            _DevKeyMaps.Add(SGKey.F5, "F5");
            _DevKeyMaps.Add(SGKey.F6, "F6");

            _DevKeyMaps.Add(SGKey.Num0, "0");
            _DevKeyMaps.Add(SGKey.Num1, "1");
            _DevKeyMaps.Add(SGKey.Num2, "2");
            _DevKeyMaps.Add(SGKey.Num3, "3");
            _DevKeyMaps.Add(SGKey.Num4, "4");
            _DevKeyMaps.Add(SGKey.Num5, "5");
            _DevKeyMaps.Add(SGKey.Num6, "6");
            _DevKeyMaps.Add(SGKey.Num7, "7");
            _DevKeyMaps.Add(SGKey.Num8, "8");
            _DevKeyMaps.Add(SGKey.Num9, "9");

            _DevKeyMaps.Add(SGKey.NumSign, "SIGN");
            _DevKeyMaps.Add(SGKey.NumDot, ".");

            _DevKeyMaps.Add(SGKey.Left, "L");
            _DevKeyMaps.Add(SGKey.Right, "R");
            _DevKeyMaps.Add(SGKey.Up, "FKNR");
            _DevKeyMaps.Add(SGKey.Down, "FKNL");
            _DevKeyMaps.Add(SGKey.Enter, "FKN");

            _DevKeyMaps.Add(SGKey.CH1, "C1");
            _DevKeyMaps.Add(SGKey.CH2, "C2");
            _DevKeyMaps.Add(SGKey.CH1_CH2_Swap, "XCH");
            _DevKeyMaps.Add(SGKey.NextPage, "PG");
            _DevKeyMaps.Add(SGKey.Preset, "pst");
            _DevKeyMaps.Add(SGKey.Storage, "stg");
            _DevKeyMaps.Add(SGKey.Utility, "util");
            _DevKeyMaps.Add(SGKey.Help, "hp");
            _DevKeyMaps.Add(SGKey.Trigger, "tg");
            _DevKeyMaps.Add(SGKey.Sine, "wsn");
            _DevKeyMaps.Add(SGKey.Noise, "wns");
            _DevKeyMaps.Add(SGKey.Square, "wsq");
            _DevKeyMaps.Add(SGKey.Arb, "warb");
            _DevKeyMaps.Add(SGKey.Ramp, "wrp");
            _DevKeyMaps.Add(SGKey.Harmonic, "whm");
            _DevKeyMaps.Add(SGKey.Pulse, "wps");
            _DevKeyMaps.Add(SGKey.DC, "wdc");
            _DevKeyMaps.Add(SGKey.User, "USER");
            _DevKeyMaps.Add(SGKey.Digital, "dig");
            _DevKeyMaps.Add(SGKey.Counter, "cnt");
            _DevKeyMaps.Add(SGKey.Mod, "mod");
            _DevKeyMaps.Add(SGKey.Sweep, "swp");
            _DevKeyMaps.Add(SGKey.Burst, "bst");
        }
        /// <summary>
        /// One letter can serve several keys when the modifiers differ, e.g. S alone is Sweep,
        /// Alt+S is Sine and Ctrl+S is Storage.
        /// </summary>
        private static void CreateKeyMaps_UTG4162A()
        {
            CreateDevKeyMaps_UTG4162A();
            //添加4162设备需要的控制按钮
            string str;
            str = "翻页键";
            // Key.Next is the Page Down key.
            AddKey(SGKey.NextPage, str, System.Windows.Input.Key.Next, ModifierKeys.None);

            str = "User";
            AddKey(SGKey.User, str, System.Windows.Input.Key.U, ModifierKeys.None);
            str = "Digital";
            AddKey(SGKey.Digital, str, System.Windows.Input.Key.D, ModifierKeys.None);
            str = "Counter";
            AddKey(SGKey.Counter, str, System.Windows.Input.Key.C, ModifierKeys.None);
            str = "Mod";
            AddKey(SGKey.Mod, str, System.Windows.Input.Key.M, ModifierKeys.None);
            str = "Sweep";
            AddKey(SGKey.Sweep, str, System.Windows.Input.Key.S, ModifierKeys.None);
            str = "Burst";
            // Plain B is also the shortcut that CreateMaps later gives the More key.
            AddKey(SGKey.Burst, str, System.Windows.Input.Key.B, ModifierKeys.None);


            str = "Sine";
            AddKey(SGKey.Sine, str, System.Windows.Input.Key.S, ModifierKeys.Alt);
            str = "Noise";
            AddKey(SGKey.Noise, str, System.Windows.Input.Key.N, ModifierKeys.Alt);
            str = "Square";
            AddKey(SGKey.Square, str, System.Windows.Input.Key.Q, ModifierKeys.Alt);
            str = "Arb";
            AddKey(SGKey.Arb, str, System.Windows.Input.Key.A, ModifierKeys.Alt);
            str = "Ramp";
            AddKey(SGKey.Ramp, str, System.Windows.Input.Key.R, ModifierKeys.Alt);
            str = "Harmonic";
            AddKey(SGKey.Harmonic, str, System.Windows.Input.Key.H, ModifierKeys.Alt);
            str = "Pulse";
            AddKey(SGKey.Pulse, str, System.Windows.Input.Key.P, ModifierKeys.Alt);
            str = "DC";
            AddKey(SGKey.DC, str, System.Windows.Input.Key.D, ModifierKeys.Alt);

            str = "Preset";
            AddKey(SGKey.Preset, str, System.Windows.Input.Key.P, ModifierKeys.Control);
            str = "Storage";
            AddKey(SGKey.Storage, str, System.Windows.Input.Key.S, ModifierKeys.Control);
            str = "Utility";
            AddKey(SGKey.Utility, str, System.Windows.Input.Key.U, ModifierKeys.Control);
            str = "Help";
            AddKey(SGKey.Help, str, System.Windows.Input.Key.H, ModifierKeys.Control);

            str = "CH1 与 CH2互换设置";
            AddKey(SGKey.CH1_CH2_Swap, str, System.Windows.Input.Key.X, ModifierKeys.Alt);

        }

        /// <summary>
        /// A missing device name raises KeyNotFoundException, and an SGKey already in KeyMaps
        /// raises ArgumentException. Both are swallowed, so the key is simply left out or keeps its
        /// earlier entry.
        /// </summary>
        private static void AddKey(SGKey key, string name, System.Windows.Input.Key shortCutKey, ModifierKeys keyModifer = ModifierKeys.None)
        {
            try
            {
                KeyMaps.Add(key, new KeyDescription(name, _DevKeyMaps[key], shortCutKey, keyModifer));
            }
            catch (System.Exception)
            {//忽略找不到的键值
                ;
            }
        }

        /// <summary>
        /// Find the device key corresponded to the keys Input by the user
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static SGKey AnalyseKeyBoardInput(KeyEventArgs e)
        {
            // The result stays None when neither the special cases nor the table search matches.
            SGKey fkey = SGKey.None;
            //Get the key modifier mask
            ModifierKeys modiferMask = e.KeyboardDevice.Modifiers;
            // Without modifiers a few keys are mapped by hand before the table search: keypad Add
            // or Subtract gives NumSign, and Backspace gives Left. Separator and all other keys
            // fall through to the loop.
            if (modiferMask == ModifierKeys.None)
            {   //没有修饰键存在
                switch (e.Key)
                {
                    case Key.Separator:
                        break;
                    case Key.Subtract:
                    case Key.Add:
                        return SGKey.NumSign;
                    case Key.Back:
                        {
                            return SGKey.Left;
                        }
                    default:
                        break;
                }
                //Traverse the devicekey maps
            }
            //遍历
            foreach (KeyValuePair<SGKey, KeyDescription> pair in _KeyMaps)
            {
                // With a modifier held, the mask must equal the entry's modifier exactly. For
                // example, Ctrl+Alt equals neither Alt nor Control, so the result is None. The key
                // itself is checked by comparing the event's key state with the current state of
                // the shortcut key, not with e.Key. There is no break, so the last matching entry
                // in enumeration order wins.
                if (modiferMask != ModifierKeys.None)
                {   //存在修饰键
                    if (modiferMask == pair.Value.Shortcut_ModiferKey && e.KeyStates == Keyboard.GetKeyStates(pair.Value.Shortcut_Key))
                    {
                        fkey = pair.Key;
                    }
                }
                else
                {
                    // Without modifiers, only entries that also have no modifier qualify, and the
                    // first exact e.Key match ends the search.
                    if (pair.Value.Shortcut_ModiferKey == ModifierKeys.None && e.Key == pair.Value.Shortcut_Key)
                    {
                        fkey = pair.Key;
                        break;
                    }
                }
            }
            return fkey;
        }

        /// <summary>
        /// The catch swallows a missing key, an unset KeyMaps or a null obj, and in each case the
        /// element's tooltip is left as it was.
        /// </summary>
        public static void SetToolTip(FrameworkElement obj, SGKey key)
        {
            try
            {
                obj.ToolTip = KeyMaps[key].Tips;
            }
            catch (System.Exception)
            {//忽略找不到的键值
                ;
            }
        }
    }
}
