/*
 * Loads and saves the settings bucket as JSON text through IJSONConverter. Loading reads the file,
 * writing defaults first when the file does not exist, and deserializes it into a SettingsBucket.
 * A missing, blank, unreadable or unparsable file yields a fresh default bucket instead. File
 * access runs under one static lock shared by all instances.
 */
using System;
using System.IO;
using BrariVo.Common.Configuration;
using BrariVo.Common.Data;
using BrariVo.Common.Environment;

namespace Uploadinator
{
    /// <summary>
    /// Reads and writes config.json under LocalApplicationData\BrariVo. Errors are logged, never
    /// thrown.
    /// </summary>
    public class SettingsStorage : ISettingsStorage
    {
        const string SETTINGS_FILE = "config.json";
        const string BRARIVO_DIR = "BrariVo";

        IJSONConverter _converter;
        ILogger _logger;
        static readonly object fileLocker = new object();
        
        public SettingsStorage(ILogger logger, IJSONConverter converter)
        {
            _logger = logger;
            _converter = converter;
        }

        private string GetSettingsPath()
        {
            string basePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), BRARIVO_DIR);
            // Directory creation runs on every path lookup, so a deleted folder is recreated
            // before the next read or write.
            lock (fileLocker)
            {
                if (!Directory.Exists(basePath))
                    Directory.CreateDirectory(basePath);
            }

            return Path.Combine(basePath, SETTINGS_FILE);
        }

        public ISettingsBucket GetSettings()
        {
            string rawSettings = ReadFileContent();

            ISettingsBucket settings = GetDefaults();
            if (!string.IsNullOrWhiteSpace(rawSettings)) {
                try {
                    // A successful parse replaces the defaults wholesale. Fields absent from the
                    // file get whatever the converter gives a new SettingsBucket, not the
                    // RestoreDefaults values.
                    settings = _converter.To<SettingsBucket>(rawSettings);
                } catch (Exception ex) {
                    _logger.Error(ex);
                }
            }
            return settings;
        }

        public void StoreSettings(ISettingsBucket bucket)
        {
            lock (fileLocker)
            {
                try
                {
                    var raw = _converter.From(bucket);
                    File.WriteAllText(GetSettingsPath(), raw);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }
        }

        private ISettingsBucket GetDefaults()
        {
            var bucket = new SettingsBucket();
            bucket.RestoreDefaults();
            return bucket;
        }

        private string ReadFileContent()
        {
            string settingsPath = GetSettingsPath();
            try {
                // StoreSettings takes fileLocker again on this thread. Monitor locks are
                // reentrant, so this nested lock does not deadlock.
                lock (fileLocker)
                {
                    if (!File.Exists(settingsPath))
                    {
                        var settings = GetDefaults();
                        StoreSettings(settings);
                    }

                    return File.ReadAllText(settingsPath);
                }
            } catch {
                // Any read failure returns null, which GetSettings treats like an empty file and
                // answers with defaults.
                return null;
            }
        }
    }

    public interface ISettingsStorage
    {
        ISettingsBucket GetSettings();
        void StoreSettings(ISettingsBucket bucket);
    }
}
