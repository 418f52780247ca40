/*
 * Base for selectable drop restrictions that carry an id and a title, built on
 * ValidatableViewModelBase. Changing IsSelected calls OnSelected or OnUnSelected, the hooks that
 * subclasses override to adjust their own state.
 */
using BrariVo.Common.ViewModel;

namespace BrariVo.Common.Model
{
    public class DropRestriction : ValidatableViewModelBase
    {
        #region Id property

        private const string Id_Property = "Id";
        private string _Id;

        #endregion

        #region Title property

        private const string Title_Property = "Title";
        private string _Title;

        #endregion

        #region IsSelected property

        private const string IsSelected_Property = "IsSelected";
        private bool _IsSelected;

        #endregion

        public DropRestriction() {}

        public DropRestriction(string id, string label) 
        {
            // Fields are set directly so construction raises no change events.
            this._Id = id;
            this._Title = label;
        }

        public string Id
        {
            get { return _Id; }
            set { Set(Id_Property, ref _Id, value, false); }
        }

        public string Title
        {
            get { return _Title; }
            set { Set(Title_Property, ref _Title, value, false); } 
        }

        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                // The hooks run only when SetValue returns true, so assigning the same value again
                // does not call them a second time.
                if (SetValue(IsSelected_Property, ref _IsSelected, value, true, false))
                {
                    OnIsSelectedChanged(_IsSelected);
                }
            }
        }

        /// <summary>
        /// Hook up via IsSelected change event.
        /// </summary>
        /// <param name="selected">IsSelected</param>
        private void OnIsSelectedChanged(bool selected)
        {
            if (selected)
            {
                OnSelected();
            }
            else
            {
                OnUnSelected();
            }  
        }

        /// <summary>
        /// Both hooks are empty here, so a subclass that does not override them just records the
        /// selection.
        /// </summary>
        protected virtual void OnSelected() { }

        protected virtual void OnUnSelected() { }
    }
}
