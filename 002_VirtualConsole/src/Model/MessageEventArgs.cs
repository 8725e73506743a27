/*
 * Defines the simulated panel's key values and the delegate used to show a message with a caption
 * and a MessageType.
 */
namespace Virtual_Console.Model
{
    /// <summary>
    /// 仿真面板按键枚举
    /// </summary>
    public enum SGKey
    {
        /// <summary>
        /// None is -1, outside the run that starts at zero, so it can stand for no key.
        /// </summary>
        None=-1,
        /// <summary>
        /// Values count up by one from F1 = 0 in declaration order, so AuxF1 is 7; inserting a
        /// member renumbers every later key.
        /// </summary>
        F1 = 0, F2, F3, F4, F5, F6, F7,
        AuxF1, AuxF2, AuxF3, AuxF4, AuxF5, AuxF6,
        Menu, Utility, Trigger, Power, User, Digital, Counter,
        Mod, Sweep, Burst, Preset, Storage, Help, Sine, Noise,
        Square, Arb, Ramp, Harmonic, Pulse, DC, NextPage,
        Up, Down, Left, Right,
        Enter,
        Num0, Num1, Num2, Num3, Num4, Num5, Num6, Num7,
        Num8, Num9,
        NumDot, NumSign,
        Add, Subtract, Multiply, Divide,
        CH1, CH2, CH3, CH4,

        CH1_CH2_Swap, //CH1-CH2

        RepaitScreen,

        More,//More
    }
    /// <summary>
    /// 打印消息
    /// </summary>
    public delegate void ShowMessage(string message, string caption, MessageType type);
}
