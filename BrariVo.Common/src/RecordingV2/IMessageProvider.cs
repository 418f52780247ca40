/*
 * Minimal prompt contract: show an error, or ask a yes/no question and return the answer as a
 * bool.
 */
using BrariVo.Common.Environment;

using Windows = System.Windows;

namespace BrariVo.Common.RecordingV2
{
    public interface IMessageProvider
    {
        void ShowError(string Message);
        bool ShowYesNo(string Message, string Title);
    }
}
