/*
 * Holds a name and email address as an observable item whose setters raise change notifications.
 * It derives display text from the two values, and CompareTo orders items by email alone.
 */
using GalaSoft.MvvmLight;

namespace BrariVo.UI.Controls
{
    public class EmailItem : ObservableObject
    {
        const string Name_Property = "Name";
        const string Email_Property = "Email";

        #region Properties

        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { Set<string>(Name_Property, ref _Name, value); }
        }

        private string _Email;

        public string Email
        {
            get { return _Email; }
            set { Set<string>(Email_Property, ref _Email, value); }
        }

        /// <summary>
        /// Computed on each read with no backing field. A name of "Ann" yields "Ann", while a null
        /// or whitespace-only name yields the Email value, which may itself be null.
        /// </summary>
        public string DisplayText
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Name))
                {
                    return Name;
                }

                return Email;
            }
        }

        #endregion

        public EmailItem() { }

        public EmailItem(string email)
        {
            this.Email = email;
        }

        public int CompareTo(object obj)
        {
            EmailItem item = obj as EmailItem;
            // Ignores Name and letter case, so "A@x" and "a@X" compare as 0.
            return string.Compare(this._Email, item._Email, true);
        }
    }
}
