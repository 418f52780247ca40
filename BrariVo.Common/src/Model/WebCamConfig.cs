/*
 * Webcam settings holding a single resize type, with change notification and a typed copy method.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace BrariVo.Common.Model
{
    public class WebCamConfig : ObservableObject, ICloneable
    {
        private const string ResizeType_Property = "ResizeType";
        private ResizeType _ResizeType;
        public ResizeType ResizeType
        {
            get { return _ResizeType; }
            set { Set(ResizeType_Property, ref _ResizeType, value); }
        }

        /// <summary>
        /// Clone builds a new instance through the property setter, and Copy only casts its result.
        /// Any setting added to this class must also be copied here, or copies will lose it.
        /// </summary>
        public object Clone()
        {
            return new WebCamConfig
            {
                ResizeType = this.ResizeType
            };
        }

        public WebCamConfig Copy()
        {
            return (WebCamConfig)Clone();
        }

        public WebCamConfig()
        {
        }
    }
}
