/*
 * Supplies the notification-area icons for idle, update-available, three progress frames, error
 * and success states, each loaded from a .ico file in the Resources folder beside the executing
 * assembly. Every public method resolves a file name and delegates to GetIcon, which returns null
 * instead of throwing when loading fails.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace BrariVo.Common.App
{
    public class IconStorage : IIconStorage
    {
        public IconStorage()
        {
        }

        public Icon DefaultAppIcon()
        {
            return GetIcon("NotifyIconIdle1.ico");
        }

        public Icon UpdateAvailable()
        {
            return GetIcon("NotifyIconIdle_update1.ico");
        }

        /// <summary>
        /// Only 1, 2 and 3 map to progress frames; any other value, such as 0 or 4, falls back to
        /// the idle icon.
        /// </summary>
        public Icon InProgress(int progress = 1)
        {
            switch (progress)
            {
                case 1:
                    return GetIcon("NotifyiconIdle_progress_1.ico");

                case 2:
                    return GetIcon("NotifyiconIdle_progress_2.ico");

                case 3:
                    return GetIcon("NotifyiconIdle_progress_3.ico");

                default:
                    return DefaultAppIcon();
            }
        }

        public Icon Error()
        {
            return GetIcon("NotifyiconIdle_error.ico");
        }

        public Icon Success()
        {
            return GetIcon("NotifyiconIdle_success.ico");
        }

        protected Icon GetIcon(string icon)
        {
            try
            {
                var iconsPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                return new Icon(iconsPath + "\\Resources\\" + icon, SystemInformation.IconSize);
            }
            catch
            {
                return null;
            }
        }
    }
}
