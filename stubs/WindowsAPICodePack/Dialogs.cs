// Stand-in for the Windows API Code Pack's Dialogs and Dialogs.Controls namespaces. The program
// imports both and calls none of their members; each holds the one type that lets the imports stand.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }
}

namespace Microsoft.WindowsAPICodePack.Dialogs.Controls
{
    public abstract class CommonFileDialogControl
    {
        public string Name { get; set; }
    }
}
