/*
 * Observable collection of untyped objects that adds no members to ObservableCollection.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;

namespace BrariVo.UI.Viewer.Utilities
{
    public class BindableCollection : ObservableCollection<object>
    {
    }
}
