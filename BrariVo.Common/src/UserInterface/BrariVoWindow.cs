/*
 * A WPF window whose ContentAs returns Content as class T, or null if Content is not a T.
 */
using System.Windows;

namespace BrariVo.Common.UserInterface
{
    public class BrariVoWindow : Window
    {
        public BrariVoWindow()
        {
        }

        public T ContentAs<T>()
            where T : class
        {
            return Content as T;
        }
    }
}
