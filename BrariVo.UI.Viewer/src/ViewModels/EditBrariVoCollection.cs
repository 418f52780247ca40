/*
 * View model for one collection row in an editing list, tracking the collection's name and whether
 * the current item belongs to it. The constructor stores the starting name and inclusion as
 * originals, and HasNameChanged and HasInclusionChanged compare the live values against them.
 * Property setters raise PropertyChanged only when the value differs.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BrariVo.UI.Viewer.ViewModels
{
    public class EditBrariVoCollection : INotifyPropertyChanged
    {
        private string _originalName = null;
        private bool _originalInclusion = false;

        private long _id = 0;
        private string _collectionName = null;
        private bool _itemIncluded = false;
        private bool _isEditing = false;
        private bool _canEdit = false;
        /// <summary>
        /// IsEditing always starts false, and JustAdded and IsPublic are left at their defaults.
        /// </summary>
        public EditBrariVoCollection(long id, string collectionName, bool includesItem, bool isEditable)
        {
            _id = id;
            _originalName = collectionName;
            _collectionName = collectionName;
            _originalInclusion = includesItem;
            _itemIncluded = includesItem;
            _canEdit = isEditable;
            _isEditing = false;
        }

        public long Id
        {
            get => _id;
            set
            {
                if (value != _id)
                {
                    _id = value;
                    NotifyPropertyChanged();
                }
            }
        }  

        public string CollectionName
        {
            get => _collectionName;
            set
            {
                if (value != _collectionName)
                {
                    _collectionName = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool ItemIncluded
        {
            get => _itemIncluded;
            set
            {
                if (value != _itemIncluded)
                {
                    _itemIncluded = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                if(value != _isEditing)
                {
                    _isEditing = value;
                    NotifyPropertyChanged();
                }
            }

            
        }

        public bool CanEdit
        {
            get => _canEdit;
            set
            {
                if(value != _canEdit)
                {
                    _canEdit = value;
                    NotifyPropertyChanged();
                }
            }
        }


        public bool HasNameChanged
        {
            get
            {
                // Calls Equals on the current name, so a null name throws. A name that is edited
                // and then set back to the original reports false.
                return _collectionName.Equals(_originalName) == false;
            }
        }

        public bool HasInclusionChanged
        {
            get
            {
                // True only when inclusion differs from the constructor value, so toggling it
                // twice gives false.
                return _originalInclusion == _itemIncluded ? false : true;
            }
        }

        public bool JustAdded { get; set; }

        public bool IsPublic { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters pass no argument.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public EditBrariVoCollection Clone()
        {
            // Built through the constructor from the current values, so the copy's originals are
            // these values and it reports no changes. JustAdded and IsPublic are not copied, and
            // IsEditing is false.
            return new EditBrariVoCollection(this.Id, this.CollectionName, this.ItemIncluded, this.CanEdit);
        }
    }
}
