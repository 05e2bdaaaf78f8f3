using System;

using Microsoft.Xna.Framework;

namespace PlatformUtil.Settings
{
    /**
     * This class is used to represent individual settings in a game, with methods
     * provided for saving and loading the values.
     */
    public class GameSetting
    {

        #region Private fields

        /// <summary>
        /// Only the fields matching _dataType are meaningful. Every typed getter throws
        /// InvalidOperationException when the requested type differs.
        /// </summary>
        private int _intValue;
        private int _intMin;
        private int _intMax;

        private float _floatValue;
        private float _floatMin;
        private float _floatMax;

        private bool _boolValue;

        private String _strValue;
        private DateTime _dtValue;
        private Color _colorValue;
        private DataType _dataType;

        private SettingType _settingType;

        private String _name;

        private String[] _intValueNames;
        private bool _usesNames;

        #endregion

        #region Constructors

        /** Constructor. **/
        public GameSetting()
        {
            _name = String.Empty;
            _settingType = SettingType.GAME;
            _intMin = 0;
            _floatMin = 0;
            _usesNames = false;
        }

        /** Constructor. Takes a setting name and defines the setting type. **/
        public GameSetting(String name, SettingType type)
        {
            // _usesNames and _dataType keep their default values here. The data type must be set
            // before any typed getter will succeed.
            _name = name;
            _settingType = type;
            _intMin = 0;
            _floatMin = 0;
        }

        #endregion

        #region Properties

        /** Return the data type of the setting. **/
        public DataType TypeOfData
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        /** Return the setting type. **/
        public SettingType TypeOfSetting
        {
            get { return _settingType; }
            set { _settingType = value; }
        }

        /** Return the name of the setting. **/
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /** Return a value indicating whether the setting uses names. For example, the setting
         * could have the values True and False, or the settings could be a resolution of 640x480. **/
        public bool UsesNames
        {
            get { return _usesNames; }
        }

        public String[] IntValueNames
        {
            get { return _intValueNames; }
            set
            {
                // Names are only accepted on an INT setting, so the type must already be INT. A
                // null array throws after the field has been assigned.
                if (_dataType != DataType.INT)
                {
                    throw new InvalidOperationException("This is not an Int setting.");
                }

                _intValueNames = value;
                _intMin = 0;
                // The range becomes one value per name: 3 names give 0..2. The current value is
                // not moved into the new range.
                _intMax = _intValueNames.Length - 1;
                _usesNames = true;
            }
        }

        #endregion

        #region Methods

        /** Defines a mapping between the datatype and its corresponding string value. **/
        public static String getStringForDataType(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.INT: return "int";
                case DataType.FLOAT: return "float";
                case DataType.BOOL: return "bool";
                case DataType.STRING: return "String";
                case DataType.DATE_TIME: return "DateTime";
                case DataType.COLOR: return "Color";
            }
            // Types outside the switch map to an empty string, which then shows up in exception
            // messages.
            return String.Empty;
        }

        /** Returns the int value of the setting. **/
        public int getIntValue()
        {
            if (_dataType == DataType.INT)
            {
                return _intValue;
            }
            throw new InvalidOperationException("Requested type: int, Actual type: " +
                    getStringForDataType(_dataType));
        }

        /** Returns the int minimum value of the setting. **/
        public int getIntMin()
        {
            if (_dataType == DataType.INT)
            {
                return _intMin;
            }
            throw new InvalidOperationException("Requested type: int, Actual type: " +
                    getStringForDataType(_dataType));
        }

        /** Returns the int maximum value of the setting. **/
        public int getIntMax()
        {
            if (_dataType == DataType.INT)
            {
                return _intMax;
            }
            throw new InvalidOperationException("Requested type: int, Actual type: " +
                getStringForDataType(_dataType));
        }

        /** Returns the float value of the setting. **/
        public float getFloatValue()
        {
            if (_dataType == DataType.FLOAT)
            {
                return _floatValue;
            }
            throw new InvalidOperationException("Requested type: float, Actual type: " +
                getStringForDataType(_dataType));
        }

        /** Returns the float minimum value of the setting. **/
        public float getFloatMin()
        {
            if (_dataType == DataType.FLOAT)
            {
                return _floatMin;
            }
            throw new InvalidOperationException("Requested type: float, Actual type: " +
                getStringForDataType(_dataType));
        }

        /** Returns the float maximum value of the setting. **/
        public float getFloatMax()
        {
            if (_dataType == DataType.FLOAT)
            {
                return _floatMax;
            }
            throw new InvalidOperationException("Requested type: float, Actual type: " +
                getStringForDataType(_dataType));
        }

        /** Returns the boolean value of the setting. **/
        public bool getBoolValue()
        {
            if (_dataType == DataType.BOOL)
            {
                return _boolValue;
            }
            throw new InvalidOperationException("Requested type: bool, Actual type: " +
                getStringForDataType(_dataType));
        }

        /** Returns the String value of the setting. **/
        public String getStringValue()
        {
            if (_dataType == DataType.STRING)
            {
                return _strValue;
            }
            throw new InvalidOperationException("Requested type: String, Actual type: " +
                getStringForDataType(_dataType));
        }

        /** Returns the DateTime value of the setting. **/
        public DateTime getDateTimeValue()
        {
            if (_dataType == DataType.DATE_TIME)
            {
                return _dtValue;
            }
            throw new InvalidOperationException("Requested type: DateTime, Actual type: " +
                getStringForDataType(_dataType));
        }

        /** Returns the Color value of the setting. **/
        public Color getColorValue()
        {
            if (_dataType == DataType.COLOR)
            {
                return _colorValue;
            }
            throw new InvalidOperationException("Requested type: Color, Actual type: " +
                getStringForDataType(_dataType));
        }

        #endregion

        #region Setters

        /** Set the int value of this setting. **/
        public void setIntValue(int value)
        {
            // getIntMin and getIntMax throw unless the type is already INT. On a fresh setting,
            // call setIntMin, setIntMax or TypeOfData first.
            if (value < getIntMin())
            {
                // Out-of-range values wrap rather than clamp. With range 0..2, -1 becomes 2 and 3
                // becomes 0, which lets menus cycle through choices.
                _intValue = getIntMax();
            }
            else if (value > getIntMax())
            {
                _intValue = getIntMin();
            }
            else
            {
                _intValue = value;
            }
            _dataType = DataType.INT;
        }

        /** Set the int value of this setting's minimum value bound. **/
        public void setIntMin(int value)
        {
            // Unlike setIntValue, the bounds setters clamp the current value instead of wrapping
            // it. Neither checks that min stays below max.
            _intMin = value;
            // Bound checking
            if (_intValue < _intMin)
            {
                _intValue = _intMin;
            }
            // Any setter switches the setting to its own type without checking the previous type.
            _dataType = DataType.INT;
        }

        /** Set the int value of this setting's maximum value bound. **/
        public void setIntMax(int value)
        {
            _intMax = value;
            // Bound checking
            if (_intValue > _intMax)
            {
                _intValue = _intMax;
            }
            _dataType = DataType.INT;
        }

        /** Set the float value of this setting. **/
        public void setFloatValue(float value)
        {
            // Stored as given; the float min and max do not constrain it.
            _floatValue = value;
            _dataType = DataType.FLOAT;
        }

        /** Set the float maximum value of this setting. **/
        public void setFloatMax(float value)
        {
            _floatMax = value;
            _dataType = DataType.FLOAT;
        }

        /** Set the float minimum value of this setting. **/
        public void setFloatMin(float value)
        {
            _floatMin = value;
            _dataType = DataType.FLOAT;
        }

        /** Set the boolean value of this setting. **/
        public void setBoolValue(bool value)
        {
            _boolValue = value;
            _dataType = DataType.BOOL;
        }

        /** Set the String value of this setting. **/
        public void setStringValue(String value)
        {
            _strValue = value;
            _dataType = DataType.STRING;
        }

        /** Set the DateTime value of this setting. **/
        public void setDateTimeValue(DateTime value)
        {
            _dtValue = value;
            _dataType = DataType.DATE_TIME;
        }

        /** Set the Color value of this setting. **/
        public void setColorValue(Color value)
        {
            _colorValue = value;
            _dataType = DataType.COLOR;
        }

        #endregion

    }
}
