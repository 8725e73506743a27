/*
 * Mirrors a device's front-panel display in bindable properties and forwards key presses to that
 * device through the connection object taken from App.SGCOM. The constructor first builds
 * imageDic, a table from each display element to its image paths, and then gives every element its
 * starting image from that table. KeyPressHandle sends a formatted key command through the
 * connection. SyncScreen queries a 42-byte status frame and turns its bytes and bit fields into
 * image paths, visibility values and lamp flags. It also copies four runs of raw bytes from the
 * frame into arrays the caller supplies. The view binds to the properties, and every setter raises
 * a change notification.
 */
using System;
using System.Collections.Generic;
using Virtual_Console.TinyMVVM;
using Virtual_Console.DataAccess;
using System.Windows;

namespace Virtual_Console
{
    /// <summary>
    /// Derives from BaseNotifyPropertyChanged to get OnPropertyChanged, which each setter calls
    /// with a lambda that selects its own property. None of the setters compares the old and new
    /// values, so assigning an equal value still raises a notification. SyncScreen relies on this:
    /// it reassigns many properties on every call, changed or not, and the bindings refresh each
    /// time.
    /// </summary>
    public class UTG1000LViewModel : BaseNotifyPropertyChanged
    {
        #region 属性
        /// <summary>
        /// Visibility of the StdArbType text. SyncScreen sets it to Visible only when the top bit
        /// of data[1] is set and the low seven bits are non-zero. In every other successful sync it
        /// sets it to Hidden.
        /// </summary>
        private Visibility _StdArbTypeIsShow;
        public Visibility StdArbTypeIsShow
        {
            get { return _StdArbTypeIsShow; }
            set { _StdArbTypeIsShow = value;
            base.OnPropertyChanged(() => this.StdArbTypeIsShow);
            }
        }

        /// <summary>
        /// Decimal text of the low seven bits of data[1] minus one, written only when the top bit
        /// of data[1] is set. For data[1] = 0x83 this gives 3 - 1 = "2". For data[1] = 0x80 it
        /// gives "-1", and in that case StdArbTypeIsShow is set to Hidden at the same time.
        /// </summary>
        private string _StdArbType;
        public string StdArbType
        {
            get { return _StdArbType; }
            set
            {
                _StdArbType = value;
                base.OnPropertyChanged(() => this.StdArbType);
            }
        }

        /// <summary>
        /// Counterpart of StdArbTypeIsShow for the modulated waveform, driven by data[2]. It is
        /// Visible only when the top bit of data[2] is set and its low seven bits are non-zero.
        /// </summary>
        private Visibility _ModArbTypeIsShow;
        public Visibility ModArbTypeIsShow
        {
            get { return _ModArbTypeIsShow; }
            set
            {
                _ModArbTypeIsShow = value;
                base.OnPropertyChanged(() => this.ModArbTypeIsShow);
            }
        }

        /// <summary>
        /// Decimal text of the low seven bits of data[2] minus one, written only when the top bit
        /// of data[2] is set. For example, data[2] = 0x81 gives "0".
        /// </summary>
        private string _ModArbType;
        public string ModArbType
        {
            get { return _ModArbType; }
            set
            {
                _ModArbType = value;
                base.OnPropertyChanged(() => this.ModArbType);
            }
        }

        /// <summary>
        /// Starts true before any sync. Each successful SyncScreen overwrites it from bit 1 of
        /// data[41]. A failed read leaves the last value in place.
        /// </summary>
        private bool _IsSync = true;

        public bool IsSync
        {
            get { return _IsSync; }
            set 
            {
                _IsSync = value;
                base.OnPropertyChanged(() => this.IsSync);
            }
        }
        /// <summary>
        /// Starts true and follows bit 0 of data[41] after each successful SyncScreen. A failed
        /// read leaves it as it was.
        /// </summary>
        private bool _IsOutput = true;

        public bool IsOutput
        {
            get { return _IsOutput; }
            set 
            {
                _IsOutput = value;
                base.OnPropertyChanged(() => this.IsOutput);
            }
        }

        private bool _IsConnect;

        public bool IsConnect
        {
            get { return _IsConnect; }
            set 
            {
                _IsConnect = value;
                base.OnPropertyChanged(() => this.IsConnect);
            }
        }

        private string _CommandString;
        /// <summary>
        /// 命令指令
        /// </summary>
        public string CommandString
        {
            get { return _CommandString; }
            set 
            {
                _CommandString = value;
                base.OnPropertyChanged(() => this.CommandString);
            }
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        public RelayCommandT<string> ExecuteComand { get; private set; }
        #endregion

        #region 私有方法

        /// <summary>
        /// Each ImagePath_ property from here down holds either a pack URI string or null, and null
        /// means the element is hidden. Inside this class they are assigned only in the constructor
        /// and in SyncScreen, and each assignment takes its value from imageDic rather than
        /// building a path.
        /// </summary>
        private string _imagePath_STD;

        public string ImagePath_STD
        {
            get { return _imagePath_STD; }
            set 
            {
                _imagePath_STD = value;
                base.OnPropertyChanged(() => this.ImagePath_STD);
            }
        }

        /// <summary>
        /// Looked up under STD_SINE. That inner table is the same object that is registered under
        /// MOD_SINE, so both share one set of paths.
        /// </summary>
        private string _imagePath_STD_Sine;

        public string ImagePath_STD_Sine
        {
            get { return _imagePath_STD_Sine; }
            set
            {
                _imagePath_STD_Sine = value;
                base.OnPropertyChanged(() => this.ImagePath_STD_Sine);
            }
        }

        /// <summary>
        /// Looked up under STD_PULSE, whose PATH1 is Square.png. ImagePath_MOD_Pulse uses a
        /// separate table that points at Pulse.png.
        /// </summary>
        private string _imagePath_STD_Pulse;

        public string ImagePath_STD_Pulse
        {
            get { return _imagePath_STD_Pulse; }
            set
            {
                _imagePath_STD_Pulse = value;
                base.OnPropertyChanged(() => this.ImagePath_STD_Pulse);
            }
        }

        /// <summary>
        /// Looked up under STD_RAM, whose only visible image is Tri.png. SyncScreen shows it when
        /// the low bits of data[1] equal 3.
        /// </summary>
        private string _imagePath_STD_Ram;

        public string ImagePath_STD_Ram
        {
            get { return _imagePath_STD_Ram; }
            set
            {
                _imagePath_STD_Ram = value;
                base.OnPropertyChanged(() => this.ImagePath_STD_Ram);
            }
        }

        /// <summary>
        /// Looked up under STD_NOISE, a table shared with MOD_NOISE. SyncScreen shows it when the
        /// low bits of data[1] equal 4.
        /// </summary>
        private string _imagePath_STD_Nosie;

        public string ImagePath_STD_Nosie
        {
            get { return _imagePath_STD_Nosie; }
            set
            {
                _imagePath_STD_Nosie = value;
                base.OnPropertyChanged(() => this.ImagePath_STD_Nosie);
            }
        }

        /// <summary>
        /// Shown by SyncScreen when the low bits of data[1] equal 5. In every other non-arb case it
        /// is hidden.
        /// </summary>
        private string _imagePath_STD_DC;

        public string ImagePath_STD_DC
        {
            get { return _imagePath_STD_DC; }
            set
            {
                _imagePath_STD_DC = value;
                base.OnPropertyChanged(() => this.ImagePath_STD_DC);
            }
        }

        /// <summary>
        /// Looked up under STD_ARB, a table shared with MOD_ARB. It is the only standard-waveform
        /// image that stays shown while the top bit of data[1] is set.
        /// </summary>
        private string _imagePath_STD_Arb;

        public string ImagePath_STD_Arb
        {
            get { return _imagePath_STD_Arb; }
            set
            {
                _imagePath_STD_Arb = value;
                base.OnPropertyChanged(() => this.ImagePath_STD_Arb);
            }
        }

        /// <summary>
        /// Swaps between PATH1 and PATH2 opposite to ImagePath_STD. When data[0] is 0, STD gets
        /// PATH2 and MOD gets PATH1. Any other value of data[0] reverses the pair.
        /// </summary>
        private string _imagePath_MOD;

        public string ImagePath_MOD
        {
            get { return _imagePath_MOD; }
            set
            {
                _imagePath_MOD = value;
                base.OnPropertyChanged(() => this.ImagePath_MOD);
            }
        }

        /// <summary>
        /// Shown when the top bit of data[2] is clear and its low bits equal 1.
        /// </summary>
        private string _imagePath_MOD_Sine;

        public string ImagePath_MOD_Sine
        {
            get { return _imagePath_MOD_Sine; }
            set
            {
                _imagePath_MOD_Sine = value;
                base.OnPropertyChanged(() => this.ImagePath_MOD_Sine);
            }
        }

        /// <summary>
        /// Shown when the top bit of data[2] is clear and its low bits equal 2.
        /// </summary>
        private string _imagePath_MOD_Pulse;

        public string ImagePath_MOD_Pulse
        {
            get { return _imagePath_MOD_Pulse; }
            set
            {
                _imagePath_MOD_Pulse = value;
                base.OnPropertyChanged(() => this.ImagePath_MOD_Pulse);
            }
        }

        /// <summary>
        /// Shown when the top bit of data[2] is clear and its low bits equal 3.
        /// </summary>
        private string _imagePath_MOD_Nosie;

        public string ImagePath_MOD_Nosie
        {
            get { return _imagePath_MOD_Nosie; }
            set
            {
                _imagePath_MOD_Nosie = value;
                base.OnPropertyChanged(() => this.ImagePath_MOD_Nosie);
            }
        }

        /// <summary>
        /// Shown when the top bit of data[2] is clear and its low bits equal 4. No standard
        /// waveform has a matching entry.
        /// </summary>
        private string _imagePath_MOD_Ext;

        public string ImagePath_MOD_Ext
        {
            get { return _imagePath_MOD_Ext; }
            set
            {
                _imagePath_MOD_Ext = value;
                base.OnPropertyChanged(() => this.ImagePath_MOD_Ext);
            }
        }

        /// <summary>
        /// Shown whenever the top bit of data[2] is set. In that case the other four modulated
        /// waveform images are hidden.
        /// </summary>
        private string _imagePath_MOD_Arb;

        public string ImagePath_MOD_Arb
        {
            get { return _imagePath_MOD_Arb; }
            set
            {
                _imagePath_MOD_Arb = value;
                base.OnPropertyChanged(() => this.ImagePath_MOD_Arb);
            }
        }

        /// <summary>
        /// SyncScreen never assigns this property. It keeps the PATH1 image set in the constructor
        /// for the life of the view model.
        /// </summary>
        private string _imagePath_SYS;

        public string ImagePath_SYS
        {
            get { return _imagePath_SYS; }
            set
            {
                _imagePath_SYS = value;
                base.OnPropertyChanged(() => this.ImagePath_SYS);
            }
        }

        /// <summary>
        /// Driven by data[3] together with ImagePath_SYS_HighZ. A value of 1 shows this image, 2
        /// shows HighZ, and 0 hides both. Any other value leaves both unchanged.
        /// </summary>
        private string _imagePath_SYS_50OM;

        public string ImagePath_SYS_50OM
        {
            get { return _imagePath_SYS_50OM; }
            set
            {
                _imagePath_SYS_50OM = value;
                base.OnPropertyChanged(() => this.ImagePath_SYS_50OM);
            }
        }

        /// <summary>
        /// Shown only when data[3] equals 2. The same value hides ImagePath_SYS_50OM.
        /// </summary>
        private string _imagePath_SYS_HighZ;

        public string ImagePath_SYS_HighZ
        {
            get { return _imagePath_SYS_HighZ; }
            set
            {
                _imagePath_SYS_HighZ = value;
                base.OnPropertyChanged(() => this.ImagePath_SYS_HighZ);
            }
        }

        /// <summary>
        /// Takes one of four states from data[4]. A value of 0 hides it, and 1, 2 and 3 select
        /// PATH2, PATH3 and PATH4. The constructor starts it at PATH4. PATH1 is stored in the table
        /// but is never selected by the code shown.
        /// </summary>
        private string _imagePath_SYS_Light;

        public string ImagePath_SYS_Light
        {
            get { return _imagePath_SYS_Light; }
            set
            {
                _imagePath_SYS_Light = value;
                base.OnPropertyChanged(() => this.ImagePath_SYS_Light);
            }
        }

        /// <summary>
        /// Driven by data[5]: 0 hides it and 1 shows PATH1. Other values keep the previous image.
        /// </summary>
        private string _imagePath_SYS_USB;

        public string ImagePath_SYS_USB
        {
            get { return _imagePath_SYS_USB; }
            set
            {
                _imagePath_SYS_USB = value;
                base.OnPropertyChanged(() => this.ImagePath_SYS_USB);
            }
        }

        /// <summary>
        /// Driven by data[6]: 0 hides it, 1 selects PATH1 and 2 selects PATH2.
        /// </summary>
        private string _imagePath_SYS_Voice;

        public string ImagePath_SYS_Voice
        {
            get { return _imagePath_SYS_Voice; }
            set
            {
                _imagePath_SYS_Voice = value;
                base.OnPropertyChanged(() => this.ImagePath_SYS_Voice);
            }
        }

        /// <summary>
        /// Driven by data[7]: 0 hides it and 1 shows PATH1.
        /// </summary>
        private string _imagePath_SYS_Warnning;

        public string ImagePath_SYS_Warnning
        {
            get { return _imagePath_SYS_Warnning; }
            set
            {
                _imagePath_SYS_Warnning = value;
                base.OnPropertyChanged(() => this.ImagePath_SYS_Warnning);
            }
        }


        /// <summary>
        /// Follows bit 7 of data[16].
        /// </summary>
        private string _imagePath_Freq;

        public string ImagePath_Freq
        {
            get { return _imagePath_Freq; }
            set
            {
                _imagePath_Freq = value;
                base.OnPropertyChanged(() => this.ImagePath_Freq);
            }
        }

        /// <summary>
        /// Follows bit 6 of data[16].
        /// </summary>
        private string _imagePath_Count;

        public string ImagePath_Count
        {
            get { return _imagePath_Count; }
            set
            {
                _imagePath_Count = value;
                base.OnPropertyChanged(() => this.ImagePath_Count);
            }
        }

        /// <summary>
        /// Follows bit 0 of data[16]. The constructor starts it hidden, so it stays blank until a
        /// sync sets that bit.
        /// </summary>
        private string _imagePath_mHz;

        public string ImagePath_mHz
        {
            get { return _imagePath_mHz; }
            set
            {
                _imagePath_mHz = value;
                base.OnPropertyChanged(() => this.ImagePath_mHz);
            }
        }

        /// <summary>
        /// Follows bit 1 of data[16]. It starts hidden, like ImagePath_mHz.
        /// </summary>
        private string _imagePath_kHz;

        public string ImagePath_kHz
        {
            get { return _imagePath_kHz; }
            set
            {
                _imagePath_kHz = value;
                base.OnPropertyChanged(() => this.ImagePath_kHz);
            }
        }

        /// <summary>
        /// Driven by bits 2 and 3 of data[16] read as a two-bit number: 0 hides it, 1 selects PATH1
        /// and 2 selects PATH2. A value of 3 leaves it unchanged.
        /// </summary>
        private string _imagePath_MHz;

        public string ImagePath_MHz
        {
            get { return _imagePath_MHz; }
            set
            {
                _imagePath_MHz = value;
                base.OnPropertyChanged(() => this.ImagePath_MHz);
            }
        }

        /// <summary>
        /// Follows bit 6 of data[32].
        /// </summary>
        private string _imagePath_Phase;

        public string ImagePath_Phase
        {
            get { return _imagePath_Phase; }
            set
            {
                _imagePath_Phase = value;
                base.OnPropertyChanged(() => this.ImagePath_Phase);
            }
        }

        /// <summary>
        /// Follows bit 7 of data[32].
        /// </summary>
        private string _imagePath_Duty;

        public string ImagePath_Duty
        {
            get { return _imagePath_Duty; }
            set
            {
                _imagePath_Duty = value;
                base.OnPropertyChanged(() => this.ImagePath_Duty);
            }
        }

        /// <summary>
        /// Follows bit 0 of data[32].
        /// </summary>
        private string _imagePath_Angle;

        public string ImagePath_Angle
        {
            get { return _imagePath_Angle; }
            set
            {
                _imagePath_Angle = value;
                base.OnPropertyChanged(() => this.ImagePath_Angle);
            }
        }

        /// <summary>
        /// Follows bit 1 of data[32].
        /// </summary>
        private string _imagePath_Percent;

        public string ImagePath_Percent
        {
            get { return _imagePath_Percent; }
            set
            {
                _imagePath_Percent = value;
                base.OnPropertyChanged(() => this.ImagePath_Percent);
            }
        }

        /// <summary>
        /// Follows bit 7 of data[24].
        /// </summary>
        private string _imagePath_Ampl;

        public string ImagePath_Ampl
        {
            get { return _imagePath_Ampl; }
            set
            {
                _imagePath_Ampl = value;
                base.OnPropertyChanged(() => this.ImagePath_Ampl);
            }
        }

        /// <summary>
        /// Follows bit 6 of data[24].
        /// </summary>
        private string _imagePath_Offset;

        public string ImagePath_Offset
        {
            get { return _imagePath_Offset; }
            set
            {
                _imagePath_Offset = value;
                base.OnPropertyChanged(() => this.ImagePath_Offset);
            }
        }

        /// <summary>
        /// Follows bit 0 of data[24].
        /// </summary>
        private string _imagePath_dBm;

        public string ImagePath_dBm
        {
            get { return _imagePath_dBm; }
            set
            {
                _imagePath_dBm = value;
                base.OnPropertyChanged(() => this.ImagePath_dBm);
            }
        }

        /// <summary>
        /// This property and the next two are set together from bits 1 to 3 of data[24]. This one
        /// is shown only for field values 1 and 3.
        /// </summary>
        private string _imagePath_mVpp_m;

        public string ImagePath_mVpp_m
        {
            get { return _imagePath_mVpp_m; }
            set
            {
                _imagePath_mVpp_m = value;
                base.OnPropertyChanged(() => this.ImagePath_mVpp_m);
            }
        }

        /// <summary>
        /// Shown for field values 1 to 4 of bits 1 to 3 of data[24]. It is hidden only for 0.
        /// </summary>
        private string _imagePath_mVpp_V;

        public string ImagePath_mVpp_V
        {
            get { return _imagePath_mVpp_V; }
            set
            {
                _imagePath_mVpp_V = value;
                base.OnPropertyChanged(() => this.ImagePath_mVpp_V);
            }
        }

        /// <summary>
        /// Shown only for field values 3 and 4 of bits 1 to 3 of data[24].
        /// </summary>
        private string _imagePath_mVpp_pp;

        public string ImagePath_mVpp_pp
        {
            get { return _imagePath_mVpp_pp; }
            set
            {
                _imagePath_mVpp_pp = value;
                base.OnPropertyChanged(() => this.ImagePath_mVpp_pp);
            }
        }

        /// <summary>
        /// Driven by bits 4 and 5 of data[24]: 0 hides it, 1 selects PATH1 and 2 selects PATH2. A
        /// value of 3 leaves it unchanged.
        /// </summary>
        private string _imagePath_mVrms;

        public string ImagePath_mVrms
        {
            get { return _imagePath_mVrms; }
            set
            {
                _imagePath_mVrms = value;
                base.OnPropertyChanged(() => this.ImagePath_mVrms);
            }
        }


        /// <summary>
        /// Follows bit 0 of data[38].
        /// </summary>
        private string _imagePath_Mode;

        public string ImagePath_Mode
        {
            get { return _imagePath_Mode; }
            set
            {
                _imagePath_Mode = value;
                base.OnPropertyChanged(() => this.ImagePath_Mode);
            }
        }
         
        /// <summary>
        /// Follows bit 0 of data[39]. The constructor does not set it, so it stays null until the
        /// first successful sync.
        /// </summary>
        private string _imagePath_ModeFreq_Mod;

        public string ImagePath_ModeFreq_Mod
        {
            get { return _imagePath_ModeFreq_Mod; }
            set
            {
                _imagePath_ModeFreq_Mod = value;
                base.OnPropertyChanged(() => this.ImagePath_ModeFreq_Mod);
            }
        }

        /// <summary>
        /// Follows bit 1 of data[39]. It is null until the first successful sync.
        /// </summary>
        private string _imagePath_ModeFreq_Freq;

        public string ImagePath_ModeFreq_Freq
        {
            get { return _imagePath_ModeFreq_Freq; }
            set
            {
                _imagePath_ModeFreq_Freq = value;
                base.OnPropertyChanged(() => this.ImagePath_ModeFreq_Freq);
            }
        }

        /// <summary>
        /// Driven by bits 2 and 3 of data[39]: 0 hides it, 1 selects 1.png and 2 selects 2.png. It
        /// is null before the first sync.
        /// </summary>
        private string _imagePath_ModeFreq_Num;

        public string ImagePath_ModeFreq_Num
        {
            get { return _imagePath_ModeFreq_Num; }
            set
            {
                _imagePath_ModeFreq_Num = value;
                base.OnPropertyChanged(() => this.ImagePath_ModeFreq_Num);
            }
        }

        /// <summary>
        /// Set together with the P, F and Dev images from bits 4 and 5 of data[39]. A field value
        /// of 1 shows this image.
        /// </summary>
        private string _imagePath_APFDEV_A;

        public string ImagePath_APFDEV_A
        {
            get { return _imagePath_APFDEV_A; }
            set
            {
                _imagePath_APFDEV_A = value;
                base.OnPropertyChanged(() => this.ImagePath_APFDEV_A);
            }
        }

        /// <summary>
        /// Shown when bits 4 and 5 of data[39] equal 2.
        /// </summary>
        private string _imagePath_APFDEV_P;

        public string ImagePath_APFDEV_P
        {
            get { return _imagePath_APFDEV_P; }
            set
            {
                _imagePath_APFDEV_P = value;
                base.OnPropertyChanged(() => this.ImagePath_APFDEV_P);
            }
        }

        /// <summary>
        /// Shown when bits 4 and 5 of data[39] equal 3.
        /// </summary>
        private string _imagePath_APFDEV_F;

        public string ImagePath_APFDEV_F
        {
            get { return _imagePath_APFDEV_F; }
            set
            {
                _imagePath_APFDEV_F = value;
                base.OnPropertyChanged(() => this.ImagePath_APFDEV_F);
            }
        }

        /// <summary>
        /// Shown for any non-zero value of bits 4 and 5 of data[39]. It therefore appears alongside
        /// whichever of A, P or F is selected.
        /// </summary>
        private string _imagePath_APFDEV_Dev;

        public string ImagePath_APFDEV_Dev
        {
            get { return _imagePath_APFDEV_Dev; }
            set
            {
                _imagePath_APFDEV_Dev = value;
                base.OnPropertyChanged(() => this.ImagePath_APFDEV_Dev);
            }
        }

        /// <summary>
        /// Set together with ImagePath_TimeRate_Rate from bits 6 and 7 of data[39]. A field value
        /// of 1 shows this image, 2 shows Rate, and 0 hides both.
        /// </summary>
        private string _imagePath_TimeRate_Time;

        public string ImagePath_TimeRate_Time
        {
            get { return _imagePath_TimeRate_Time; }
            set
            {
                _imagePath_TimeRate_Time = value;
                base.OnPropertyChanged(() => this.ImagePath_TimeRate_Time);
            }
        }

        /// <summary>
        /// Uses TimeRate_2.png, a table separate from the one behind ImagePath_TimeRate_Time. It is
        /// shown only when bits 6 and 7 of data[39] equal 2.
        /// </summary>
        private string _imagePath_TimeRate_Rate;

        public string ImagePath_TimeRate_Rate
        {
            get { return _imagePath_TimeRate_Rate; }
            set
            {
                _imagePath_TimeRate_Rate = value;
                base.OnPropertyChanged(() => this.ImagePath_TimeRate_Rate);
            }
        }

        /// <summary>
        /// Follows bit 1 of data[38].
        /// </summary>
        private string _imagePath_AM;

        public string ImagePath_AM
        {
            get { return _imagePath_AM; }
            set
            {
                _imagePath_AM = value;
                base.OnPropertyChanged(() => this.ImagePath_AM);
            }
        }

        /// <summary>
        /// Follows bit 2 of data[38].
        /// </summary>
        private string _imagePath_PM;

        public string ImagePath_PM
        {
            get { return _imagePath_PM; }
            set
            {
                _imagePath_PM = value;
                base.OnPropertyChanged(() => this.ImagePath_PM);
            }
        }

        /// <summary>
        /// Follows bit 3 of data[38].
        /// </summary>
        private string _imagePath_FM;

        public string ImagePath_FM
        {
            get { return _imagePath_FM; }
            set
            {
                _imagePath_FM = value;
                base.OnPropertyChanged(() => this.ImagePath_FM);
            }
        }

        /// <summary>
        /// Follows bit 4 of data[38].
        /// </summary>
        private string _imagePath_FSK;

        public string ImagePath_FSK
        {
            get { return _imagePath_FSK; }
            set
            {
                _imagePath_FSK = value;
                base.OnPropertyChanged(() => this.ImagePath_FSK);
            }
        }

        /// <summary>
        /// Follows bit 5 of data[38].
        /// </summary>
        private string _imagePath_Log;

        public string ImagePath_Log
        {
            get { return _imagePath_Log; }
            set
            {
                _imagePath_Log = value;
                base.OnPropertyChanged(() => this.ImagePath_Log);
            }
        }

        /// <summary>
        /// Follows bit 6 of data[38]. Bit 7 of data[38] is not read by anything.
        /// </summary>
        private string _imagePath_Line;

        public string ImagePath_Line
        {
            get { return _imagePath_Line; }
            set
            {
                _imagePath_Line = value;
                base.OnPropertyChanged(() => this.ImagePath_Line);
            }
        }

        /// <summary>
        /// Follows bit 0 of data[40].
        /// </summary>
        private string _imagePath_Units1;

        public string ImagePath_Units1
        {
            get { return _imagePath_Units1; }
            set
            {
                _imagePath_Units1 = value;
                base.OnPropertyChanged(() => this.ImagePath_Units1);
            }
        }

        /// <summary>
        /// Set together with ImagePath_Units2_s and ImagePath_Units3 from bits 1 and 2 of data[40].
        /// The constructor leaves it null until the first successful sync.
        /// </summary>
        private string _imagePath_Units2_m;

        public string ImagePath_Units2_m
        {
            get { return _imagePath_Units2_m; }
            set
            {
                _imagePath_Units2_m = value;
                base.OnPropertyChanged(() => this.ImagePath_Units2_m);
            }
        }

        /// <summary>
        /// Shown when bits 1 and 2 of data[40] equal 1 or 2. It is null before the first sync.
        /// </summary>
        private string _imagePath_Units2_s;

        public string ImagePath_Units2_s
        {
            get { return _imagePath_Units2_s; }
            set
            {
                _imagePath_Units2_s = value;
                base.OnPropertyChanged(() => this.ImagePath_Units2_s);
            }
        }

        /// <summary>
        /// Shown only when bits 1 and 2 of data[40] equal 3. In that case Units2_m is also shown
        /// and Units2_s is hidden.
        /// </summary>
        private string _imagePath_Units3;

        public string ImagePath_Units3
        {
            get { return _imagePath_Units3; }
            set
            {
                _imagePath_Units3 = value;
                base.OnPropertyChanged(() => this.ImagePath_Units3);
            }
        }

        /// <summary>
        /// Follows bit 3 of data[40].
        /// </summary>
        private string _imagePath_Units4;

        public string ImagePath_Units4
        {
            get { return _imagePath_Units4; }
            set
            {
                _imagePath_Units4 = value;
                base.OnPropertyChanged(() => this.ImagePath_Units4);
            }
        }

        /// <summary>
        /// Follows bit 4 of data[40].
        /// </summary>
        private string _imagePath_Units5;

        public string ImagePath_Units5
        {
            get { return _imagePath_Units5; }
            set
            {
                _imagePath_Units5 = value;
                base.OnPropertyChanged(() => this.ImagePath_Units5);
            }
        }

        /// <summary>
        /// Driven by bits 5 and 6 of data[40], and the order is reversed: 1 selects PATH2 and 2
        /// selects PATH1. A value of 0 hides it and 3 leaves it unchanged.
        /// </summary>
        private string _imagePath_Units6;

        public string ImagePath_Units6
        {
            get { return _imagePath_Units6; }
            set
            {
                _imagePath_Units6 = value;
                base.OnPropertyChanged(() => this.ImagePath_Units6);
            }
        }


        /// <summary>
        /// The field initializer runs before the constructor body, so App.SGCOM must already hold
        /// the connection when the view model is created. Because of the `as` cast, if App.SGCOM is
        /// null or of another type this field is null, and the first KeyPressHandle or SyncScreen
        /// call then throws NullReferenceException. Replacing App.SGCOM later has no effect, since
        /// this field keeps the reference it read at construction.
        /// </summary>
        public uci_utg2025a _COM = App.SGCOM as uci_utg2025a;
        /// <summary>
        /// 初始化命令指令
        /// </summary>
        public UTG1000LViewModel()
        {
            // The command's string parameter goes straight to KeyPressHandle. The view therefore
            // decides which key name is sent, for example through a CommandParameter on each
            // button.
            this.ExecuteComand = new RelayCommandT<string>(KeyPressHandle);

            //初始化图片路径集合
            this.InitImageSource();
            //初始化图片路径
            this.ImagePath_STD = this.imageDic[ImageType.STD][PathType.PATH1];
            // All of these lookups depend on InitImageSource having already filled imageDic; with
            // a null table they would throw NullReferenceException. Every key used here exists:
            // each inner table holds PATH1 and HIDE, and PATH4 exists only for SYS_LIGHT. Any
            // other key would throw KeyNotFoundException.
            this.ImagePath_STD_Pulse = this.imageDic[ImageType.STD_PULSE][PathType.PATH1];
            this.ImagePath_STD_Sine = this.imageDic[ImageType.STD_SINE][PathType.PATH1];
            this.ImagePath_STD_Nosie = this.imageDic[ImageType.STD_NOISE][PathType.PATH1];
            this.ImagePath_STD_Ram = this.imageDic[ImageType.STD_RAM][PathType.PATH1];
            this.ImagePath_STD_DC = this.imageDic[ImageType.STD_DC][PathType.PATH1];
            this.ImagePath_STD_Arb = this.imageDic[ImageType.STD_ARB][PathType.PATH1];

            this.ImagePath_MOD = this.imageDic[ImageType.MOD][PathType.PATH1];
            this.ImagePath_MOD_Pulse = this.imageDic[ImageType.MOD_PULSE][PathType.PATH1];
            this.ImagePath_MOD_Sine = this.imageDic[ImageType.MOD_SINE][PathType.PATH1];
            this.ImagePath_MOD_Nosie = this.imageDic[ImageType.MOD_NOISE][PathType.PATH1];
            this.ImagePath_MOD_Arb = this.imageDic[ImageType.MOD_ARB][PathType.PATH1];
            this.ImagePath_MOD_Ext = this.imageDic[ImageType.MOD_EXT][PathType.PATH1];

            this.ImagePath_SYS = this.imageDic[ImageType.SYS][PathType.PATH1];
            this.ImagePath_SYS_50OM = this.imageDic[ImageType.SYS_50OM][PathType.PATH1];
            this.ImagePath_SYS_HighZ = this.imageDic[ImageType.SYS_HIGHZ][PathType.PATH1];
            // The light indicator starts at PATH4, which is the same image SyncScreen selects when
            // data[4] equals 3.
            this.ImagePath_SYS_Light = this.imageDic[ImageType.SYS_LIGHT][PathType.PATH4];
            this.ImagePath_SYS_USB = this.imageDic[ImageType.SYS_USB][PathType.PATH1];
            this.ImagePath_SYS_Voice = this.imageDic[ImageType.SYS_VOICE][PathType.PATH1];
            this.ImagePath_SYS_Warnning = this.imageDic[ImageType.SYS_WARNNING][PathType.PATH1];

            this.ImagePath_Freq = this.imageDic[ImageType.FREQ][PathType.PATH1];
            this.ImagePath_Count = this.imageDic[ImageType.COUNT][PathType.PATH1];
            // The mHz and kHz unit images start hidden, while MHz starts at PATH1. SyncScreen then
            // replaces all three from the bits of data[16].
            this.ImagePath_mHz = this.imageDic[ImageType.mHz][PathType.HIDE];
            this.ImagePath_kHz = this.imageDic[ImageType.KHz][PathType.HIDE];
            this.ImagePath_MHz = this.imageDic[ImageType.MHz][PathType.PATH1];

            this.ImagePath_Phase = this.imageDic[ImageType.PHASE][PathType.PATH1];
            this.ImagePath_Duty = this.imageDic[ImageType.DUTY][PathType.PATH1];
            this.ImagePath_Angle = this.imageDic[ImageType.ANGLE][PathType.PATH1];
            this.ImagePath_Percent = this.imageDic[ImageType.PERCENT][PathType.PATH1];

            this.ImagePath_Ampl = this.imageDic[ImageType.AMPL][PathType.PATH1];
            this.ImagePath_Offset = this.imageDic[ImageType.OFFSET][PathType.PATH1];
            this.ImagePath_dBm = this.imageDic[ImageType.DBM][PathType.PATH1];
            this.ImagePath_mVpp_m = this.imageDic[ImageType.M][PathType.PATH1];
            this.ImagePath_mVpp_V = this.imageDic[ImageType.V][PathType.PATH1];
            this.ImagePath_mVpp_pp = this.imageDic[ImageType.PP][PathType.PATH1];
            this.ImagePath_mVrms = this.imageDic[ImageType.MVRMS][PathType.PATH1];

            this.ImagePath_Mode = this.imageDic[ImageType.MODE][PathType.PATH1];
            this.ImagePath_APFDEV_A = this.imageDic[ImageType.A][PathType.PATH1];
            this.ImagePath_APFDEV_P = this.imageDic[ImageType.P][PathType.PATH1];
            this.ImagePath_APFDEV_F = this.imageDic[ImageType.F][PathType.PATH1];
            this.ImagePath_APFDEV_Dev = this.imageDic[ImageType.DEV][PathType.PATH1];

            this.ImagePath_TimeRate_Time = this.imageDic[ImageType.TIME][PathType.PATH1];
            this.ImagePath_TimeRate_Rate = this.imageDic[ImageType.RATE][PathType.PATH1];

            this.ImagePath_AM = this.imageDic[ImageType.AM][PathType.PATH1];
            this.ImagePath_PM = this.imageDic[ImageType.PM][PathType.PATH1];
            this.ImagePath_FM = this.imageDic[ImageType.FM][PathType.PATH1];
            this.ImagePath_FSK = this.imageDic[ImageType.FSK][PathType.PATH1];

            this.ImagePath_Log = this.imageDic[ImageType.LOG][PathType.PATH1];
            this.ImagePath_Line = this.imageDic[ImageType.LINE][PathType.PATH1];

            // ImagePath_Units2_m, ImagePath_Units2_s and the three ImagePath_ModeFreq_ properties
            // are not assigned in this block. They stay null, and so show nothing, until a
            // successful SyncScreen sets them.
            this.ImagePath_Units1 = this.imageDic[ImageType.UNITS_1][PathType.PATH1];
            this.ImagePath_Units3 = this.imageDic[ImageType.UNITS_3][PathType.PATH1];
            this.ImagePath_Units4 = this.imageDic[ImageType.UNITS_4][PathType.PATH1];
            this.ImagePath_Units5 = this.imageDic[ImageType.UNITS_5][PathType.PATH1];
            this.ImagePath_Units6 = this.imageDic[ImageType.UNITS_6][PathType.PATH1];
        }

        #region 图片字典资源初始化

        /// <summary>
        /// 图片类型
        /// </summary>
        public enum ImageType
        {
            //STD
            STD,
            /// <summary>
            /// Each group starts at an explicit multiple of ten (STD 0, MOD 10, SYS 20, FREQ 30,
            /// PHASE 40, AMPL 50, MODE 60), and the remaining members count up by one. For example,
            /// MODFREQ_MOD is 61 and UNITS_6 is 82. No group reaches the next group's start (STD
            /// ends at 6, AMPL at 56), so every member stays distinct. That matters because
            /// imageDic.Add throws ArgumentException on a repeated key.
            /// </summary>
            STD_SINE,
            STD_PULSE,
            STD_RAM,
            STD_NOISE,
            STD_DC,
            STD_ARB,
            //MOD
            MOD = 10,
            MOD_SINE,
            MOD_PULSE,
            MOD_NOISE,
            MOD_EXT,
            MOD_ARB,
            //SYS
            SYS = 20,
            SYS_50OM,
            SYS_HIGHZ,
            SYS_LIGHT,
            SYS_USB,
            SYS_VOICE,
            SYS_WARNNING,
            //Freq
            FREQ = 30,
            COUNT,
            mHz,
            KHz,
            MHz,
            //Phase
            PHASE = 40,
            DUTY,
            ANGLE,
            PERCENT,
            //Ampl
            AMPL = 50,
            OFFSET,
            DBM,
            M,
            V,
            PP,
            MVRMS,
            //Mode
            MODE = 60,
            //Mod Freq
            MODFREQ_MOD,
            MODFREQ_FREQ,
            MODFREQ_NUM,
            //APF/DEV
            A,
            P,
            F,
            DEV,
            //Time/Rate
            TIME,
            RATE,
            //AM PM FM FSK Log Line
            AM,
            PM,
            FM,
            FSK,
            LOG,
            LINE,
            //Units
            UNITS_1,
            UNITS_2_m,
            UNITS_2_s,
            UNITS_3,
            UNITS_4,
            UNITS_5,
            UNITS_6
        }
        /// <summary>
        /// 图片Path类型
        /// </summary>
        public enum PathType
        {
            /// <summary>
            /// PATH1 to PATH4 choose between alternative images for one element, and HIDE always
            /// maps to null. Every inner table holds PATH1 and HIDE, only SYS_LIGHT holds all four
            /// paths, and asking an inner table for a key it lacks throws KeyNotFoundException.
            /// </summary>
            PATH1, PATH2, PATH3, PATH4, HIDE
        }
        /// <summary>
        /// 图片源路径
        /// </summary>
        public Dictionary<ImageType, Dictionary<PathType, string>> imageDic;

        //图片路径初始化
        private void InitImageSource()
        {
            // Each call assigns a fresh outer table, so calling this method again does not trigger
            // duplicate-key errors. Tables handed out earlier are not updated, but the property
            // values already assigned keep their strings.
            this.imageDic = new Dictionary<ImageType, Dictionary<PathType, string>>();
            // This one variable is reassigned to a new Dictionary before each group below. If a
            // group reused the previous object, its PATH1 Add would throw ArgumentException for a
            // key already present.
            Dictionary<PathType, string> dic = new Dictionary<PathType, string>();

            //STD
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/STD.png");
            dic.Add(PathType.PATH2, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/STD_2.png");
            // Storing null under HIDE means every hide in SyncScreen is an ordinary lookup that
            // assigns null to the bound property. No special case is needed to clear an image.
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.STD, dic);

            //MOD
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/MOD.png");
            dic.Add(PathType.PATH2, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/MOD_2.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.MOD, dic);

            //STD_SINE MOD_SINE
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/sine.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.STD_SINE, dic);
            // The same inner object is registered under two keys. STD_SINE and MOD_SINE therefore
            // resolve to identical paths, and any change made through one key is seen through the
            // other.
            this.imageDic.Add(ImageType.MOD_SINE, dic);

            //STD_PULSE
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Square.png");
            dic.Add(PathType.HIDE, null);
            // STD_PULSE gets its own table with Square.png. MOD_PULSE is built separately below
            // with Pulse.png, so the two pulse keys do not share an object.
            this.imageDic.Add(ImageType.STD_PULSE, dic);

            //MOD_PULSE
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Pulse.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.MOD_PULSE, dic);

            //STD_RAM
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Tri.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.STD_RAM, dic);

            //STD_NOISE MOD_NOISE
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Noise.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.STD_NOISE, dic);
            // Shared between STD_NOISE and MOD_NOISE in the same way as the sine table.
            this.imageDic.Add(ImageType.MOD_NOISE, dic);

            //STD_DC
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/DC.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.STD_DC, dic);

            //STD_ARB MOD_ARB
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Arb.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.STD_ARB, dic);
            // Shared between STD_ARB and MOD_ARB, so both arb images are always the same Arb.png.
            this.imageDic.Add(ImageType.MOD_ARB, dic);

            //MOD_EXT
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Ext.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.MOD_EXT, dic);

            //Sys
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/SYS.png");
            dic.Add(PathType.PATH2, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/SYS_2.png");
            dic.Add(PathType.HIDE, null);
            // The SYS table has a PATH2 entry, but no code shown selects it; ImagePath_SYS uses
            // only PATH1.
            this.imageDic.Add(ImageType.SYS, dic);

            //Sys_50OM
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/50Ω.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.SYS_50OM, dic);

            //Sys_HighZ
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/HighZ.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.SYS_HIGHZ, dic);

            //Sys_Light
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X1.png");
            dic.Add(PathType.PATH2, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X1_2.png");
            dic.Add(PathType.PATH3, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X1_3.png");
            dic.Add(PathType.PATH4, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X1_4.png");
            dic.Add(PathType.HIDE, null);
            // This is the only table with four paths. They line up with data[4] values 1 to 3
            // (PATH2 to PATH4), and the constructor uses PATH4.
            this.imageDic.Add(ImageType.SYS_LIGHT, dic);

            //Sys_USb
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X3.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.SYS_USB, dic);

            //Sys_Voice
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X4.png");
            dic.Add(PathType.PATH2, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X4_2.png");
            dic.Add(PathType.HIDE, null);
            // Two visible states, selected by data[6] values 1 and 2.
            this.imageDic.Add(ImageType.SYS_VOICE, dic);

            //Sys_Warnning
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X6.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.SYS_WARNNING, dic);

            //Freq
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Freq.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.FREQ, dic);

            //Count
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Count.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.COUNT, dic);

            //mHz
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/mHz.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.mHz, dic);

            //kHz
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/kHz.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.KHz, dic);

            //MHz
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/mHzM.png");
            dic.Add(PathType.PATH2, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/mHzM_2.png");
            dic.Add(PathType.HIDE, null);
            // The MHz element uses the mHzM image names. It has two variants, chosen by bits 2 and
            // 3 of data[16].
            this.imageDic.Add(ImageType.MHz, dic);

            //Phase
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Phase.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.PHASE, dic);

            //Duty
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Duty.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.DUTY, dic);

            //Angle
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X7.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.ANGLE, dic);

            //Percent
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X8.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.PERCENT, dic);

            //AMPL
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Ampl.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.AMPL, dic);

            //Offset
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Offset.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.OFFSET, dic);

            //dBm
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/dBm.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.DBM, dic);

            //m
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/m.png");
            dic.Add(PathType.HIDE, null);
            // M and UNITS_2_m both point at m.png, but through separate inner tables, so each
            // keeps its own entries.
            this.imageDic.Add(ImageType.M, dic);

            //V
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/V.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.V, dic);

            //pp
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/pp.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.PP, dic);

            //MVRMS
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/mVrms.png");
            dic.Add(PathType.PATH2, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/mVrms_2.png");
            dic.Add(PathType.HIDE, null);
            // Two visible variants, chosen by bits 4 and 5 of data[24].
            this.imageDic.Add(ImageType.MVRMS, dic);

            //Mode
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Mode.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.MODE, dic);

            //Mod Freq
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/ModFreq_Mod.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.MODFREQ_MOD, dic);

            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/ModFreq_Freq.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.MODFREQ_FREQ, dic);

            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/1.png");
            dic.Add(PathType.PATH2, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/2.png");
            dic.Add(PathType.HIDE, null);
            // The two numbered images are chosen by bits 2 and 3 of data[39], with values 1 and 2.
            this.imageDic.Add(ImageType.MODFREQ_NUM, dic);

            //A
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/A.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.A, dic);

            //P
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/P.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.P, dic);

            //F
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/F.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.F, dic);

            //DEV
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Dev.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.DEV, dic);

            //TimeRate
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/TimeRate.png");
            dic.Add(PathType.HIDE, null);
            // TIME and RATE use different files, TimeRate.png and TimeRate_2.png. SyncScreen never
            // shows both at once.
            this.imageDic.Add(ImageType.TIME, dic);

            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/TimeRate_2.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.RATE, dic);

            //AM
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/AM.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.AM, dic);

            //PM
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/PM.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.PM, dic);

            //FM
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/FM.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.FM, dic);

            //FSK
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/FSK.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.FSK, dic);

            //Log
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Log.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.LOG, dic);

            //Line
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/Line.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.LINE, dic);

            //Units1
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X9.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.UNITS_1, dic);

            //Units2
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/m.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.UNITS_2_m, dic);

            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X12.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.UNITS_2_s, dic);

            //Units3
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X13.png");
            dic.Add(PathType.HIDE, null);
            // UNITS_3 and the PATH1 entry of UNITS_6 use the same file, so both elements can show
            // the identical image at the same time.
            this.imageDic.Add(ImageType.UNITS_3, dic);

            //Units4
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X16.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.UNITS_4, dic);

            //Units5
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X10.png");
            dic.Add(PathType.HIDE, null);
            this.imageDic.Add(ImageType.UNITS_5, dic);

            //Units6
            dic = new Dictionary<PathType, string>();
            dic.Add(PathType.PATH1, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X13.png");
            dic.Add(PathType.PATH2, "/SG Virtual Control Panel;component/Images/UTG1000L/Screen/X15.png");
            dic.Add(PathType.HIDE, null);
            // UNITS_6 has two visible entries, and SyncScreen maps them in reverse order: field
            // value 1 gives PATH2 and 2 gives PATH1.
            this.imageDic.Add(ImageType.UNITS_6, dic);
        }
        #endregion

        #endregion

        #region 模拟指令

        /// <summary>
        /// 按键指令
        /// </summary>
        /// <param name="cmdString"></param>
        public void KeyPressHandle(string cmdString)
        {
            // Wraps the key name in the key command form; for example, "Sine" becomes "key:Sine;".
            // String.Format turns a null argument into an empty string, which would send "key:;".
            // The value Write returns is not checked, so a send that does not go through passes
            // silently.
            this._COM.Write(String.Format("key:{0};", cmdString), 1000);
        }

        /// <summary>
        /// 同步屏幕显示
        /// </summary>
        public bool SyncScreen(byte[] topLeft, byte[] bottomLeft, byte[] topRight, byte[] bottomRight)
        {
            // Stays false unless the read succeeds and every assignment below completes. The
            // caller uses this flag to tell whether the four byte arrays were refreshed.
            bool result = false;
            // These start at zero and are overwritten only in the arb branches, where they become
            // the low seven bits minus one.
            int iStdArbType = 0;
            int iModArbType = 0;
            #region 获取专有帧并对应显示

            // The 42-byte buffer matches the highest index read below, data[41]. Any bytes that
            // Read does not fill stay zero and are decoded as zero like any others.
            byte[] data = new byte[42];
            // Any non-negative result from Read counts as success. On a negative result no
            // property and no caller array is touched, and the method returns false.
            if (this._COM.Read("SYNC?;", data, 3000) >= 0)
            {
                #region std or mod 图像显示
                //按钮是否粗体操作

                switch (data[0])
                {
                    // Only the exact value 0 gives STD the PATH2 variant. Any other byte,
                    // including 0x01 or 0xFF, falls to the default branch.
                    case 0x00:
                        this.ImagePath_STD = this.imageDic[ImageType.STD][PathType.PATH2];
                        this.ImagePath_MOD = this.imageDic[ImageType.MOD][PathType.PATH1];
                        break;
                    default:
                        this.ImagePath_STD = this.imageDic[ImageType.STD][PathType.PATH1];
                        this.ImagePath_MOD = this.imageDic[ImageType.MOD][PathType.PATH2];
                        break;
                }

                // Shift binds tighter than the bitwise AND, so this reads as (data[1] >> 7) & 1,
                // which is the top bit alone. The result can only be 0 or 1, so one of the two
                // cases always runs.
                switch (data[1] >> 7 & 0x01)
                {
                    case 1:
                        this.ImagePath_STD_Pulse = this.imageDic[ImageType.STD_PULSE][PathType.HIDE];
                        this.ImagePath_STD_Sine = this.imageDic[ImageType.STD_SINE][PathType.HIDE];
                        this.ImagePath_STD_Nosie = this.imageDic[ImageType.STD_NOISE][PathType.HIDE];
                        this.ImagePath_STD_Ram = this.imageDic[ImageType.STD_RAM][PathType.HIDE];
                        this.ImagePath_STD_DC = this.imageDic[ImageType.STD_DC][PathType.HIDE];
                        // With the top bit set, Arb is the only standard waveform image shown. The
                        // low seven bits then carry a number instead of a waveform choice.
                        this.ImagePath_STD_Arb = this.imageDic[ImageType.STD_ARB][PathType.PATH1];

                        // For data[1] = 0x85, this gives 5 - 1 = 4 and StdArbType "4", with the
                        // text made visible. For data[1] = 0x80 it gives "-1", and the text is
                        // hidden.
                        iStdArbType = (data[1] & 0x7f) - 1;
                        this.StdArbType = iStdArbType.ToString();
                        //std波形选择完Arb后需要显示List
                        if ((data[1] & 0x7f) == 0)
                        {
                            this.StdArbTypeIsShow = Visibility.Hidden;
                        }
                        else
                        {
                            this.StdArbTypeIsShow = Visibility.Visible;
                        }

                        break;
                    case 0:
                        // Without the top bit, the arb text is always hidden. The low seven bits
                        // then pick one waveform image. Values 0 to 5 are handled, and anything
                        // from 6 to 127 leaves all six images as they were.
                        this.StdArbTypeIsShow = Visibility.Hidden;
                        switch (data[1] & 0x7f)
                        {
                            // A value of 0 hides all six standard waveform images, Arb included.
                            case 0x00:
                                this.ImagePath_STD_Sine = this.imageDic[ImageType.STD_SINE][PathType.HIDE];
                                this.ImagePath_STD_Pulse = this.imageDic[ImageType.STD_PULSE][PathType.HIDE];
                                this.ImagePath_STD_Nosie = this.imageDic[ImageType.STD_NOISE][PathType.HIDE];
                                this.ImagePath_STD_Ram = this.imageDic[ImageType.STD_RAM][PathType.HIDE];
                                this.ImagePath_STD_DC = this.imageDic[ImageType.STD_DC][PathType.HIDE];
                                this.ImagePath_STD_Arb = this.imageDic[ImageType.STD_ARB][PathType.HIDE];
                                break;
                            case 0x01:
                                this.ImagePath_STD_Sine = this.imageDic[ImageType.STD_SINE][PathType.PATH1];
                                this.ImagePath_STD_Pulse = this.imageDic[ImageType.STD_PULSE][PathType.HIDE];
                                this.ImagePath_STD_Nosie = this.imageDic[ImageType.STD_NOISE][PathType.HIDE];
                                this.ImagePath_STD_Ram = this.imageDic[ImageType.STD_RAM][PathType.HIDE];
                                this.ImagePath_STD_DC = this.imageDic[ImageType.STD_DC][PathType.HIDE];
                                this.ImagePath_STD_Arb = this.imageDic[ImageType.STD_ARB][PathType.HIDE];
                                break;
                            case 0x02:
                                this.ImagePath_STD_Sine = this.imageDic[ImageType.STD_SINE][PathType.HIDE];
                                this.ImagePath_STD_Pulse = this.imageDic[ImageType.STD_PULSE][PathType.PATH1];
                                this.ImagePath_STD_Nosie = this.imageDic[ImageType.STD_NOISE][PathType.HIDE];
                                this.ImagePath_STD_Ram = this.imageDic[ImageType.STD_RAM][PathType.HIDE];
                                this.ImagePath_STD_DC = this.imageDic[ImageType.STD_DC][PathType.HIDE];
                                this.ImagePath_STD_Arb = this.imageDic[ImageType.STD_ARB][PathType.HIDE];
                                break;
                            case 0x03:
                                this.ImagePath_STD_Sine = this.imageDic[ImageType.STD_SINE][PathType.HIDE];
                                this.ImagePath_STD_Pulse = this.imageDic[ImageType.STD_PULSE][PathType.HIDE];
                                this.ImagePath_STD_Nosie = this.imageDic[ImageType.STD_NOISE][PathType.HIDE];
                                this.ImagePath_STD_Ram = this.imageDic[ImageType.STD_RAM][PathType.PATH1];
                                this.ImagePath_STD_DC = this.imageDic[ImageType.STD_DC][PathType.HIDE];
                                this.ImagePath_STD_Arb = this.imageDic[ImageType.STD_ARB][PathType.HIDE];
                                break;
                            case 0x04:
                                this.ImagePath_STD_Sine = this.imageDic[ImageType.STD_SINE][PathType.HIDE];
                                this.ImagePath_STD_Pulse = this.imageDic[ImageType.STD_PULSE][PathType.HIDE];
                                this.ImagePath_STD_Nosie = this.imageDic[ImageType.STD_NOISE][PathType.PATH1];
                                this.ImagePath_STD_Ram = this.imageDic[ImageType.STD_RAM][PathType.HIDE];
                                this.ImagePath_STD_DC = this.imageDic[ImageType.STD_DC][PathType.HIDE];
                                this.ImagePath_STD_Arb = this.imageDic[ImageType.STD_ARB][PathType.HIDE];
                                break;
                            case 0x05:
                                this.ImagePath_STD_Sine = this.imageDic[ImageType.STD_SINE][PathType.HIDE];
                                this.ImagePath_STD_Pulse = this.imageDic[ImageType.STD_PULSE][PathType.HIDE];
                                this.ImagePath_STD_Nosie = this.imageDic[ImageType.STD_NOISE][PathType.HIDE];
                                this.ImagePath_STD_Ram = this.imageDic[ImageType.STD_RAM][PathType.HIDE];
                                this.ImagePath_STD_DC = this.imageDic[ImageType.STD_DC][PathType.PATH1];
                                this.ImagePath_STD_Arb = this.imageDic[ImageType.STD_ARB][PathType.HIDE];
                                break;
                        }
                        break;
                }

                // Same layout as data[1], applied to the modulated waveform images. The top bit
                // selects arb mode and the low seven bits carry the choice or the number.
                switch (data[2] >> 7 & 0x01)
                {
                    case 1:
                        this.ImagePath_MOD_Pulse = this.imageDic[ImageType.MOD_PULSE][PathType.HIDE];
                        this.ImagePath_MOD_Sine = this.imageDic[ImageType.MOD_SINE][PathType.HIDE];
                        this.ImagePath_MOD_Nosie = this.imageDic[ImageType.MOD_NOISE][PathType.HIDE];
                        this.ImagePath_MOD_Ext = this.imageDic[ImageType.MOD_EXT][PathType.HIDE];
                        this.ImagePath_MOD_Arb = this.imageDic[ImageType.MOD_ARB][PathType.PATH1];


                        // For data[2] = 0x83, this gives 3 - 1 = 2 and ModArbType "2". A low part
                        // of 0 gives "-1" and hides the text.
                        iModArbType = (data[2] & 0x7f) - 1;
                        this.ModArbType = iModArbType.ToString();
                        //mod波形选择完Arb后需要显示List
                        if ((data[2] & 0x7f) == 0)
                        {
                            this.ModArbTypeIsShow = Visibility.Hidden;
                        }
                        else
                        {
                            this.ModArbTypeIsShow = Visibility.Visible;
                        }

                        break;
                    case 0:
                        this.ModArbTypeIsShow = Visibility.Hidden;

                        // The modulated set has five images, so codes 0 to 4 are handled. Codes 5
                        // to 127 leave the images unchanged.
                        switch (data[2] & 0x7f)
                        {
                            case 0x00:
                                this.ImagePath_MOD_Pulse = this.imageDic[ImageType.MOD_PULSE][PathType.HIDE];
                                this.ImagePath_MOD_Sine = this.imageDic[ImageType.MOD_SINE][PathType.HIDE];
                                this.ImagePath_MOD_Nosie = this.imageDic[ImageType.MOD_NOISE][PathType.HIDE];
                                this.ImagePath_MOD_Ext = this.imageDic[ImageType.MOD_EXT][PathType.HIDE];
                                this.ImagePath_MOD_Arb = this.imageDic[ImageType.MOD_ARB][PathType.HIDE];
                                break;
                            case 0x01:
                                this.ImagePath_MOD_Pulse = this.imageDic[ImageType.MOD_PULSE][PathType.HIDE];
                                this.ImagePath_MOD_Sine = this.imageDic[ImageType.MOD_SINE][PathType.PATH1];
                                this.ImagePath_MOD_Nosie = this.imageDic[ImageType.MOD_NOISE][PathType.HIDE];
                                this.ImagePath_MOD_Ext = this.imageDic[ImageType.MOD_EXT][PathType.HIDE];
                                this.ImagePath_MOD_Arb = this.imageDic[ImageType.MOD_ARB][PathType.HIDE];
                                break;
                            case 0x02:
                                this.ImagePath_MOD_Pulse = this.imageDic[ImageType.MOD_PULSE][PathType.PATH1];
                                this.ImagePath_MOD_Sine = this.imageDic[ImageType.MOD_SINE][PathType.HIDE];
                                this.ImagePath_MOD_Nosie = this.imageDic[ImageType.MOD_NOISE][PathType.HIDE];
                                this.ImagePath_MOD_Ext = this.imageDic[ImageType.MOD_EXT][PathType.HIDE];
                                this.ImagePath_MOD_Arb = this.imageDic[ImageType.MOD_ARB][PathType.HIDE];
                                break;
                            case 0x03:
                                this.ImagePath_MOD_Pulse = this.imageDic[ImageType.MOD_PULSE][PathType.HIDE];
                                this.ImagePath_MOD_Sine = this.imageDic[ImageType.MOD_SINE][PathType.HIDE];
                                this.ImagePath_MOD_Nosie = this.imageDic[ImageType.MOD_NOISE][PathType.PATH1];
                                this.ImagePath_MOD_Ext = this.imageDic[ImageType.MOD_EXT][PathType.HIDE];
                                this.ImagePath_MOD_Arb = this.imageDic[ImageType.MOD_ARB][PathType.HIDE];
                                break;
                            case 0x04:
                                this.ImagePath_MOD_Pulse = this.imageDic[ImageType.MOD_PULSE][PathType.HIDE];
                                this.ImagePath_MOD_Sine = this.imageDic[ImageType.MOD_SINE][PathType.HIDE];
                                this.ImagePath_MOD_Nosie = this.imageDic[ImageType.MOD_NOISE][PathType.HIDE];
                                this.ImagePath_MOD_Ext = this.imageDic[ImageType.MOD_EXT][PathType.PATH1];
                                this.ImagePath_MOD_Arb = this.imageDic[ImageType.MOD_ARB][PathType.HIDE];
                                break;

                        }
                        break;

                }
                #endregion

                #region SYS Imge
                // data[3] is compared as a whole byte, not as bits. Values above 2 leave both
                // images untouched.
                switch (data[3])
                {
                    case 0x00:
                        this.ImagePath_SYS_50OM = this.imageDic[ImageType.SYS_50OM][PathType.HIDE];
                        this.ImagePath_SYS_HighZ = this.imageDic[ImageType.SYS_HIGHZ][PathType.HIDE];
                        break;
                    case 0x01:
                        this.ImagePath_SYS_50OM = this.imageDic[ImageType.SYS_50OM][PathType.PATH1];
                        this.ImagePath_SYS_HighZ = this.imageDic[ImageType.SYS_HIGHZ][PathType.HIDE];
                        break;
                    case 0x02:
                        this.ImagePath_SYS_50OM = this.imageDic[ImageType.SYS_50OM][PathType.HIDE];
                        this.ImagePath_SYS_HighZ = this.imageDic[ImageType.SYS_HIGHZ][PathType.PATH1];
                        break;
                }

                // Whole-byte comparison. Values above 3 keep the previous light image.
                switch (data[4])
                {
                    case 0x00:
                        this.ImagePath_SYS_Light = this.imageDic[ImageType.SYS_LIGHT][PathType.HIDE];
                        break;
                    case 0x01:
                        this.ImagePath_SYS_Light = this.imageDic[ImageType.SYS_LIGHT][PathType.PATH2];
                        break;
                    case 0x02:
                        this.ImagePath_SYS_Light = this.imageDic[ImageType.SYS_LIGHT][PathType.PATH3];
                        break;
                    case 0x03:
                        this.ImagePath_SYS_Light = this.imageDic[ImageType.SYS_LIGHT][PathType.PATH4];
                        break;
                }

                // Whole-byte comparison: 0 hides and 1 shows. Any other value leaves the image
                // unchanged.
                switch (data[5])
                {
                    case 0x00:
                        this.ImagePath_SYS_USB = this.imageDic[ImageType.SYS_USB][PathType.HIDE];
                        break;
                    case 0x01:
                        this.ImagePath_SYS_USB = this.imageDic[ImageType.SYS_USB][PathType.PATH1];
                        break;
                }

                // Whole-byte comparison with three handled values, 0 to 2.
                switch (data[6])
                {
                    case 0x00:
                        this.ImagePath_SYS_Voice = this.imageDic[ImageType.SYS_VOICE][PathType.HIDE];
                        break;
                    case 0x01:
                        this.ImagePath_SYS_Voice = this.imageDic[ImageType.SYS_VOICE][PathType.PATH1];
                        break;
                    case 0x02:
                        this.ImagePath_SYS_Voice = this.imageDic[ImageType.SYS_VOICE][PathType.PATH2];
                        break;
                }

                // Whole-byte comparison: 0 hides and 1 shows.
                switch (data[7])
                {
                    case 0x00:
                        this.ImagePath_SYS_Warnning = this.imageDic[ImageType.SYS_WARNNING][PathType.HIDE];
                        break;
                    case 0x01:
                        this.ImagePath_SYS_Warnning = this.imageDic[ImageType.SYS_WARNNING][PathType.PATH1];
                        break;
                }
                #endregion

                #region TopLeft
                // Copies data[8] to data[15] into the start of topLeft. topLeft must have at least
                // 8 elements, or Array.Copy throws ArgumentException after the properties above
                // have already been updated. The caller owns the array, and its contents are
                // overwritten in place.
                System.Array.Copy(data, 8, topLeft, 0, 8);
                #endregion

                #region BottomLeft

                // data[16] packs the frequency indicators. Bit 7 is Freq, bit 6 is Count, bits 2
                // and 3 are MHz, bit 1 is kHz and bit 0 is mHz. For 0xC6 (binary 1100 0110): Freq
                // and Count are shown, the MHz field is 1 so PATH1 is used, kHz is shown and mHz
                // is hidden. Bits 4 and 5 are not read.
                switch (data[16]>>7 & 0x01)
                {
                    case 0:
                        this.ImagePath_Freq = this.imageDic[ImageType.FREQ][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Freq = this.imageDic[ImageType.FREQ][PathType.PATH1];
                        break;
                }

                switch (data[16] >> 6 & 0x01)
                {
                    case 0:
                        this.ImagePath_Count = this.imageDic[ImageType.COUNT][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Count = this.imageDic[ImageType.COUNT][PathType.PATH1];
                        break;
                }

                // The mask 0x03 keeps a two-bit field, so the value ranges over 0 to 3. Only 3 has
                // no case and leaves the MHz image as it was.
                switch (data[16] >> 2 & 0x03)
                {
                    case 0:
                        this.ImagePath_MHz = this.imageDic[ImageType.MHz][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_MHz = this.imageDic[ImageType.MHz][PathType.PATH1];
                        break;
                    case 2:
                        this.ImagePath_MHz = this.imageDic[ImageType.MHz][PathType.PATH2];
                        break;
                }

                switch (data[16] >> 1 & 0x01)
                {
                    case 0:
                        this.ImagePath_kHz = this.imageDic[ImageType.KHz][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_kHz = this.imageDic[ImageType.KHz][PathType.PATH1];
                        break;
                }

                switch (data[16] & 0x01)
                {
                    case 0:
                        this.ImagePath_mHz = this.imageDic[ImageType.mHz][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_mHz = this.imageDic[ImageType.mHz][PathType.PATH1];
                        break;
                }

                // Copies data[17] to data[23], seven bytes, into bottomLeft. bottomLeft needs at
                // least 7 elements.
                System.Array.Copy(data, 17, bottomLeft, 0, 7);
                #endregion

                #region BottomRight

                // data[24] packs the amplitude indicators. Bit 7 is Ampl, bit 6 is Offset, bits 4
                // and 5 are mVrms, bits 1 to 3 are the m, V and pp trio, and bit 0 is dBm. The
                // fields do not overlap.
                switch (data[24] >> 7 & 0x01)
                {
                    case 0:
                        this.ImagePath_Ampl = this.imageDic[ImageType.AMPL][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Ampl = this.imageDic[ImageType.AMPL][PathType.PATH1];
                        break;
                }

                switch (data[24] >> 6 & 0x01)
                {
                    case 0:
                        this.ImagePath_Offset = this.imageDic[ImageType.OFFSET][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Offset = this.imageDic[ImageType.OFFSET][PathType.PATH1];
                        break;
                }

                switch (data[24] & 0x01)
                {
                    case 0:
                        this.ImagePath_dBm = this.imageDic[ImageType.DBM][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_dBm = this.imageDic[ImageType.DBM][PathType.PATH1];
                        break;
                }

                // This is a three-bit field with values 0 to 7. For data[24] = 0x96, shifting
                // right by one gives 0x4B, and 0x4B & 7 = 3, which shows m, V and pp together.
                // Values 5 to 7 have no case and leave the trio unchanged.
                switch (data[24] >> 1 & 0x07)
                {
                    case 0:
                        this.ImagePath_mVpp_m = this.imageDic[ImageType.M][PathType.HIDE];
                        this.ImagePath_mVpp_V = this.imageDic[ImageType.V][PathType.HIDE];
                        this.ImagePath_mVpp_pp = this.imageDic[ImageType.PP][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_mVpp_m = this.imageDic[ImageType.M][PathType.PATH1];
                        this.ImagePath_mVpp_V = this.imageDic[ImageType.V][PathType.PATH1];
                        this.ImagePath_mVpp_pp = this.imageDic[ImageType.PP][PathType.HIDE];
                        break;
                    case 2:
                        this.ImagePath_mVpp_m = this.imageDic[ImageType.M][PathType.HIDE];
                        this.ImagePath_mVpp_V = this.imageDic[ImageType.V][PathType.PATH1];
                        this.ImagePath_mVpp_pp = this.imageDic[ImageType.PP][PathType.HIDE];
                        break;
                    case 3:
                        this.ImagePath_mVpp_m = this.imageDic[ImageType.M][PathType.PATH1];
                        this.ImagePath_mVpp_V = this.imageDic[ImageType.V][PathType.PATH1];
                        this.ImagePath_mVpp_pp = this.imageDic[ImageType.PP][PathType.PATH1];
                        break;
                    case 4:
                        this.ImagePath_mVpp_m = this.imageDic[ImageType.M][PathType.HIDE];
                        this.ImagePath_mVpp_V = this.imageDic[ImageType.V][PathType.PATH1];
                        this.ImagePath_mVpp_pp = this.imageDic[ImageType.PP][PathType.PATH1];
                        break;
                }

                // For data[24] = 0x96, shifting right by four gives 9, and 9 & 3 = 1, which
                // selects mVrms PATH1. A field value of 3 keeps the previous image.
                switch (data[24] >> 4 & 0x03)
                {
                    case 0:
                        this.ImagePath_mVrms = this.imageDic[ImageType.MVRMS][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_mVrms = this.imageDic[ImageType.MVRMS][PathType.PATH1];
                        break;
                    case 2:
                        this.ImagePath_mVrms = this.imageDic[ImageType.MVRMS][PathType.PATH2];
                        break;
                }

                // Copies data[25] to data[31], seven bytes, into the topRight parameter. topRight
                // needs at least 7 elements.
                System.Array.Copy(data, 25, topRight, 0, 7);
                #endregion

                #region TopRight

                // data[32] drives four flags: bit 7 is Duty, bit 6 is Phase, bit 1 is Percent and
                // bit 0 is Angle. Bits 2 to 5 are not read.
                switch (data[32] >> 7 & 0x01)
                {
                    case 0:
                        this.ImagePath_Duty = this.imageDic[ImageType.DUTY][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Duty = this.imageDic[ImageType.DUTY][PathType.PATH1];
                        break;
                }

                switch (data[32] >> 6 & 0x01)
                {
                    case 0:
                        this.ImagePath_Phase = this.imageDic[ImageType.PHASE][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Phase = this.imageDic[ImageType.PHASE][PathType.PATH1];
                        break;
                }

                switch (data[32] >> 1 & 0x01)
                {
                    case 0:
                        this.ImagePath_Percent = this.imageDic[ImageType.PERCENT][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Percent = this.imageDic[ImageType.PERCENT][PathType.PATH1];
                        break;
                }

                switch (data[32] & 0x01)
                {
                    case 0:
                        this.ImagePath_Angle = this.imageDic[ImageType.ANGLE][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Angle = this.imageDic[ImageType.ANGLE][PathType.PATH1];
                        break;
                }

                // Copies data[33] to data[37], five bytes, into the bottomRight parameter.
                // bottomRight needs at least 5 elements. That brings the total copied to the
                // caller to 8 + 7 + 7 + 5 = 27 bytes.
                System.Array.Copy(data, 33, bottomRight, 0, 5);
                #endregion

                #region Mode
                // data[38] is a set of independent flags, one per bit from bit 0 to bit 6. Mode,
                // AM, PM, FM, FSK, Log and Line each follow their own bit, so any combination can
                // be shown at once.
                switch (data[38] & 0x01)
                {
                    case 0:
                        this.ImagePath_Mode = this.imageDic[ImageType.MODE][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Mode = this.imageDic[ImageType.MODE][PathType.PATH1];
                        break;
                }

                switch (data[38] >> 1 & 0x01)
                {
                    case 0:
                        this.ImagePath_AM = this.imageDic[ImageType.AM][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_AM = this.imageDic[ImageType.AM][PathType.PATH1];
                        break;
                }

                switch (data[38] >> 2 & 0x01)
                {
                    case 0:
                        this.ImagePath_PM = this.imageDic[ImageType.PM][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_PM = this.imageDic[ImageType.PM][PathType.PATH1];
                        break;
                }

                switch (data[38] >> 3 & 0x01)
                {
                    case 0:
                        this.ImagePath_FM = this.imageDic[ImageType.FM][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_FM = this.imageDic[ImageType.FM][PathType.PATH1];
                        break;
                }

                switch (data[38] >> 4 & 0x01)
                {
                    case 0:
                        this.ImagePath_FSK = this.imageDic[ImageType.FSK][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_FSK = this.imageDic[ImageType.FSK][PathType.PATH1];
                        break;
                }

                switch (data[38] >> 5 & 0x01)
                {
                    case 0:
                        this.ImagePath_Log = this.imageDic[ImageType.LOG][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Log = this.imageDic[ImageType.LOG][PathType.PATH1];
                        break;
                }

                switch (data[38] >> 6 & 0x01)
                {
                    case 0:
                        this.ImagePath_Line = this.imageDic[ImageType.LINE][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Line = this.imageDic[ImageType.LINE][PathType.PATH1];
                        break;
                }

                // data[39] mixes two single-bit flags (bits 0 and 1) with three two-bit fields
                // (bits 2-3, 4-5 and 6-7).
                switch (data[39] & 0x01)
                {
                    case 0:
                        this.ImagePath_ModeFreq_Mod = this.imageDic[ImageType.MODFREQ_MOD][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_ModeFreq_Mod = this.imageDic[ImageType.MODFREQ_MOD][PathType.PATH1];
                        break;
                }

                switch (data[39] >> 1 & 0x01)
                {
                    case 0:
                        this.ImagePath_ModeFreq_Freq = this.imageDic[ImageType.MODFREQ_FREQ][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_ModeFreq_Freq = this.imageDic[ImageType.MODFREQ_FREQ][PathType.PATH1];
                        break;
                }

                // Two-bit field: 0 hides the image and 1 or 2 picks a numbered image. A value of 3
                // keeps the previous image.
                switch (data[39] >> 2 & 0x03)
                {
                    case 0:
                        this.ImagePath_ModeFreq_Num = this.imageDic[ImageType.MODFREQ_NUM][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_ModeFreq_Num = this.imageDic[ImageType.MODFREQ_NUM][PathType.PATH1];
                        break;
                    case 2:
                        this.ImagePath_ModeFreq_Num = this.imageDic[ImageType.MODFREQ_NUM][PathType.PATH2];
                        break;
                }

                // For data[39] = 0x63, shifting right by four gives 6, and 6 & 3 = 2, which shows
                // P and Dev and hides A and F. Every value from 0 to 3 has a case, so these four
                // images are always reassigned.
                switch (data[39] >> 4 & 0x03)
                {
                    case 0:
                        this.ImagePath_APFDEV_A = this.imageDic[ImageType.A][PathType.HIDE];
                        this.ImagePath_APFDEV_P = this.imageDic[ImageType.P][PathType.HIDE];
                        this.ImagePath_APFDEV_F = this.imageDic[ImageType.F][PathType.HIDE];
                        this.ImagePath_APFDEV_Dev = this.imageDic[ImageType.DEV][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_APFDEV_A = this.imageDic[ImageType.A][PathType.PATH1];
                        this.ImagePath_APFDEV_P = this.imageDic[ImageType.P][PathType.HIDE];
                        this.ImagePath_APFDEV_F = this.imageDic[ImageType.F][PathType.HIDE];
                        this.ImagePath_APFDEV_Dev = this.imageDic[ImageType.DEV][PathType.PATH1];
                        break;
                    case 2:
                        this.ImagePath_APFDEV_A = this.imageDic[ImageType.A][PathType.HIDE];
                        this.ImagePath_APFDEV_P = this.imageDic[ImageType.P][PathType.PATH1];
                        this.ImagePath_APFDEV_F = this.imageDic[ImageType.F][PathType.HIDE];
                        this.ImagePath_APFDEV_Dev = this.imageDic[ImageType.DEV][PathType.PATH1];
                        break;
                    case 3:
                        this.ImagePath_APFDEV_A = this.imageDic[ImageType.A][PathType.HIDE];
                        this.ImagePath_APFDEV_P = this.imageDic[ImageType.P][PathType.HIDE];
                        this.ImagePath_APFDEV_F = this.imageDic[ImageType.F][PathType.PATH1];
                        this.ImagePath_APFDEV_Dev = this.imageDic[ImageType.DEV][PathType.PATH1];
                        break;
                }

                // For data[39] = 0x63, shifting right by six gives 1, which shows Time and hides
                // Rate. A value of 3 leaves both unchanged.
                switch (data[39] >> 6 & 0x03)
                {
                    case 0:
                        this.ImagePath_TimeRate_Time = this.imageDic[ImageType.TIME][PathType.HIDE];
                        this.ImagePath_TimeRate_Rate = this.imageDic[ImageType.RATE][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_TimeRate_Time = this.imageDic[ImageType.TIME][PathType.PATH1];
                        this.ImagePath_TimeRate_Rate = this.imageDic[ImageType.RATE][PathType.HIDE];
                        break;
                    case 2:
                        this.ImagePath_TimeRate_Time = this.imageDic[ImageType.TIME][PathType.HIDE];
                        this.ImagePath_TimeRate_Rate = this.imageDic[ImageType.RATE][PathType.PATH1];
                        break;
                }

                // data[40] carries the unit indicators. Bit 0 is Units1, bits 1 and 2 are Units2
                // and Units3, bit 3 is Units4, bit 4 is Units5, and bits 5 and 6 are Units6.
                switch (data[40] & 0x01)
                {
                    case 0:
                        this.ImagePath_Units1 = this.imageDic[ImageType.UNITS_1][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Units1 = this.imageDic[ImageType.UNITS_1][PathType.PATH1];
                        break;
                }

                // All four values have a case. For value 3, Units2_m and Units3 are shown while
                // Units2_s is hidden. For value 1, both Units2 images are shown.
                switch (data[40] >> 1 & 0x03)
                {
                    case 0:
                        this.ImagePath_Units2_m = this.imageDic[ImageType.UNITS_2_m][PathType.HIDE];
                        this.ImagePath_Units2_s = this.imageDic[ImageType.UNITS_2_s][PathType.HIDE];
                        this.ImagePath_Units3 = this.imageDic[ImageType.UNITS_3][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Units2_m = this.imageDic[ImageType.UNITS_2_m][PathType.PATH1];
                        this.ImagePath_Units2_s = this.imageDic[ImageType.UNITS_2_s][PathType.PATH1];
                        this.ImagePath_Units3 = this.imageDic[ImageType.UNITS_3][PathType.HIDE];
                        break;
                    case 2:
                        this.ImagePath_Units2_m = this.imageDic[ImageType.UNITS_2_m][PathType.HIDE];
                        this.ImagePath_Units2_s = this.imageDic[ImageType.UNITS_2_s][PathType.PATH1];
                        this.ImagePath_Units3 = this.imageDic[ImageType.UNITS_3][PathType.HIDE];
                        break;
                    case 3:
                        this.ImagePath_Units2_m = this.imageDic[ImageType.UNITS_2_m][PathType.PATH1];
                        this.ImagePath_Units2_s = this.imageDic[ImageType.UNITS_2_s][PathType.HIDE];
                        this.ImagePath_Units3 = this.imageDic[ImageType.UNITS_3][PathType.PATH1];
                        break;
                }

                switch (data[40] >> 3 & 0x01)
                {
                    case 0:
                        this.ImagePath_Units4 = this.imageDic[ImageType.UNITS_4][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Units4 = this.imageDic[ImageType.UNITS_4][PathType.PATH1];
                        break;
                }

                switch (data[40] >> 4 & 0x01)
                {
                    case 0:
                        this.ImagePath_Units5 = this.imageDic[ImageType.UNITS_5][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Units5 = this.imageDic[ImageType.UNITS_5][PathType.PATH1];
                        break;
                }

                // For data[40] = 0x20, shifting right by five gives 1, which selects PATH2. For
                // 0x40 the field is 2, which selects PATH1. A value of 3 leaves the image as it
                // was.
                switch (data[40] >> 5 & 0x03)
                {
                    case 0:
                        this.ImagePath_Units6 = this.imageDic[ImageType.UNITS_6][PathType.HIDE];
                        break;
                    case 1:
                        this.ImagePath_Units6 = this.imageDic[ImageType.UNITS_6][PathType.PATH2];
                        break;
                    case 2:
                        this.ImagePath_Units6 = this.imageDic[ImageType.UNITS_6][PathType.PATH1];
                        break;
                }

                #endregion
                //key lamp
                this.IsOutput = (data[41] & 0x01) == 0x01 ? true : false;
                // Bit 0 of data[41] sets IsOutput and bit 1 sets IsSync; the other bits of that
                // byte are not read. Both flags are written on every successful sync, unlike the
                // switch blocks, which can leave a property unchanged.
                this.IsSync = (data[41] >> 1 & 0x01) == 0x01 ? true : false;
                // This is reached only if every copy and lookup above completed. If an exception
                // is thrown partway, the properties assigned up to that point keep their new
                // values.
                result = true;
            }
            else
            { 
                // Only a negative result from Read leads here. The caller's arrays then still hold
                // whatever they held before the call.
                result = false; 
            }
            #endregion

            // True means all four caller arrays were refreshed from this frame. False means
            // nothing was touched.
            return result;
        }

        #endregion

    }
}
