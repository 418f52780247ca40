/*
 * Wraps a BrariVoItem with observable display state such as editing mode, cache and thumbnail
 * paths, and expiry text. IsExpiring, PrivacyIcon and PrivacyIconHover are computed from Data on
 * each read and hold no state of their own. IsolateName and AppendExtensionToName edit the wrapped
 * item's Name in place, taking the extension from its FileName.
 */
using ZalbeVo;
using GalaSoft.MvvmLight;
using System;
using System.Linq;

namespace BrariVo.Common.Model
{
    /// <summary>
    /// Wraps a BrariVoItem for display. Edits to the item's own fields do not notify; callers must
    /// raise Data themselves.
    /// </summary>
    public class DropItem : ObservableObject
    {
        //
        // Data Property
        //
        private const string Data_Property = "Data";
		private BrariVoItem _Data;
		public BrariVoItem Data
		{
			get
			{
				return _Data;
			}
			set
			{
				if(base.Set(Data_Property, ref _Data, value))
				{
					
				}
			}
		}

        //
        // IsEditing Property
        //
        private const string IsEditing_Property = "IsEditing";
		private bool _IsEditing;
		public bool IsEditing
		{
			get
			{
				return _IsEditing;
			}
			set
			{
				if(base.Set(IsEditing_Property, ref _IsEditing, value))
				{
					
				}
			}
		}

        //
        // LeftToExpire Property
        //
        private const string LeftToExpire_Property = "LeftToExpire";
		private string _LeftToExpire;
        public string LeftToExpire
		{
			get
			{
				return _LeftToExpire;
			}
			set
			{
				// IsExpiring is derived from Data, so it is announced again whenever the countdown
				// text changes, letting bindings refresh it.
				if(base.Set(LeftToExpire_Property, ref _LeftToExpire, value))
				{
					RaisePropertyChanged("IsExpiring");
				}
			}
		}

        //
        // IsExpiring
        //
        public bool IsExpiring
        {
            get
            {
                // Reads Data without a null check, so this requires Data to be set; it is true
                // when either an expiry time or a view limit is present.
                return Data.ExpiresAt.HasValue || Data.ExpiresAfterViews.HasValue;
            }
        }

        //
        // CachePath Property
        //
        private const string CachePath_Property = "CachePath";
		private string _CachePath;
		public string CachePath
		{
			get
			{
				return _CachePath;
			}
			set
			{
				if(base.Set(CachePath_Property, ref _CachePath, value))
				{
					
				}
			}
		}

        //
        // ThumbnailPath Property
        //
        private const string ThumbnailPath_Property = "ThumbnailPath";
		private string _ThumbnailPath;
		public string ThumbnailPath
		{
			get
			{
				return _ThumbnailPath;
			}
			set
			{
				if(base.Set(ThumbnailPath_Property, ref _ThumbnailPath, value))
				{
					
				}
			}
		}

        //
        // LeftToExpireBlink Property
        //
        private const string LeftToExpireBlink_Property = "LeftToExpireBlink";
		private bool _LeftToExpireBlink;
		public bool LeftToExpireBlink
		{
			get
			{
				return _LeftToExpireBlink;
			}
			set
			{
				if(base.Set(LeftToExpireBlink_Property, ref _LeftToExpireBlink, value))
				{
					
				}
			}
		}

        //
        // PrivacyIcon
        //
        public Uri PrivacyIcon
        {
            get
            {
                if (Data != null)
                {
                    // Any of restriction, password protection or an expiration counts as private;
                    // with none of them the off icon is used, and with no Data the binding gets
                    // null.
                    if (Data.Restricted || Data.IsPasswordProtected || Data.HasExpiration)
                    {
                        // Pack URI, relative to the BrariVo.UI assembly's resources.
                        return new Uri("/BrariVo.UI;component/Resources/ico_privacy_on@2x.png", UriKind.Relative);
                    }
                    else
                    {
                        return new Uri("/BrariVo.UI;component/Resources/ico_privacy_off@2x.png", UriKind.Relative);
                    }
                }
                else 
                {
                    return null;
                }
            }
        }

        //
        // PrivacyIconHover
        //
        public Uri PrivacyIconHover
        {
            get
            {
                if (Data != null)
                {
                    // Same privacy test as PrivacyIcon, choosing the hover images instead.
                    if (Data.Restricted || Data.IsPasswordProtected || Data.HasExpiration)
                    {
                        return new Uri("/BrariVo.UI;component/Resources/ico_privacy_on_hover@2x.png", UriKind.Relative);
                    }
                    else
                    {
                        return new Uri("/BrariVo.UI;component/Resources/ico_privacy_off_hover@2x.png", UriKind.Relative);
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public DropItem()
        { 
        }

        public DropItem(BrariVoItem data)
        {
            _Data = data;
        }

        public void IsolateName()
        {
            // Cuts from the last dot onward, so only the final extension goes: "report.final.pdf"
            // becomes "report.final". A name with no dot is kept as it is.
            if (_Data.Name.Contains('.'))
            {
                _Data.Name = _Data.Name.Remove(_Data.Name.LastIndexOf("."));
            }

            // Name is a field of the wrapped item and does not notify, so Data is raised to
            // refresh bindings that read through it.
            RaisePropertyChanged(Data_Property);
        }

        public void AppendExtensionToName()
        { 
            // Appends the text from the last dot of FileName, so FileName "photo.jpg" with Name
            // "photo" gives "photo.jpg". Unlike IsolateName this raises no change notice, and
            // calling it twice appends the extension twice.
            if (_Data.FileName.Contains('.'))
            {
                _Data.Name += _Data.FileName.Substring(_Data.FileName.LastIndexOf("."));
            }
        }
    }
}
