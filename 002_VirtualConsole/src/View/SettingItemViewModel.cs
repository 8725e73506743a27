/*
 * Holds the state a settings view binds to: two channels' voltage, current, OVP and OCP numbers, a
 * set of option selections, and the network address fields. Each numeric or selection property
 * keeps a private backing field. On every set it stores the value and then calls the inherited
 * OnPropertyChanged with a lambda naming itself, so listeners learn of the change by property
 * name. Each option list is built lazily by its getter, and later reads return the same
 * collection. The selected item for each setting is stored separately as one LocationItem
 * reference. IP, subnet mask and gateway each hold four text fields in their own notifying object.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Virtual_Console.TinyMVVM;


namespace Virtual_Console.View
{    
    public class SettingItemViewModel : BaseNotifyPropertyChanged
    {
        #region LocationItem 数据类
        /// <summary>
        /// One option in a selection list. ID numbers the entries from 1 in list order, Code is the
        /// value string and Info is the text shown. ID and Code do not have to match: in the IP
        /// mode list, ID 1 has Code "1" but ID 2 has Code "0".
        /// </summary>
        public class LocationItem
        {
            public int ID { set; get; }
            public string Code { set; get; }
            public string Info { set; get; }
        }
        #endregion

        #region 属性
        /*         General           */
        private bool _IP_Expanded = false;
        /// <summary>
        /// Starts false. The setter has no comparison, so it stores and notifies even when the new
        /// value equals the old one.
        /// </summary>
        public bool IP_Expanded
        {
            set
            {
                _IP_Expanded = value;
                // The field is assigned before notifying, so a handler that reads IP_Expanded
                // during the notification gets the new value. Every setter in this file keeps the
                // same order.
                OnPropertyChanged(() => IP_Expanded);
            }
            get { return _IP_Expanded; }
        }

        /// <summary>
        /// Defaults to Hidden, which in WPF keeps the element's layout space while not drawing it,
        /// unlike Collapsed.
        /// </summary>
        private Visibility _IP_Visible = Visibility.Hidden;
        public Visibility IP_Visible
        {
            set
            {
                _IP_Visible = value;
                OnPropertyChanged(() => IP_Visible);
            }
            get { return _IP_Visible; }
        }


        /*         P1  CH1/CH        */
        private double _voltage_CH1;
        /// <summary>
        /// Channel 1 numbers are plain doubles with no range or sign check. Any value, including
        /// NaN or a negative number, is stored and announced as given.
        /// </summary>
        public double Voltage_CH1
        {
            set
            {
                _voltage_CH1 = value;
                OnPropertyChanged(() => Voltage_CH1);
            }
            get { return _voltage_CH1; }
        }

        private double _current_CH1;
        public double Current_CH1
        {
            set
            {
                _current_CH1 = value;
                OnPropertyChanged(() => Current_CH1);
            }
            get { return _current_CH1; }
        }

        /// <summary>
        /// OVP and OCP are kept as independent values. Nothing here relates them to Voltage_CH1 or
        /// Current_CH1, or rejects a limit below the set value.
        /// </summary>
        private double _OVP_CH1;
        public double OVP_CH1
        {
            set
            {
                _OVP_CH1 = value;
                OnPropertyChanged(() => OVP_CH1);
            }
            get { return _OVP_CH1; }
        }

        private double _OCP_CH1;
        public double OCP_CH1
        {
            set
            {
                _OCP_CH1 = value;
                OnPropertyChanged(() => OCP_CH1);
            }
            get { return _OCP_CH1; }
        }
        
        /*         P2  CH2/CH        */
        private double _voltage_CH2;
        /// <summary>
        /// Channel 2 mirrors channel 1 property for property with its own fields. Changing one
        /// channel never raises a notification for the other.
        /// </summary>
        public double Voltage_CH2
        {
            set
            {
                _voltage_CH2 = value;
                OnPropertyChanged(() => Voltage_CH2);
            }
            get { return _voltage_CH2; }
        }
        private double _current_CH2;
        public double Current_CH2
        {
            set
            {
                _current_CH2 = value;
                OnPropertyChanged(() => Current_CH2);
            }
            get { return _current_CH2; }
        }
        private double _OVP_CH2;
        public double OVP_CH2
        {
            set
            {
                _OVP_CH2 = value;
                OnPropertyChanged(() => OVP_CH2);
            }
            get { return _OVP_CH2; }
        }
        private double _OCP_CH2;
        public double OCP_CH2
        {
            set
            {
                _OCP_CH2 = value;
                OnPropertyChanged(() => OCP_CH2);
            }
            get { return _OCP_CH2; }
        }

        /*         P3  SW/CHSel     OutPut/CH3       AutoLock/OTP     Language/IPMode     Brightness  */
        private LocationItem _selectLocation_CH1SW;
        /// <summary>
        /// Each selection holds a reference to one LocationItem and is null until first set. The
        /// setter does not check that the item belongs to any LocationSource list, so any instance,
        /// or null, is accepted.
        /// </summary>
        public LocationItem SelectLocation_CH1SW
        {
            set
            {
                _selectLocation_CH1SW = value;
                OnPropertyChanged(() => SelectLocation_CH1SW);
            }
            get { return _selectLocation_CH1SW; }
        }

        private LocationItem _selectLocation_CH1Track;
        public LocationItem SelectLocation_CH1Track
        {
            set
            {
                _selectLocation_CH1Track = value;
                OnPropertyChanged(() => SelectLocation_CH1Track);
            }
            get { return _selectLocation_CH1Track; }
        }

        private LocationItem _selectLocation_CH2SW;
        public LocationItem SelectLocation_CH2SW
        {
            set
            {
                _selectLocation_CH2SW = value;
                OnPropertyChanged(() => SelectLocation_CH2SW);
            }
            get { return _selectLocation_CH2SW; }
        }

        private LocationItem _selectLocation_CH2Track;
        public LocationItem SelectLocation_CH2Track
        {
            set
            {
                _selectLocation_CH2Track = value;
                OnPropertyChanged(() => SelectLocation_CH2Track);
            }
            get { return _selectLocation_CH2Track; }
        }

        private LocationItem _selectLocation_CH3SW;
        public LocationItem SelectLocation_CH3SW
        {
            set
            {
                _selectLocation_CH3SW = value;
                OnPropertyChanged(() => SelectLocation_CH3SW);
            }
            get { return _selectLocation_CH3SW; }
        }

        private LocationItem _selectLocation_CH3Output;
        public LocationItem SelectLocation_CH3Output
        {
            set
            {
                _selectLocation_CH3Output = value;
                OnPropertyChanged(() => SelectLocation_CH3Output);
            }
            get { return _selectLocation_CH3Output; }
        }

        private LocationItem _selectLocation_AutoLock;
        public LocationItem SelectLocation_AutoLock
        {
            set
            {
                _selectLocation_AutoLock = value;
                OnPropertyChanged(() => SelectLocation_AutoLock);
            }
            get { return _selectLocation_AutoLock; }
        }

        private LocationItem _selectLocation_OTP;
        public LocationItem SelectLocation_OTP
        {
            set
            {
                _selectLocation_OTP = value;
                OnPropertyChanged(() => SelectLocation_OTP);
            }
            get { return _selectLocation_OTP; }
        }

        private LocationItem _selectLocation_Language;
        public LocationItem SelectLocation_Language
        {
            set
            {
                _selectLocation_Language = value;
                OnPropertyChanged(() => SelectLocation_Language);
            }
            get { return _selectLocation_Language; }
        }

        private LocationItem _selectLocation_Brightness;
        public LocationItem SelectLocation_Brightness
        {
            set
            {
                _selectLocation_Brightness = value;
                OnPropertyChanged(() => SelectLocation_Brightness);
            }
            get { return _selectLocation_Brightness; }
        }

        private LocationItem _selectLocation_IPMode;
        public LocationItem SelectLocation_IPMode
        {
            set
            {
                _selectLocation_IPMode = value;
                OnPropertyChanged(() => SelectLocation_IPMode);
            }
            get { return _selectLocation_IPMode; }
        }

        /// <summary>
        /// The backing fields for the option lists start null, and each getter builds its default
        /// list on first read.
        /// </summary>
        private ObservableCollection<LocationItem> _locationSource_SW;
        public ObservableCollection<LocationItem> LocationSource_SW
        {
            get 
            {
                // The first get fills the field, and later gets return that same collection, so a
                // selection taken from it stays reference-equal to its entries. If the setter
                // stores null, the next get rebuilds a fresh default list whose items are new
                // instances and no longer equal any earlier selection.
                if (_locationSource_SW == null)
                {
                    _locationSource_SW = new ObservableCollection<LocationItem>()
                    {
                        new LocationItem(){ID = 1,Code = "0",Info = "OFF"},
                        new LocationItem(){ID = 2,Code = "1",Info = "ON"},

                    };
                }
                return _locationSource_SW;
            }
            // Replaces the list without calling OnPropertyChanged, unlike the selection setters,
            // so no property-change notification goes out for the swap.
            set
            {
                _locationSource_SW = value;
            }
        }

        private ObservableCollection<LocationItem> _locationSource_CH3Output;
        public ObservableCollection<LocationItem> LocationSource_CH3Output
        {
            get
            {
                if (_locationSource_CH3Output == null)
                {
                    // Code and Info are the same numeric text for each entry. For example, ID 3
                    // gives Code "5" and Info "5".
                    _locationSource_CH3Output = new ObservableCollection<LocationItem>()
                    {
                        new LocationItem(){ID = 1,Code = "2.5",Info = "2.5"},
                        new LocationItem(){ID = 2,Code = "3.3",Info = "3.3"},
                        new LocationItem(){ID = 3,Code = "5",Info = "5"},

                    };
                }
                return _locationSource_CH3Output;
            }
            set
            {
                _locationSource_CH3Output = value;
            }
        }

        private ObservableCollection<LocationItem> _locationSource_AutoLock;
        public ObservableCollection<LocationItem> LocationSource_AutoLock
        {
            get
            {
                if (_locationSource_AutoLock == null)
                {
                    // Only the first entry takes its display text from the resources (P_CLOSE),
                    // while the others use fixed text. Each Code ("OFF", "10M", "30M", "60M")
                    // differs from its Info.
                    _locationSource_AutoLock = new ObservableCollection<LocationItem>()
                    {
                        new LocationItem(){ID = 1,Code = "OFF",Info = Properties.Resources.P_CLOSE},
                        new LocationItem(){ID = 2,Code = "10M",Info = "10min"},
                        new LocationItem(){ID = 3,Code = "30M",Info = "30min"},
                        new LocationItem(){ID = 4,Code = "60M",Info = "60min"}

                    };
                }
                return _locationSource_AutoLock;
            }
            set
            {
                _locationSource_AutoLock = value;
            }
        }

        private ObservableCollection<LocationItem> _locationSource_Language;
        public ObservableCollection<LocationItem> LocationSource_Language
        {
            get
            {
                if (_locationSource_Language == null)
                {
                    // Both display texts are read from Properties.Resources when this list is
                    // first built and stored as plain strings. A later change of resource culture
                    // does not refresh Info on an already built list.
                    _locationSource_Language = new ObservableCollection<LocationItem>()
                    {
                        new LocationItem(){ID = 1,Code = "CHINese",Info = Properties.Resources.P_CHINESE},
                        new LocationItem(){ID = 2,Code = "ENGLish",Info = Properties.Resources.P_ENGLISH}         
                    };
                }
                return _locationSource_Language;
            }
            set
            {
                _locationSource_Language = value;
            }
        }

        private ObservableCollection<LocationItem> _locationSource_Brightness;
        public ObservableCollection<LocationItem> LocationSource_Brightness
        {
            get
            {
                if (_locationSource_Brightness == null)
                {
                    // Five steps from 20 to 100. Code is the number alone and Info is the same
                    // number with a percent sign: ID 4 gives Code "80" and Info "80%".
                    _locationSource_Brightness = new ObservableCollection<LocationItem>()
                    {
                        new LocationItem(){ID = 1,Code = "20",Info = "20%"},
                        new LocationItem(){ID = 2,Code = "40",Info = "40%"},
                        new LocationItem(){ID = 3,Code = "60",Info = "60%"},
                        new LocationItem(){ID = 4,Code = "80",Info = "80%"},
                        new LocationItem(){ID = 5,Code = "100",Info = "100%"}

                    };
                }
                return _locationSource_Brightness;
            }
            set
            {
                _locationSource_Brightness = value;
            }
        }

        private ObservableCollection<LocationItem> _locationSource_IPMode;
        public ObservableCollection<LocationItem> LocationSource_IPMode
        {
            get
            {
                if (_locationSource_IPMode == null)
                {
                    // Here the Code order runs against ID: ID 1 is Code "1" (P_AUTO) and ID 2 is
                    // Code "0" (P_MANUAL). Code that maps a selection to a value must read Code,
                    // not ID.
                    _locationSource_IPMode = new ObservableCollection<LocationItem>()
                    {
                        new LocationItem(){ID = 1,Code = "1",Info = Properties.Resources.P_AUTO},
                        new LocationItem(){ID = 2,Code = "0",Info = Properties.Resources.P_MANUAL}
                    };
                }
                return _locationSource_IPMode;
            }
            set
            {
                _locationSource_IPMode = value;
            }
        }
        #endregion

        #region IP数据
        /// <summary>
        /// A nested notifying holder for one dotted address, split into four text fields. The
        /// fields are strings, and nothing here parses, range-checks or joins them.
        /// </summary>
        public class IPAddress : BaseNotifyPropertyChanged
        {
            string _Field1;
            public string Field1
            {
                // Uses the same store-then-notify pattern on this object's own notification. A
                // change to IP.Field1 is therefore raised by the IP object, not by
                // SettingItemViewModel.
                set { _Field1 = value; OnPropertyChanged(() => Field1); }
                get { return _Field1; }
            }

            string _Field2;
            public string Field2
            {
                set { _Field2 = value; OnPropertyChanged(() => Field2); }
                get { return _Field2; }
            }

            string _Field3;
            public string Field3
            {
                set { _Field3 = value; OnPropertyChanged(() => Field3); }
                get { return _Field3; }
            }

            string _Field4;
            public string Field4
            {
                set { _Field4 = value; OnPropertyChanged(() => Field4); }
                get { return _Field4; }
            }
        }

        /// <summary>
        /// Three separate instances are created with the view model and never replaced here. They
        /// are public fields rather than properties, and each starts with all four fields null.
        /// </summary>
        public IPAddress IP = new IPAddress();
        public IPAddress SubNetMask = new IPAddress();
        public IPAddress GateWay = new IPAddress();
        #endregion
    }
}
