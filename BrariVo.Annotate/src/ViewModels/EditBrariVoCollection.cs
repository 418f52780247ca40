/*
 * View-model state for one collection row while the user edits it: its id, name, whether the
 * current item belongs to it, and an editing flag. Each setter raises PropertyChanged only when
 * the value actually changes. The name and inclusion given to the constructor are kept as a
 * baseline, so HasNameChanged and HasInclusionChanged report edits made since construction.
 */
using System;

namespace BrariVo.Annotate.ViewModels
{
    public class EditBrariVoCollection : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Set only in the constructor and never updated, so they remain the baseline for the
        /// change checks.
        /// </summary>
        private string _originalName;
        private bool _originalInclusion;

        private long _id;
        private string _collectionName;
        private bool _itemIncluded;
        private bool _isEditing;

        public EditBrariVoCollection(long id, string collectionName, bool includesItem)
        {
            _id = id;
            _originalName = collectionName;
            _collectionName = collectionName;
            _originalInclusion = includesItem;
            _itemIncluded = includesItem;
            _isEditing = false;
        }

        public long Id
        {
            get { return _id; }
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
            get { return _collectionName; }
            set
            {
                // String != compares by value, so assigning identical text raises no notification.
                if (value != _collectionName)
                {
                    _collectionName = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool ItemIncluded
        {
            get { return _itemIncluded; }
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
            get { return _isEditing; }
            set
            {
                if (value != _isEditing)
                {
                    _isEditing = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool HasNameChanged
        {
            // String.Equals is ordinal and case-sensitive, so renaming "Books" to "books" counts
            // as a change.
            get { return (!_collectionName.Equals(_originalName)); }
        }

        public bool HasInclusionChanged
        {
            get { return (!(_originalInclusion == _itemIncluded)); }
        }

        public bool JustAdded { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter calls this without
        /// arguments.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The clone's baseline is this instance's current values, so it reports no changes, and
        /// IsEditing and JustAdded revert to false.
        /// </summary>
        public EditBrariVoCollection Clone()
        {
            return new EditBrariVoCollection(this.Id, this.CollectionName, this.ItemIncluded);
        }
    }
}
