/*
 * Keeps named game settings in a dictionary and saves them to, and loads them from, a text file in
 * an XNA storage container. Typed getters throw when a name is missing, while typed setters update
 * the existing setting or add a new one of type GAME, so loading can fill a library from scratch.
 * loadSettings reads one setting per line as name;type;value, converts the integer type code to
 * DataType and dispatches to the matching setter. persistSettings writes the dictionary back in
 * the same layout, so written values load again, apart from colours, which the loader skips. Both
 * open the same container by name and use the same file path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace PlatformUtil.Settings
{
    public class SettingsLibrary
    {
        // used to load from Settings File
        private const int COL_SETTING_NAME  = 0;
        /// <summary>
        /// Field positions within one semicolon-separated line of the settings file.
        /// </summary>
        private const int COL_DATA_TYPE     = 1;
        private const int COL_VALUE         = 2;

        /// <summary>
        /// Keyed by setting name with the default string comparer, so names are case-sensitive.
        /// </summary>
        private Dictionary<string, GameSetting> _dict;

        public SettingsLibrary() 
        {
            _dict = new Dictionary<string, GameSetting>();
        }

        public SettingsLibrary(int capacity)
        {
            _dict = new Dictionary<string, GameSetting>(capacity);
        }

        /// <summary>
        /// Returns the live dictionary, not a copy; changes made through it affect this library
        /// directly.
        /// </summary>
        public Dictionary<string, GameSetting> getDictionary()
        {
            return _dict;
        }

        /// <summary>
        /// Adds a new setting to the settings library, with the default value
        /// </summary>
        /// <param name="name">name of the setting to add</param>
        /// <param name="type">type of setting; either GAME or SYSTEM</param>
        public GameSetting addSetting(string name, SettingType type)
        {
            // Dictionary.Add throws ArgumentException if the name already exists, so this cannot
            // replace a setting; the typed setters do that.
            GameSetting retVal = new GameSetting(name, type);
            _dict.Add(name, retVal);
            return retVal;
        }

        public bool deleteSetting(string name)
        {
            // Returns false when no setting had that name.
            return _dict.Remove(name);
        }

        public GameSetting getSetting(string name)
        {
            GameSetting gs = null;

            // TryGetValue leaves gs null when the name is absent, so callers get null instead of
            // an exception.
            _dict.TryGetValue(name, out gs);

            return gs;
        }

        // included a LOT of functions to help out for setting/getting properties; just shortcuts
        public int getIntSetting(string name)
        {
            // A missing name throws InvalidOperationException that names the setting; every typed
            // getter below follows the same pattern.
            GameSetting gs = getSetting(name);
            if (gs != null)
            {
                return getSetting(name).getIntValue();
            }
            else
            {
                throw new InvalidOperationException("Setting \"" + name + "\" not found!");
            }
        }

        public float getFloatSetting(string name)
        {
            GameSetting gs = getSetting(name);
            if (gs != null)
            {
                return getSetting(name).getFloatValue();
            }
            else
            {
                throw new InvalidOperationException("Setting \"" + name + "\" not found!");
            }
        }

        public bool getBoolSetting(string name)
        {
            GameSetting gs = getSetting(name);
            if (gs != null)
            {
                return getSetting(name).getBoolValue();
            }
            else
            {
                throw new InvalidOperationException("Setting \"" + name + "\" not found!");
            }
        }

        public string getStringSetting(string name)
        {
            GameSetting gs = getSetting(name);
            if (gs != null)
            {
                return getSetting(name).getStringValue();
            }
            else
            {
                throw new InvalidOperationException("Setting \"" + name + "\" not found!");
            }
        }

        public DateTime getDateTimeSetting(string name)
        {
            GameSetting gs = getSetting(name);
            if (gs != null)
            {
                return getSetting(name).getDateTimeValue();
            }
            else
            {
                throw new InvalidOperationException("Setting \"" + name + "\" not found!");
            }
        }

        public Color getColorSetting(string name)
        {
            GameSetting gs = getSetting(name);
            if (gs != null)
            {
                return getSetting(name).getColorValue();
            }
            else
            {
                throw new InvalidOperationException("Setting \"" + name + "\" not found!");
            }
        }

        public void setIntSetting(string name, int value)
        {
            // Updates in place when found; otherwise creates a GAME-type setting holding this
            // value. Every typed setter below behaves the same way.
            GameSetting gs = getSetting(name);
            if (gs != null)
            {
                gs.setIntValue(value);
            }
            else
            {
                gs = new GameSetting(name, SettingType.GAME);
                gs.setIntValue(value);
                _dict.Add(name, gs);
            }
        }

        public void setFloatSetting(string name, float value)
        {

            GameSetting gs = getSetting(name);
            if (gs != null)
            {
                gs.setFloatValue(value);
            }
            else
            {
                gs = new GameSetting(name, SettingType.GAME);
                gs.setFloatValue(value);
                _dict.Add(name, gs);
            }
        }

        public void setBoolSetting(string name, bool value)
        {
            GameSetting gs = getSetting(name);

            if (gs != null)
            {
                gs.setBoolValue(value);
            }
            else
            {
                gs = new GameSetting(name, SettingType.GAME);
                gs.setBoolValue(value);
                _dict.Add(name, gs);
            }
        }

        public void setStringSetting(string name, string value)
        {
            GameSetting gs = getSetting(name);

            if (gs != null)
            {
                gs.setStringValue(value);
            }
            else
            {
                gs = new GameSetting(name, SettingType.GAME);
                gs.setStringValue(value);
                _dict.Add(name, gs);
            }
        }

        public void setDateTimeSetting(string name, DateTime value)
        {
            GameSetting gs = getSetting(name);

            if (gs != null)
            {
                gs.setDateTimeValue(value);
            }
            else
            {
                gs = new GameSetting(name, SettingType.GAME);
                gs.setDateTimeValue(value);
                _dict.Add(name, gs);
            }
        }

        public void setColorSetting(string name, Color value)
        {
            GameSetting gs = getSetting(name);

            if (gs != null)
            {
                gs.setColorValue(value);
            }
            else
            {
                gs = new GameSetting(name, SettingType.GAME);
                gs.setColorValue(value);
                _dict.Add(name, gs);
            }
        }

        private StorageContainer openContainer(StorageDevice device, string name)
        {
            // Opens the container synchronously: waits on the async handle, then finishes the open
            // and closes the handle before returning.
            IAsyncResult result = device.BeginOpenContainer(name, null, null);
            result.AsyncWaitHandle.WaitOne();
            StorageContainer container = device.EndOpenContainer(result);
            result.AsyncWaitHandle.Close();
            return container;
        }

        public void loadSettings(StorageDevice device)
        {
            const string strStorageFile = "Settings/settings.qb";

            using (StorageContainer container = openContainer(device, "QuickballSettingsFile"))
            {
                // Declared outside the try so the finally block can close it; a missing file or
                // folder is swallowed and leaves the library unchanged.
                Stream stream = null;
                try
                {
                    // Open the file for reading
                    stream = container.OpenFile(strStorageFile, FileMode.Open);

                    StreamReader reader = new StreamReader(stream);

                    // reads in the entire file, though it will be formatted like:
                    // SettingName;DataType;Value
                    // i.e. MaxGold;0;5000
                    string line;
                    string[] lineData;
                    // Each line is split on ';'. Only missing-file and missing-folder errors are
                    // caught, so a line with missing fields, or a type or value that does not
                    // parse, throws out of this method.
                    while ((line = reader.ReadLine()) != null)
                    {
                        lineData = line.Split(';');
                        string settingName = lineData[COL_SETTING_NAME];
                        // The second field is the integer DataType code that persistSettings
                        // writes, e.g. "MaxGold;0;5000" carries code 0.
                        DataType type = ( DataType ) Int32.Parse(lineData[COL_DATA_TYPE]);

                        // Values go through the typed setters, so loaded settings overwrite
                        // existing ones and unknown names are added as GAME settings.
                        if (type == DataType.BOOL)
                        {
                            this.setBoolSetting(settingName, Boolean.Parse(lineData[COL_VALUE]));
                        }
                        else if (type == DataType.COLOR)
                        {
                            // colors are not loaded
                        }
                        else if (type == DataType.FLOAT)
                        {
                            // Floats and dates are parsed with the invariant culture to match how
                            // persistSettings writes them; dates use RoundtripKind so the kind
                            // kept by the "o" format is restored.
                            this.setFloatSetting(settingName, float.Parse(lineData[COL_VALUE], System.Globalization.CultureInfo.InvariantCulture));
                        }
                        else if (type == DataType.INT)
                        {
                            this.setIntSetting(settingName, Int32.Parse(lineData[COL_VALUE]));
                        }
                        else if (type == DataType.STRING)
                        {
                            this.setStringSetting(settingName, lineData[COL_VALUE]);
                        }
                        else if (type == DataType.DATE_TIME)
                        {
                            this.setDateTimeSetting(settingName, DateTime.Parse(lineData[COL_VALUE], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind));
                        }
                    }

                    // Closing the reader also closes the stream; the finally block closes it again
                    // in case reading threw first.
                    reader.Close();
                }
                catch (FileNotFoundException)
                {
                }
                catch (DirectoryNotFoundException)
                {
                }
                finally
                {
                    // Close the file
                    if (stream != null)
                    {
                        // stream stays null when OpenFile threw, for example on a missing file,
                        // which is why it is checked here.
                        stream.Close();
                    }
                }
            }
        }

        public void persistSettings(StorageDevice device)
        {
            // Without a connected device nothing is written and no error is raised.
            if (device == null || !device.IsConnected)
                return;

            const string strStorageFile = "settings.qb";
            const string strFilePath = "Settings/";

            using (StorageContainer container = openContainer(device, "QuickballSettingsFile"))
            {
                // Check to see whether the save exists.
                if (!container.DirectoryExists(strFilePath))
                    // If not, create it
                    container.CreateDirectory(strFilePath);

                // Open the file, creating or overwriting it
                string strFullPath = Path.Combine(strFilePath, strStorageFile);
                // FileMode.Create truncates an existing file, so it ends up holding only the
                // settings now in the dictionary; Path.Combine yields the same
                // Settings/settings.qb path that loadSettings reads.
                Stream stream = container.OpenFile(strFullPath, FileMode.Create);
                StreamWriter writer = new StreamWriter(stream);

                foreach (string setting in _dict.Keys)
                {
                    GameSetting gs;
                    _dict.TryGetValue(setting, out gs);
                    // Starts empty, so a setting whose type matches none of the branches is
                    // written with an empty value field.
                    Object value = string.Empty;

                    if (gs.TypeOfData == DataType.BOOL)
                    {
                        // A boxed bool is concatenated as "True" or "False", which Boolean.Parse
                        // reads back.
                        value = gs.getBoolValue();
                    }
                    else if (gs.TypeOfData == DataType.COLOR)
                    {
                        // Colours get a prefixed text form, but loadSettings ignores COLOR lines,
                        // so these values are not restored.
                        value = "COLOR:" + gs.getColorValue().ToString(); // not yet implemented
                    }
                    else if (gs.TypeOfData == DataType.FLOAT)
                    {
                        value = gs.getFloatValue().ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (gs.TypeOfData == DataType.INT)
                    {
                        value = gs.getIntValue();
                    }
                    else if (gs.TypeOfData == DataType.STRING)
                    {
                        value = gs.getStringValue();
                    }
                    else if (gs.TypeOfData == DataType.DATE_TIME)
                    {
                        // The "o" round-trip format keeps full precision and the date's kind,
                        // matching the RoundtripKind parse on load.
                        value = gs.getDateTimeValue().ToString("o", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // Writes name;typeCode;value, the layout loadSettings expects.
                    writer.WriteLine(gs.Name + ";" + ( int ) gs.TypeOfData + ";" + value);
                }

                // Closing the writer flushes its buffered text to the stream before the stream
                // itself is closed.
                writer.Close();
                stream.Close();
            }
        }
    }
}
