/*
 * An image wizard step with a caption for its button, built from a caption, an image URI, or a
 * caption plus a resource file name.
 */
using System;

namespace BrariVo.UI.Model
{
    public class TutorialStep : ImageWizardStep
    {
        #region ButtonCaption

        private const string ButtonCaption_Property = "ButtonCaption";

        private string _ButtonCaption;

        #endregion

        #region Constructors

        public TutorialStep()
        { }

        /// <summary>
        /// Sets the field directly, so no PropertyChanged is raised, and Image stays null.
        /// </summary>
        public TutorialStep(string caption)
        {
            _ButtonCaption = caption;
        }

        /// <summary>
        /// Goes through the Image setter, unlike the caption constructor, and leaves ButtonCaption
        /// null.
        /// </summary>
        public TutorialStep(Uri imageUri)
        {
            Image = imageUri;
        }

        public TutorialStep(string caption, string fileName)
            : this(caption)
        {
            // Builds a pack-style resource URI from fileName, for example "a.png" becomes
            // "/BrariVo.UI;component/Resources/a.png".
            Image = new Uri("/BrariVo.UI;component/Resources/" + fileName, UriKind.RelativeOrAbsolute);
        }

        #endregion

        #region Public Properties

        public string ButtonCaption
        {
            get
            {
                return _ButtonCaption;
            }
            set
            {
                Set(ButtonCaption_Property, ref _ButtonCaption, value);
            }
        }

        #endregion
    }
}
