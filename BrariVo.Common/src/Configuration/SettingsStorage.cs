/*
 * Loads and saves the settings bucket as a UTF-8 JSON file named config.json in a folder under the
 * local application data directory. GetSettings reads the raw text through ReadFileContent,
 * deserializes it with the injected converter, and returns a fresh default bucket when the file is
 * missing, blank, unreadable, unparsable or parses to null. StoreSettings serializes the bucket
 * and overwrites the file, logging failures rather than throwing them. A static one-slot semaphore
 * is held in turn by reading, parsing, writing and the folder check. It is not reentrant, so
 * GetSettingsPath is called before the semaphore is taken.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Text;
using System.Threading;
using BrariVo.Common.Environment;
using BrariVo.Common.Data;

namespace BrariVo.Common.Configuration
{
    public class SettingsStorage : ISettingsStorage
    {
        private const string SETTINGS_FILE = "config.json";
        private const string BRARIVO_DIR = "BrariVo";
        private IJSONConverter _converter;
        private ILogger _logger;
        static readonly object fileLocker = new object();
        /// <summary>
        /// The semaphore is static, so separate SettingsStorage instances still exclude each other.
        /// Its capacity of 1 allows only one guarded step at a time.
        /// </summary>
        static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public SettingsStorage(ILogger logger, IJSONConverter converter)
        {
            _logger = logger;
            _converter = converter;
        }

        public async Task<ISettingsBucket> GetSettings()
        {
            var fileContent = await ReadFileContent();
            ISettingsBucket result = GetDefaults();

            if (!string.IsNullOrWhiteSpace(fileContent))
            {
                try
                {
                    // The semaphore is held only for deserialization. ReadFileContent has already
                    // released its own hold by this point, so the two waits do not nest.
                    await _semaphore.WaitAsync();

                    result = _converter.To<SettingsBucket>(fileContent);
                    if (result == null)
                    {
                        result = GetDefaults();
                    }
                }
                catch
                {
                    result = GetDefaults();
                }
                finally
                {
                    _semaphore.Release();
                }
            }
            return result;
        }

        private async Task<string> ReadFileContent()
        {
            // This call comes before WaitAsync because GetSettingsPath itself waits on the
            // semaphore, and calling it while holding the semaphore would deadlock.
            var filePath = GetSettingsPath();

            if (!File.Exists(filePath))
                return string.Empty;

            // Any read error returns an empty string, which GetSettings treats the same as a
            // missing file.
            try
            {
                await _semaphore.WaitAsync();

                using (FileStream sourceStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: 4096,
                            useAsync: true))
                {
                    StringBuilder sb = new StringBuilder();

                    byte[] buffer = new byte[0x1000];
                    char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
                    Decoder decoder = Encoding.UTF8.GetDecoder();
                    int numRead;
                    // The file is read in 4096-byte chunks; the decoder keeps a character split
                    // across two chunks until the next one completes it.
                    while ((numRead = await sourceStream.ReadAsync(buffer, 0, buffer.Length)) != 0)
                    {
                        string text = new string(chars, 0, decoder.GetChars(buffer, 0, numRead, chars, 0));
                        sb.Append(text);
                    }

                    return sb.ToString();
                }

            }
            catch { return string.Empty; }
            finally
            {
                _semaphore.Release();
            }

        }

        private ISettingsBucket GetDefaults()
        {
            return new SettingsBucket();
        }

        public async Task StoreSettings(ISettingsBucket bucket)
        {
            try
            {
                var filePath = GetSettingsPath();
                await _semaphore.WaitAsync();
                var content = await _converter.FromAsync(bucket);
                _logger.Info("Storing settings");
                byte[] encodedText = Encoding.UTF8.GetBytes(content);

                // FileMode.Create truncates an existing file, and FileShare.None blocks other
                // opens while the write is in progress.
                using (FileStream sourceStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 4096, useAsync: true))
                {
                    await sourceStream.WriteAsync(encodedText, 0, encodedText.Length);
                };
            }
            catch (Exception ex)
            {
                // Failures are only logged, so callers cannot tell that the settings were not
                // saved.
                _logger.Error(ex, true);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private string GetSettingsPath()
        {
            var brarivoFolder = Path.Combine(System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.LocalApplicationData), BRARIVO_DIR);
            _semaphore.Wait();
            if (!Directory.Exists(brarivoFolder))
            {
                Directory.CreateDirectory(brarivoFolder);
            }
            _semaphore.Release();

            var settingsFile = Path.Combine(brarivoFolder, SETTINGS_FILE);
            return settingsFile;
        }
    }
}
