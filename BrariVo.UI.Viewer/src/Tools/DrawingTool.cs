/*
 * Common base for annotation tools that holds the tool key and a bindable name, shortcut and icon
 * set, and derives the tooltip and tracking event name from them. The constructor picks icons from
 * the lowercased key name, and subclasses set Name and Shortcut and implement CreateShape. Default
 * styles come from DefaultStyleHelper by key.
 */
#region

using System.Collections.Generic;
using System.Windows.Input;
using BrariVo.UI.Viewer.Shapes;
using GalaSoft.MvvmLight;
using Unity;
using System;
using BrariVo.UI.Viewer.Utilities;
using BrariVo.UI.Viewer.Styles;

#endregion

namespace BrariVo.UI.Viewer.Tools
{
    public abstract class DrawingTool<T> : ObservableObject, ITool<T> where T : ShapeBox
    {
        private const string Name_Property = "Name";
        private string _Name;
        private const string Shortcut_Property = "Shortcut";
        private Key _Shortcut;
        private const string StyleInfo_Property = "StyleInfo";
        private ToolStyleInfo _StyleInfo;

        #region ITool<T> Members

        public ToolKey Key { get; private set; }

        /// <summary>
        /// Filled by the Unity container when the tool is built through it.
        /// </summary>
        [Dependency]
        public IUnityContainer DIContainer { get; set; }

        /// <summary>
        /// Name of the tool
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // Tooltip is computed from Name, so bindings to it are refreshed only when Name
                // actually changes.
                if (Set(Name_Property, ref _Name, value))
                {
                    RaisePropertyChanged("Tooltip");
                }
            }
        }

        /// <summary>
        /// Tool tip of the tool
        /// </summary>
        public string Tooltip
        {
            get
            {
                // For example, Name "Oval" with Shortcut O gives "Oval Tool (O)".
                return string.Format("{0} Tool ({1})", Name, Shortcut);
            }
        }

        /// <summary>
        /// Shortcut of the tool
        /// </summary>
        public Key Shortcut
        {
            get
            {
                return _Shortcut;
            }
            set
            {
                Set(Shortcut_Property, ref _Shortcut, value);
            }
        }

        /// <summary>
        /// The event name used for tracking.
        /// </summary>
        public virtual string TrackingEventName
        {
            get
            {
                // For example, Name "Line" gives "Annotations line"; subclasses override this
                // where the event name differs from the name.
                return "Annotations " + Name.ToLowerInvariant();
            }
        }

        /// <summary>
        /// Style info of the tool
        /// </summary>
        public ToolStyleInfo StyleInfo
        {
            get
            {
                return _StyleInfo;
            }
            set
            {
                Set(StyleInfo_Property, ref _StyleInfo, value);
            }
        }
        #endregion
        protected DrawingTool(ToolKey key)
        {
            Key = key;
            StyleInfo = new ToolStyleInfo(Enum.GetName(typeof(ToolKey), key).ToLower());
        }

        /// <summary>
        /// Creates the shape drawn by this tool
        /// </summary>
        public abstract T CreateShape(AnnotatingContext context);

        /// <summary>
        /// Gets the default style properties of this tool
        /// </summary>
        public virtual IEnumerable<ShapeStyleProperty> GetDefaultProperties()
        {
            // Returns only the Properties of the same default style that GetDefaultStyle returns.
            return new DefaultStyleHelper().Get(Key).Properties;
        }

        public virtual ShapeStyle GetDefaultStyle(ShapeStyle baseOn = null)
        {
            return new DefaultStyleHelper().Get(Key);
        }
    }
}
