/*
 * Checks that a SettingsLibrary written to a storage device and read back into a fresh library
 * restores each value and its kinds, keeps defaults when nothing was saved, and stops on a
 * malformed line. Each test instance owns a TempHome created with the field and removed in
 * Dispose, so HOME points at an empty folder and no file from another test is seen. Every library
 * starts from defaults() before loading, as the game does, and the device is fetched anew for each
 * save or load.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Storage;
using PlatformUtil.Settings;
using Xunit;

namespace Quickball.Tests
{
    public class SettingsTests : IDisposable
    {
        readonly TempHome _home = new TempHome();

        public void Dispose()
        {
            _home.Dispose();
        }

        static StorageDevice device()
        {
            // Begins the selector with no callback or state and ends it at once, giving a device
            // without waiting on a callback.
            return StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector(null, null));
        }

        /// <summary>The game's way: defaults first, then what was saved is loaded over them.</summary>
        static SettingsLibrary defaults()
        {
            SettingsLibrary library = new SettingsLibrary();
            library.addSetting("PeriodLength", SettingType.GAME).IntValueNames = new[] { "3", "5", "10" };
            // The first test saves 2 over this default of 1, so a loaded 2 shows the file took
            // effect.
            library.getSetting("PeriodLength").setIntValue(1);
            GameSetting volume = library.addSetting("MusicVolume", SettingType.USER);
            volume.setFloatMax(1);
            // The no-file test expects this 0.5 back, while the first test overrides it with 0.25.
            volume.setFloatValue(0.5f);
            library.addSetting("UnlockMWF", SettingType.GAME).setBoolValue(false);
            return library;
        }

        [Fact]
        public void PersistedSettingsLoadBackWithTheirValuesAndTypes()
        {
            SettingsLibrary saved = defaults();
            saved.setIntSetting("PeriodLength", 2);
            saved.setFloatSetting("MusicVolume", 0.25f);
            saved.setBoolSetting("UnlockMWF", true);
            // Name and LastPlayed are not in defaults(), so they show how unknown names are added
            // on load.
            saved.setStringSetting("Name", "Rookie");
            DateTime played = new DateTime(2010, 3, 14, 15, 9, 26, DateTimeKind.Utc);
            saved.setDateTimeSetting("LastPlayed", played);
            saved.persistSettings(device());

            SettingsLibrary loaded = defaults();
            loaded.loadSettings(device());

            Assert.Equal(2, loaded.getIntSetting("PeriodLength"));
            Assert.Equal(0.25f, loaded.getFloatSetting("MusicVolume"));
            Assert.True(loaded.getBoolSetting("UnlockMWF"));
            Assert.Equal("Rookie", loaded.getStringSetting("Name"));
            Assert.Equal(played, loaded.getDateTimeSetting("LastPlayed"));
            // A setting already in the library keeps its own kind; unknown names come in as GAME.
            Assert.Equal(SettingType.USER, loaded.getSetting("MusicVolume").TypeOfSetting);
            Assert.Equal(SettingType.GAME, loaded.getSetting("Name").TypeOfSetting);
            Assert.Equal(DataType.FLOAT, loaded.getSetting("MusicVolume").TypeOfData);
        }

        [Fact]
        public void LoadingWithNoSavedFileKeepsTheDefaults()
        {
            SettingsLibrary library = defaults();

            library.loadSettings(device());

            Assert.Equal(0.5f, library.getFloatSetting("MusicVolume"));
        }

        [Fact]
        public void AMalformedLineStopsTheLoadWithAnError()
        {
            SettingsLibrary saved = defaults();
            saved.setIntSetting("PeriodLength", 2);
            saved.persistSettings(device());
            // Rebuilds the save path under the temporary HOME; it must match where persistSettings
            // wrote.
            string file = Path.Combine(_home.Path, "SavedGames", StorageName(), "QuickballSettingsFile", "Settings", "settings.qb");
            File.AppendAllText(file, "BrokenLine\n");

            SettingsLibrary loaded = defaults();
            Assert.Throws<IndexOutOfRangeException>(() => loaded.loadSettings(device()));
            // Lines before the malformed one were read.
            Assert.Equal(2, loaded.getIntSetting("PeriodLength"));
        }

        static string StorageName()
        {
            // Uses the entry assembly's name as the storage folder, as the save path expects.
            return System.Reflection.Assembly.GetEntryAssembly().GetName().Name;
        }
    }
}
