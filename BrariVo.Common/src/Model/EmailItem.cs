/*
 * An observable name and e-mail pair for one recipient, displayed by Name when present, otherwise
 * by Email.
 */
using GalaSoft.MvvmLight;
using System;

namespace BrariVo.Common.Model
{
    public class EmailItem : ObservableObject
    {
        private const string Name_Property = "Name";
        private string _Name;

        private const string Email_Property = "Email";
        private string _Email;

        public string Name
        {
            get { return _Name; }
            set { Set(Name_Property, ref _Name, value); }
        }

        public string Email
        {
            get { return _Email; }
            set { Set(Email_Property, ref _Email, value); }
        }

        public string DisplayText 
        {
            // DisplayText is computed, so setting Name or Email raises no change for it.
            get { return string.IsNullOrWhiteSpace(this.Name) ? this.Email : this.Name; }
        }

        public EmailItem() { }

        public EmailItem(string email) { this.Email = email; }

        /// <summary>
        /// Compares by address, ignoring case. An obj that is not an EmailItem makes em null, and
        /// the next line then throws.
        /// </summary>
        public int CompareTo(Object obj)
        {
            var em = obj as EmailItem;
            return string.Compare(this._Email, em._Email, true);
        }
    }
}
