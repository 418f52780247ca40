/*
 * Shared base for drawing tools: it keeps the tool key, display name, keyboard shortcut and icon
 * set as observable properties. It derives a tooltip and a tracking name from them and reads
 * default style values for its key. Subclasses pass the key, set the name and shortcut, and
 * implement CreateShape to build their shape type.
 */
using System;
using BrariVo.Annotate.Properties;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using BrariVo.Annotate.Shapes;
using BrariVo.Annotate.Styles;
using BrariVo.Annotate.Utilities;

namespace BrariVo.Annotate.Tools
{
    public abstract class DrawingTool<T> : ObservableObject, ITool<T> where T : ShapeBox
    {
        const string Name_Property = "Name";
        string _Name;

        const string Shortcut_Property = "Shortcut";
        Key _Shortcut;

        const string StyleInfo_Property = "StyleInfo";
        ToolStyleInfo _StyleInfo;

        protected DrawingTool(ToolKey key)
        {
            Key = key;

            // Icon files use the lowercased enum name, e.g. ToolKey.Circle gives "circle"; an
            // undefined key makes Enum.GetName return null, and ToLower then throws.
            StyleInfo = new ToolStyleInfo(Enum.GetName(typeof(ToolKey), key).ToLower());
        }

        public ToolKey Key { get; private set; }

        /// <summary>
        /// Filled in by Unity property injection when the tool is resolved through the container.
        /// </summary>
        [Dependency]
        public IUnityContainer DIContainer { get; set; }

        public string Name
        {
            get { return _Name; }
            set 
            {
                // Set returns true only when the value changes, and only then is Tooltip announced
                // as changed.
                if (Set(Name_Property, ref _Name, value)) RaisePropertyChanged("Tooltip");
            }
        }

        public string Tooltip
        {
            // E.g. name "Line" and shortcut L give "Line Tool (L)".
            get { return string.Format("{0} Tool ({1})", Name, Shortcut); }
        }

        public Key Shortcut
        {
            get { return _Shortcut; }
            set { Set(Shortcut_Property, ref _Shortcut, value); }
        }

        public virtual string TrackingEventName
        {
            get
            {
                // E.g. the name "Arrow" gives "Annotations arrow".
                return string.Format("Annotations {0}", Name.ToLowerInvariant());
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "The Annotation Options docking window programmatically sets Checked property when a new tool is selected.")]
        public ToolStyleInfo StyleInfo
        {
            get { return _StyleInfo; }
            set { Set(StyleInfo_Property, ref _StyleInfo, value); }
        }

        public virtual IEnumerable<ShapeStyleProperty> GetDefaultProperties()
        {
            // A new DefaultStyleHelper is created on each call.
            return new DefaultStyleHelper().Get(Key).Properties;
        }

        public virtual ShapeStyle GetDefaultStyle(ShapeStyle baseOn = null)
        {
            return new DefaultStyleHelper().Get(Key);
        }

        public abstract T CreateShape(AnnotatingContext context);
    }
}
