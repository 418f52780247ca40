/*
 * Builds tooltip text for a capture command by matching the converter parameter against three
 * command names and appending that command's current hotkey. The hotkey is read from the settings
 * provider on each conversion, so the text reflects changed settings the next time the binding
 * updates. The bound value is ignored.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using BrariVo.Common.Configuration;
using CommonServiceLocator;

namespace BrariVo.UI.Views
{
    public class CommandToToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The provider is resolved through the service locator on every call, so it must be
            // registered before any tooltip binding is evaluated.
            var settingsProvider = ServiceLocator.Current.GetInstance<ISettingsProvider>();
            // The parameter has to be a non-null string, because the comparisons below call Equals
            // on it.
            string sParam = parameter as string;

            if (sParam.Equals("TakeScreenshot"))
            {
                return "Take a screenshot (" + settingsProvider.ScreenshotHotKey + ")";
            }

            if (sParam.Equals("ScreenRecording"))
            {
                return "Record what's happening on your screen (" + settingsProvider.ScreenRecordingHotKey + ")";
            }

            if (sParam.Equals("TakeScreenshotAndAnnotate"))
            {
                return "Take a screenshot and annotate (" + settingsProvider.ScreenshotAndAnnotateHotKey + ")";
            }

            // Any parameter that is not one of the three names gives an empty tooltip.
            return string.Empty;
        }

        /// <summary>
        /// The converter works one way only: a binding that writes back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
