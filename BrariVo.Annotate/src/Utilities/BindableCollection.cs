/*
 * An untyped observable collection that raises change notification for any object added or
 * removed.
 */
using System.Collections.ObjectModel;

namespace BrariVo.Annotate.Utilities
{
    public class BindableCollection : ObservableCollection<object>
    {
        public BindableCollection()
        {
            
        }
    }
}
