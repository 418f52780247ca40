/*
 * Holds the editable style items for the current tool, plus a default collection view over them
 * that the tools view model refreshes and reads.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using BrariVo.UI.Viewer.Styles;
using Unity;

namespace BrariVo.UI.Viewer.ViewModels
{
    public class ToolPropertiesViewModel : BaseViewModel
    {
        private const string Items_Property = "Items";
        private ObservableCollection<ShapeStyleEditable> _Items = new ObservableCollection<ShapeStyleEditable>();

        public ICollectionView AvailableItems { get; private set; }
        
        public ObservableCollection<ShapeStyleEditable> Items
        {
            get
            {
                return _Items;
            }
            set
            {
                Set(Items_Property, ref _Items, value);
            }
        }
        
        [InjectionMethod]
        public void Initialize()
        {
            // The view wraps the collection present at this moment, so assigning a new Items
            // collection later leaves AvailableItems on the old one.
            AvailableItems = CollectionViewSource.GetDefaultView(this.Items);
        }
        
        public void Refresh()
        {
            AvailableItems.Refresh();
        }
    }
}
