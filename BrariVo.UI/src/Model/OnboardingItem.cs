/*
 * Carries the title, subtitle, footer and image address of one onboarding entry. Each value is an
 * observable property whose setter calls Set with its matching name constant, so a change
 * notification is raised only when the value differs.
 */
using System;
using GalaSoft.MvvmLight;
namespace BrariVo.UI.Model
{
    public class OnboardingItem : ObservableObject
    {
        public OnboardingItem()
        {
        }

        private string _Title;
        const string Title_Property = "Title";
        public string Title 
        {
            get { return _Title; }
            set { Set<string>(Title_Property, ref _Title, value); }
        }

        private string _Subtitle;
        const string Subtitle_Property = "Subtitle";
        public string Subtitle
        {
            get { return _Subtitle; }
            set { Set<string>(Subtitle_Property, ref _Subtitle, value); }
        }

        private string _Footer;
        const string Footer_Property = "Footer";
        public string Footer
        {
            get { return _Footer; }
            set { Set<string>(Footer_Property, ref _Footer, value); }
        }

        /// <summary>
        /// Image holds a Uri rather than a string, so callers must build a Uri before assigning it.
        /// </summary>
        private Uri _Image;
        const string Image_Property = "Image";
        public Uri Image
        {
            get { return _Image; }
            set { Set<Uri>(Image_Property, ref _Image, value); }
        }

    }
}
