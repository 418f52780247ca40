/*
 * Wraps one BrariVoComment for display and cuts its body to 200 characters unless ShowLong is set.
 * DisplayBody, ShowButton and IsTooLong are computed from Data and ShowLong, and they raise no
 * change events of their own. After Data.Body or ShowLong changes, a caller must run Notify so
 * bindings refresh.
 */
using System.ComponentModel.DataAnnotations;
using ZalbeVo;
using GalaSoft.MvvmLight;

namespace BrariVo.Common.Model
{
    public class CommentItem : ObservableObject
    {
        private const string AuthorAvatarUrl_Property = "AuthorAvatarUrl";
        private string _AuthorAvatarUrl;
        
        private const string CanDelete_Property = "CanDelete";
        /// <summary>
        /// CanDelete starts true, so a new comment counts as deletable until a caller clears it.
        /// </summary>
        private bool _CanDelete = true;

        private const string ShowLong_Property = "ShowLong";
        private bool _ShowLong;

        private const string Data_Property = "Data";
        private BrariVoComment _Data;

        public CommentItem(BrariVoComment comment)
        {
            Data = comment;
        }

        public string AuthorAvatarUrl
        {
            get { return _AuthorAvatarUrl; }
            set { Set(AuthorAvatarUrl_Property, ref _AuthorAvatarUrl, value); }
        }

        public bool IsTooLong
        {
            // A 250-character body gives true and a body of exactly 200 gives false. This throws
            // if Data or its Body is null.
            get { return Data.Body.Length > 200; }
        }

        public bool ShowButton
        {
            // This is true only when DisplayBody was cut, that is, when the body is over 200
            // characters and ShowLong is false. Once ShowLong is true, both lengths match and this
            // turns false.
            get { return Data.Body.Length != DisplayBody.Length; }
        }

        public bool CanDelete
        {
            get { return _CanDelete; }
            set { Set(CanDelete_Property, ref _CanDelete, value); }
        }

        public bool ShowLong
        {
            get { return _ShowLong; }
            set { Set(ShowLong_Property, ref _ShowLong, value); }
        }

        public BrariVoComment Data
        {
            get { return _Data; }
            set { Set(Data_Property, ref _Data, value); }
        }

        public string DisplayBody
        {
            get
            {
                // With ShowLong false, a 250-character body yields its first 200 characters. With
                // ShowLong true, or with a body of 200 characters or fewer, the whole body is
                // returned.
                return !ShowLong ? (Data.Body.Length > 200 ? Data.Body.Substring(0, 200) : Data.Body) : Data.Body;
            }
        }

        /// <summary>
        /// The computed properties have no setters to raise their own events, so this raises them
        /// here, plus Data. ShowLong is not raised here because its setter already does that.
        /// </summary>
        public void Notify()
        {
            RaisePropertyChanged("ShowButton");
            RaisePropertyChanged("DisplayBody");
            RaisePropertyChanged(Data_Property);
            RaisePropertyChanged("IsTooLong");
        }
    }
}
