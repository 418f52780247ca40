using System.Media;
using BrariVo.Common.Configuration;

namespace BrariVo.Common.Environment
{
    /// <summary>
    /// Plays the system notification sound when the sounds setting is on.
    /// </summary>
    public class SoundService : ISoundService
    {
        private ISettingsProvider _settings;

        public SoundService(ISettingsProvider settings)
        {
            _settings = settings;
        }

        public void DropUploaded()
        {
            if (_settings.IsPlaySoundsEnabled)
                SystemSounds.Asterisk.Play();
        }
    }
}
