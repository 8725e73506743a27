/*
 * Holds the state a storage view binds to: a channel choice and a storage-type choice, each with a
 * lazily built option list, plus a collection of StorageData rows. Selections notify through the
 * inherited OnPropertyChanged when set, while the option-list setters replace the list silently.
 * The row collection is created empty in the constructor. Each row carries its own index, file
 * name parts and three uint-typed commands that stay null until assigned.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Virtual_Console.TinyMVVM;



namespace Virtual_Console.View
{
    public class StorageItemViewModel : BaseNotifyPropertyChanged
    {
        #region LocationItem 数据类
        /// <summary>
        /// This is a type of its own, separate from SettingItemViewModel.LocationItem despite
        /// having the same members. Items from one view model therefore cannot be stored in the
        /// other's selection properties.
        /// </summary>
        public class LocationItem
        {
            public int ID { set; get; }
            public string Code { set; get; }
            public string Info { set; get; }
        }
        #endregion

        #region 属性
        /*         Storage           */
        private LocationItem _selectLocation_CHSel;
        public LocationItem SelectLocation_CHSel
        {
            set
            {
                _selectLocation_CHSel = value;
                OnPropertyChanged(() => SelectLocation_CHSel);
            }
            get { return _selectLocation_CHSel; }
        }

        private ObservableCollection<LocationItem> _locationSource_CHSel;
        public ObservableCollection<LocationItem> LocationSource_CHSel
        {
            get
            {
                // The first read builds the CH1 to CH3 entries with Code equal to Info. Later
                // reads return that same collection unless the setter has replaced it or stored
                // null.
                if (_locationSource_CHSel == null)
                {
                    _locationSource_CHSel = new ObservableCollection<LocationItem>()
                    {
                        new LocationItem(){ID = 1,Code = "CH1",Info = "CH1"},
                        new LocationItem(){ID = 2,Code = "CH2",Info = "CH2"},
                        new LocationItem(){ID = 3,Code = "CH3",Info = "CH3"},
                        
                    };
                }
                return _locationSource_CHSel;
            }
            set
            {
                _locationSource_CHSel = value;
            }
        }

        private LocationItem _selectLocation_StorageType;
        public LocationItem SelectLocation_StorageType
        {
            set
            {
                _selectLocation_StorageType = value;
                OnPropertyChanged(() => SelectLocation_StorageType);
            }
            get { return _selectLocation_StorageType; }
        }

        private ObservableCollection<LocationItem> _locationSource_StorageType;
        public ObservableCollection<LocationItem> LocationSource_StorageType
        {
            get
            {
                if (_locationSource_StorageType == null)
                {
                    // Two entries, each with the same text for Code and Info.
                    _locationSource_StorageType = new ObservableCollection<LocationItem>()
                    {
                        new LocationItem(){ID = 1,Code = "Timer",Info = "Timer"},
                        new LocationItem(){ID = 2,Code = "Delayer",Info = "Delayer"}
                        
                    };
                }
                return _locationSource_StorageType;
            }
            set
            {
                _locationSource_StorageType = value;
            }
        }

        /// <summary>
        /// A public field rather than a property, filled with an empty collection by the
        /// constructor. Nothing in this class adds rows to it.
        /// </summary>
        public ObservableCollection<StorageData> _storagedata;      
        #endregion

        //构造函数
        public StorageItemViewModel()
        {
            // Created here so the collection is non-null from construction; it starts with zero
            // rows.
            _storagedata = new ObservableCollection<StorageData>();

        }
        //整体数据类
        public class StorageData:BaseNotifyPropertyChanged
        {

            /// <summary>
            /// StorageInfo is unsigned, so it cannot hold a negative number. Like the other row
            /// properties, it notifies on every set, even when the value is unchanged.
            /// </summary>
            private uint _StorageInfo;
            public uint StorageInfo
            {
                set
                {
                    _StorageInfo = value;
                    OnPropertyChanged(() => StorageInfo);
                }
                get
                {
                    return _StorageInfo;
                }
            }
            /// <summary>
            /// Index is an int with no link to the row's position in _storagedata; it holds
            /// whatever the caller assigns.
            /// </summary>
            private int _Index;
            public int Index
            {
                set
                {
                    _Index = value;
                    OnPropertyChanged(() => Index);
                }
                get
                {
                    return _Index;
                }
            }

            /// <summary>
            /// History_FileName, FileName and FileSuffix are separate strings, and nothing here
            /// combines them into a path.
            /// </summary>
            private string _History_FileName;
            public string History_FileName
            {
                set
                {
                    _History_FileName = value;
                    OnPropertyChanged(() => History_FileName);
                }
                get
                {
                    return _History_FileName;
                }
            }

            private string _FileName;
            public string FileName
            {
                set
                {
                    _FileName = value;
                    OnPropertyChanged(() => FileName);
                }
                get
                {
                    return _FileName;
                }
            }

            private string _FileSuffix;
            public string FileSuffix
            {
                set
                {
                    _FileSuffix = value;
                    OnPropertyChanged(() => FileSuffix);
                }
                get
                {
                    return _FileSuffix;
                }
            }

           
            //3个按键执行的命令
            public RelayCommandT<uint> ExecuteComandRename
            {
                // The three command properties are auto-properties without notification, so
                // assigning one after a view has bound to the row is not announced. Each command
                // takes a uint parameter and is null until set.
                set;
                get;
            }

            public RelayCommandT<uint> ExecuteComandSave
            {
                set;
                get;
            }

            public RelayCommandT<uint> ExecuteComandLoad
            {
                set;
                get;
            }
        }


    }
}
