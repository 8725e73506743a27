using System;
using System.Collections.ObjectModel;
using Virtual_Console.TinyMVVM;

namespace Virtual_Console.View
{
    /// <summary>
    /// Timer view-model: ten sequence rows plus the channel, cycle, group range, end state and
    /// switch choices of the timer tab.
    /// </summary>
    public class TimerItemViewModel : BaseNotifyPropertyChanged
    {
        #region 設定參數值 & Clsaa & Function
        private LocationItem _selectLocation_TimerSW;
        private LocationItem _selectLocation_CHSel;
        private LocationItem _selectLocation_EndState;

        /// <summary>
        /// The selections start as null; the sync and the status refresh set them to items of the
        /// matching lists.
        /// </summary>
        public LocationItem SelectLocation_TimerSW
        {
            get { return _selectLocation_TimerSW; }
            set
            {
                _selectLocation_TimerSW = value;
                this.OnPropertyChanged(() => SelectLocation_TimerSW);
            }
        }

        public LocationItem SelectLocation_CHSel
        {
            get { return _selectLocation_CHSel; }
            set
            {
                _selectLocation_CHSel = value;
                this.OnPropertyChanged(() => SelectLocation_CHSel);
            }
        }

        public LocationItem SelectLocation_EndState
        {
            get { return _selectLocation_EndState; }
            set
            {
                _selectLocation_EndState = value;
                this.OnPropertyChanged(() => SelectLocation_EndState);
            }
        }

        private ObservableCollection<LocationItem> _locationSource_SW;
        private ObservableCollection<LocationItem> _locationSource_CHSel;
        private ObservableCollection<LocationItem> _locationSource_EndState;

        /// <summary>
        /// Entry 0 is OFF and entry 1 is ON, so a status bit indexes the list directly.
        /// </summary>
        public ObservableCollection<LocationItem> LocationSource_SW
        {
            get
            {
                if (_locationSource_SW == null)
                    _locationSource_SW = new ObservableCollection<LocationItem>
                    {
                        new LocationItem { ID = 1, Code = "0", Info = "OFF" },
                        new LocationItem { ID = 2, Code = "1", Info = "ON" }
                    };
                return _locationSource_SW;
            }

            set { _locationSource_SW = value; }
        }

        /// <summary>
        /// Entry n is channel n + 1, matching the instrument field of the status word.
        /// </summary>
        public ObservableCollection<LocationItem> LocationSource_CHSel
        {
            get
            {
                if (_locationSource_CHSel == null)
                    _locationSource_CHSel = new ObservableCollection<LocationItem>
                    {
                        new LocationItem { ID = 1, Code = "CH1", Info = "CH1" },
                        new LocationItem { ID = 2, Code = "CH2", Info = "CH2" },
                        new LocationItem { ID = 3, Code = "CH3", Info = "CH3" }
                    };
                return _locationSource_CHSel;
            }

            set { _locationSource_CHSel = value; }
        }

        public ObservableCollection<LocationItem> LocationSource_EndState
        {
            get
            {
                if (_locationSource_EndState == null)
                    _locationSource_EndState = new ObservableCollection<LocationItem>
                    {
                        new LocationItem { ID = 1, Code = "OFF", Info = Properties.Resources.P_OUTPUT_CLOSE },
                        new LocationItem { ID = 2, Code = "LAST", Info = Properties.Resources.P_OUTPUT_HOLD }
                    };
                return _locationSource_EndState;
            }

            set { _locationSource_EndState = value; }
        }

        /// <summary>
        /// Code is the value sent for the selection, and Info is the text shown for it.
        /// </summary>
        public class LocationItem
        {
            public int ID { get; set; }
            public string Code { get; set; }
            public string Info { get; set; }
        }

        public TimerItemViewModel()
        {
            RangMin = 1;
            RangMax = 10;

            // Exactly ten rows, Index 1 to 10: the ":TIMEr:PARAmeter? 1,10" reply fills them in
            // order.
            _timerdata = new ObservableCollection<TimerData>();
            for (int i = 1; i <= 10; i++)
            {
                _timerdata.Add(new TimerData() { Index = i });
            }
        }
        #endregion

        public ObservableCollection<TimerData> _timerdata;
        public class TimerData : BaseNotifyPropertyChanged
        {
            public RelayCommandT<int> ExecuteComand { get; set; }

            public TimerData()
            {
                // Every row starts checked and with an editable current; CH3 rows have the current
                // disabled by the window.
                IsChecked = true;
                CurrentIsEnabled = true;
            }

            private bool _IsChecked;
            public bool IsChecked
            {
                get { return _IsChecked; }
                set
                {
                    _IsChecked = value;
                    this.OnPropertyChanged(() => IsChecked);
                }
            }

            private int _Index;
            public int Index
            {
                get { return _Index; }
                set
                {
                    _Index = value;
                    this.OnPropertyChanged(() => Index);
                }
            }

            private double _Voltage;
            public double Voltage
            {
                get { return _Voltage; }
                set
                {
                    _Voltage = value;
                    this.OnPropertyChanged(() => Voltage);
                }
            }

            private double _Current;
            public double Current
            {
                get { return _Current; }
                set
                {
                    _Current = value;
                    this.OnPropertyChanged(() => Current);
                }
            }

            private double _Time;
            public double Time
            {
                get { return _Time; }
                set
                {
                    _Time = value;
                    this.OnPropertyChanged(() => Time);
                }
            }

            /// <summary>
            /// The upper limit of the current box, set by the window from the model.
            /// </summary>
            private double _MaxCurrent;
            public double MaxCurrent
            {
                get { return _MaxCurrent; }
                set
                {
                    _MaxCurrent = value;
                    this.OnPropertyChanged(() => MaxCurrent);
                }
            }

            private bool _CurrentIsEnabled;
            public bool CurrentIsEnabled
            {
                get { return _CurrentIsEnabled; }
                set
                {
                    _CurrentIsEnabled = value;
                    this.OnPropertyChanged(() => CurrentIsEnabled);
                }
            }
        }

        private int _Cycles;
        public int Cycles
        {
            get { return _Cycles; }
            set
            {
                _Cycles = value;
                this.OnPropertyChanged(() => Cycles);
            }
        }

        /// <summary>
        /// The first and last row of the group range run, 1 to 10.
        /// </summary>
        private int _RangMin;
        public int RangMin
        {
            get { return _RangMin; }
            set
            {
                _RangMin = value;
                this.OnPropertyChanged(() => RangMin);
            }
        }

        private int _RangMax;
        public int RangMax
        {
            get { return _RangMax; }
            set
            {
                _RangMax = value;
                this.OnPropertyChanged(() => RangMax);
            }
        }
    }
}
