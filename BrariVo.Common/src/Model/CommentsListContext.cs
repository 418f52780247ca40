/*
 * Holds one page of comments together with the paging values that describe it: total count,
 * current page, page size, optional next and previous page numbers, and last page. Each property
 * raises a change event through Set when it is assigned a different value. Nothing here derives
 * one field from another, so callers must keep them consistent with each other.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace BrariVo.Common.Model
{
    public class CommentsListContext : ObservableObject
    {
        private const string Comments_Property = "Comments";
        private List<CommentItem> _Comments;

        private const string Count_Property = "Count";
        private int _Count;

        private const string CurrentPage_Property = "CurrentPage";
        private int _CurrentPage;

        private const string PerPage_Property = "PerPage";
        private int _PerPage;

        private const string NextPage_Property = "NextPage";
        /// <summary>
        /// NextPage and PreviousPage are nullable, unlike the other page fields, so these two can
        /// be left without a page number.
        /// </summary>
        private int? _NextPage;

        private const string PreviousPage_Property = "PreviousPage";
        private int? _PreviousPage;

        private const string LastPage_Property = "LastPage";
        private int _LastPage;

        public CommentsListContext()
        {
            // The list starts empty, so Comments is not null until a caller assigns null to it.
            _Comments = new List<CommentItem>();
        }

        public List<CommentItem> Comments
        {
            get { return _Comments; }
            // Replacing the whole list raises the Comments change. Adding to the existing List
            // raises nothing, because List<T> sends no collection notifications.
            set { Set(Comments_Property, ref _Comments, value); }
        }

        public int Count
        {
            get { return _Count; }
            set { Set(Count_Property, ref _Count, value); }
        }

        public int CurrentPage
        {
            get { return _CurrentPage; }
            set { Set(CurrentPage_Property, ref _CurrentPage, value); }
        }

        public int PerPage
        {
            get { return _PerPage; }
            set { Set(PerPage_Property, ref _PerPage, value); }
        }

        public int? NextPage
        {
            get { return _NextPage; }
            set { Set(NextPage_Property, ref _NextPage, value); }
        }

        public int? PreviousPage
        {
            get { return _PreviousPage; }
            set { Set(PreviousPage_Property, ref _PreviousPage, value); }
        }

        public int LastPage
        {
            get { return _LastPage; }
            set { Set(LastPage_Property, ref _LastPage, value); }
        }
    }
}
