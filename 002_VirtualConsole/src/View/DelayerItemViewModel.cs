/*
 * Holds the settings behind a delayer view. Four selected options each come from a fixed option
 * list that is built the first time it is read. Ten step rows each carry an index, a time, an
 * enabled flag and an OFF/ON output choice. Cycles, a min/max range and a stop-when value sit
 * alongside them. Each property setter stores its value and then calls OnPropertyChanged with that
 * property, so bound views can refresh.
 */
using System;
using System.Collections.ObjectModel;
using Virtual_Console.TinyMVVM;

namespace Virtual_Console.View
{
    public class DelayerItemViewModel : BaseNotifyPropertyChanged
    {
        #region 設定參數值 & Clsaa & Function
        /// <summary>
        /// These four selections start null. Nothing in this class points them at an item of the
        /// matching LocationSource list, so nothing is chosen until a caller sets one.
        /// </summary>
        private LocationItem _selectLocation_DelayerSW;
        private LocationItem _selectLocation_CHSel;
        private LocationItem _selectLocation_EndState;
        private LocationItem _selectLocation_StopWhenType;

        public LocationItem SelectLocation_DelayerSW
        {
            get { return _selectLocation_DelayerSW; }
            set
            {
                _selectLocation_DelayerSW = value;
                this.OnPropertyChanged(() => SelectLocation_DelayerSW);
            }
        }

        public LocationItem SelectLocation_CHSel
        {
            get { return _selectLocation_CHSel; }
            set {
                _selectLocation_CHSel = value;
                this.OnPropertyChanged(() => SelectLocation_CHSel);
            }
        }

        public LocationItem SelectLocation_EndState
        {
            get { return _selectLocation_EndState; }
            set {
                _selectLocation_EndState = value;
                this.OnPropertyChanged(() => SelectLocation_EndState);
            }
        }

        public LocationItem SelectLocation_StopWhenType
        {
            get { return _selectLocation_StopWhenType; }
            set {
                _selectLocation_StopWhenType = value;
                this.OnPropertyChanged(() => SelectLocation_StopWhenType);
            }
        }

        private ObservableCollection<LocationItem> _locationSource_SW;
        private ObservableCollection<LocationItem> _locationSource_CHSel;
        private ObservableCollection<LocationItem> _locationSource_EndState;
        private ObservableCollection<LocationItem> _locationSource_StopWhenType;

        /// <summary>
        /// The list is built on first read and then kept. The setter swaps it without raising a
        /// change notification. Setting it to null makes the next read rebuild the default list.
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

        /// <summary>
        /// Here Code holds OFF or LAST, while Info takes its text from the resource strings rather
        /// than a literal.
        /// </summary>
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
        /// Seven options: NONE, then a less-than and a greater-than form for each of V, C and P.
        /// Code and Info are the same string.
        /// </summary>
        public ObservableCollection<LocationItem> LocationSource_StopWhenType
        {
            get
            {
                if (_locationSource_StopWhenType == null)
                    _locationSource_StopWhenType = new ObservableCollection<LocationItem>
                    {                        
                        new LocationItem { ID = 1, Code = "NONE", Info = "NONE" },
                        new LocationItem { ID = 2, Code = "<V", Info = "<V" },
                        new LocationItem { ID = 3, Code = ">V", Info = ">V" },
                        new LocationItem { ID = 4, Code = "<C", Info = "<C" },
                        new LocationItem { ID = 5, Code = ">C", Info = ">C" },
                        new LocationItem { ID = 6, Code = "<P", Info = "<P" },
                        new LocationItem { ID = 7, Code = ">P", Info = ">P" }
                    };
                return _locationSource_StopWhenType;
            }

            set { _locationSource_StopWhenType = value; }
        }                

        /// <summary>
        /// A plain option record with no change notification and no Equals override. Two items with
        /// equal fields are still different objects, and comparisons between them go by reference.
        /// </summary>
        public class LocationItem
        {
            public int ID { get; set; }
            public string Code { get; set; }
            public string Info { get; set; }
        }

        /// <summary>
        /// Sets the range before building the rows. RangMin is assigned while _RangMax is still 0,
        /// and RangMax is assigned next.
        /// </summary>
        public DelayerItemViewModel()
        {
            RangMin = 1;
            RangMax = 10;
            
            _delayerdata = new ObservableCollection<DelayerData>();
            // Creates ten rows with Index 1 to 10, each starting with a Time of 2.
            for(int i = 1; i <= 10; i++)
            {
                _delayerdata.Add(new DelayerData() { Index = i, Time = 2 });
            }

            // Runs only after all rows exist. Reading SelectionList builds that row's own OFF/ON
            // list, and element 0 (OFF) becomes the selection. The chosen item is then the same
            // object held in that row's list, not merely an equal copy.
            foreach (DelayerData dl in _delayerdata)
            {
                dl.OutputSel = dl.SelectionList[0];
            }
        }
        #endregion

        /// <summary>
        /// The step rows the constructor fills. It is a public field, so callers can replace or
        /// edit the collection directly.
        /// </summary>
        public ObservableCollection<DelayerData> _delayerdata;
        /// <summary>
        /// One step of the delayer. Each row has its own OutputSel and its own OFF/ON
        /// SelectionList.
        /// </summary>
        public class DelayerData : BaseNotifyPropertyChanged
        {
            public RelayCommandT<int> ExecuteComand { get; set; }

            public DelayerData()
            {
                // Every new row starts enabled.
                IsChecked = true;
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

            private double _Time;

            /// <summary>
            /// Stored as given. Nothing here limits or checks it.
            /// </summary>
            public double Time
            {
                get { return _Time; }
                set
                {
                    _Time = value;
                    this.OnPropertyChanged(() => Time);
                }
            }

            private LocationItem _OutputSel;

            public LocationItem OutputSel
            {
                get { return _OutputSel; }
                set
                {
                    _OutputSel = value;
                    this.OnPropertyChanged(() => OutputSel);
                }
            }
            
            private ObservableCollection<LocationItem> _selectionList;

            /// <summary>
            /// Lazily built per row, like the LocationSource lists. Replacing it does not change
            /// OutputSel, which may then point at an item outside the new list.
            /// </summary>
            public ObservableCollection<LocationItem> SelectionList
            {
                get
                {
                    if (_selectionList == null)
                        _selectionList = new ObservableCollection<LocationItem>
                        {                        
                            new LocationItem { ID = 1, Code = "OFF", Info = "OFF" },
                            new LocationItem { ID = 2, Code = "ON", Info = "ON" }                        
                        };
                    return _selectionList;
                }

                set { _selectionList = value; }
            }                     
        }

        private int _Cycles;
        /// <summary>
        /// Accepts any int, zero and negatives included.
        /// </summary>
        public int Cycles
        {
            get { return _Cycles; }
            set
            {
                _Cycles = value;
                this.OnPropertyChanged(() => Cycles);
            }
        }

        private int _RangMin;

        /// <summary>
        /// The getter can write to the field. If _RangMin exceeds _RangMax, the minimum is pulled
        /// down to the maximum and kept there, and no change notification is raised. For example,
        /// min 12 with max 10 reads as 10 and is stored as 10.
        /// </summary>
        public int RangMin
        {
            get {
                if (_RangMin > _RangMax)
                    _RangMin = _RangMax;
                return _RangMin; 
            }
            set 
            { 
                _RangMin = value;
                this.OnPropertyChanged(() => RangMin);
            }
        }

        private int _RangMax;

        /// <summary>
        /// This mirrors RangMin, but the maximum is raised to the minimum instead. Which getter
        /// runs first decides the result. With min 12 and max 10, reading RangMin first leaves both
        /// at 10, while reading RangMax first leaves both at 12. The setters themselves store any
        /// value unchecked.
        /// </summary>
        public int RangMax
        {
            get { 
                if(_RangMax < _RangMin)
                    _RangMax = _RangMin;
                return _RangMax; 
            }
            set 
            { 
                _RangMax = value;
                this.OnPropertyChanged(() => RangMax);
            }
        }

        private double _StopWhenVar;

        /// <summary>
        /// A plain stored value with no range check, held next to the stop-when selection.
        /// </summary>
        public double StopWhenVar
        {
            get { return _StopWhenVar; }
            set       
            {
                _StopWhenVar = value;
                this.OnPropertyChanged(() => StopWhenVar);
            }
        }
    }
}
