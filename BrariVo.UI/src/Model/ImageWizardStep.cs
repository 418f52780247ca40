/*
 * A wizard step that also carries the URI of an image to show; its setter raises PropertyChanged
 * when the URI changes.
 */
using System;

namespace BrariVo.UI.Model
{
    public class ImageWizardStep : WizardStep
    {
        #region Image

        private const string Image_Property = "Image";
        private Uri _Image;

        #endregion

        #region Constructors

        public ImageWizardStep()
        { }

        public ImageWizardStep(Uri imageUri)
        {
            Image = imageUri;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Virtual so a derived step can supply its image differently.
        /// </summary>
        public virtual Uri Image
        {
            get
            {
                return _Image;
            }

            set
            {
                Set(Image_Property, ref _Image, value);
            }
        }

        #endregion
    }
}
