/*
 * Holds the four icon URIs a tool button uses as observable properties: checked and unchecked,
 * each with a mouse-over variant. The constructor builds all four from a resource name as pack
 * URIs into the Resources folder of this assembly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GalaSoft.MvvmLight;

namespace BrariVo.Annotate.Tools
{
    public class ToolStyleInfo : ObservableObject
    {
        const string Checked_Property = "Checked";
        Uri _Checked;

        const string CheckedMouseOver_Property = "CheckedMouseOver";
        Uri _CheckedMouseOver;

        const string Unchecked_Property = "Unchecked";
        Uri _Unchecked;

        const string UncheckedMouseOver_Property = "UncheckedMouseOver";
        Uri _UncheckedMouseOver;

        public ToolStyleInfo(string resourceName)
        {
            Checked = GetResourceItem(string.Format("ico_{0}_selected_17x17@2x.png", resourceName));
            CheckedMouseOver = GetResourceItem(string.Format("ico_{0}_selected_17x17@2x.png", resourceName));
            Unchecked = GetResourceItem(string.Format("ico_{0}_17x17@2x.png", resourceName));
            UncheckedMouseOver = GetResourceItem(string.Format("ico_{0}_selected_17x17@2x.png", resourceName));        
        }

        Uri GetResourceItem(string fileName)
        {
            // Application pack URI that resolves to a resource compiled into the BrariVo.Annotate
            // assembly; the file name is inserted as is.
            return new Uri(string.Format("pack://application:,,,/BrariVo.Annotate;component/Resources/{0}", fileName));
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The Annotation Options docking window programmatically sets these properties when a new tool is selected.")]
        public Uri Checked
        {
            get { return _Checked; }
            // Set raises PropertyChanged for "Checked" only when the new URI differs; the other
            // three properties follow the same pattern.
            set { Set(Checked_Property, ref _Checked, value); }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The Annotation Options docking window programmatically sets these properties when a new tool is selected.")]
        public Uri CheckedMouseOver
        {
            get { return _CheckedMouseOver; }
            set { Set(CheckedMouseOver_Property, ref _CheckedMouseOver, value); }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The Annotation Options docking window programmatically sets these properties when a new tool is selected.")]
        public Uri Unchecked
        {
            get { return _Unchecked; }
            set { Set(Unchecked_Property, ref _Unchecked, value); }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The Annotation Options docking window programmatically sets these properties when a new tool is selected.")]
        public Uri UncheckedMouseOver
        {
            get { return _UncheckedMouseOver; }
            set { Set(UncheckedMouseOver_Property, ref _UncheckedMouseOver, value); }
        }
    }
}
