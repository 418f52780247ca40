/*
 * A restriction that limits a drop to listed members. It keeps an e-mail entry for each given user
 * string, the address currently being typed, and a notify flag that starts checked. Validate runs
 * the base validation first, then checks the typed address.
 */
using BrariVo.Common.Utility;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace BrariVo.Common.Model
{
    public class DropMemberRestriction : DropRestriction
    {
        private const string EmailList_Property = "EmailList";
        private ObservableCollection<EmailItem> _EmailList;

        private const string TypedEmail_Property = "TypedEmail";
        private string _TypedEmail;

        private const string IsNotifyChecked_Property = "IsNotifyChecked";
        private bool _IsNotifyChecked;
        /// <summary>
        /// Each user string becomes an EmailItem with only Email set, so its DisplayText shows the
        /// address. A null users list throws in the foreach.
        /// </summary>
        public DropMemberRestriction(string id, string label, List<string> users) : base(id, label)
        {
            EmailList = new ObservableCollection<EmailItem>();

            foreach (var u in users)
            {
                EmailItem item = new EmailItem(u);
                EmailList.Add(item);
            }

            IsNotifyChecked = true;
        }

        public ObservableCollection<EmailItem> EmailList
        {
            get { return _EmailList; }
            set { SetValue(EmailList_Property, ref _EmailList, value, true, false); }
        }

        public string TypedEmail
        {
            get { return _TypedEmail; }
            set { SetValue(TypedEmail_Property, ref _TypedEmail, value, false, true); }
        }

        public bool IsNotifyChecked
        {
            get { return _IsNotifyChecked; }
            set { SetValue(IsNotifyChecked_Property, ref _IsNotifyChecked, value, true, false); }
        }

        public override async Task<bool> Validate()
        {
            bool baseValidated = await base.Validate();

            // An empty or whitespace TypedEmail passes. Otherwise the only check is for an "@", so
            // "a@b" passes and "ab" gets "Invalid email format".
            this.ValidateValue(TypedEmail_Property, (errors) =>
            {
                if (string.IsNullOrWhiteSpace(this.TypedEmail))
                { return; }

                if (this.TypedEmail.Contains("@") == false)
                { errors.Add("Invalid email format"); }
            });

            // The returned value is the base result alone; the TypedEmail check does not change it
            // here.
            return baseValidated;
        }
    }
}
