/*
 * Holds the toolbar's editable style entries and exposes only the visible ones through
 * AvailableItems, a filtered default view that Refresh re-evaluates.
 */
using System;
using System.Collections.ObjectModel;
using BrariVo.Annotate.Styles;
using System.ComponentModel;
using System.Windows.Data;
using Microsoft.Practices.Unity;

namespace BrariVo.Annotate.ViewModels
{
  public class ToolPropertiesViewModel : BaseViewModel
  {
    #region Collections of items

    #region Items

    const string Items_Property = nameof(Items);
    ObservableCollection<ShapeStyleEditable> _Items = new ObservableCollection<ShapeStyleEditable>();
    #endregion Items

    #region AvailableItems

    #endregion AvailableItems
    #endregion Collections of items

    [InjectionMethod]
    public void Initialize()
    {
      // The view wraps the collection held at this moment, so assigning a new Items later does not
      // move AvailableItems onto it. Because it is the default view, other bindings to Items share
      // this filter.
      AvailableItems = CollectionViewSource.GetDefaultView(Items);
      AvailableItems.Filter = new Predicate<object>(OnlyAvailable);
    }

    public ICollectionView AvailableItems { get; private set; }

    #region Items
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

    #endregion Items


    #region FILTERING

    bool OnlyAvailable(object obj)
    {

      return ((ShapeStyleEditable)obj).IsVisible;
    }
    #endregion FILTERING

    /// <summary>
    /// Call this after IsVisible values change, since the view does not re-filter on item property
    /// changes by itself.
    /// </summary>
    public void Refresh()
    {
      AvailableItems.Refresh();
    }
  }
}
