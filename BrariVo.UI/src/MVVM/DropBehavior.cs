/*
 * Attaches an ICommand to a UIElement so that dropping onto the element runs the command.
 * SetDropCommand stores the command in a private attached property, and the change callback
 * subscribes a Drop handler.
 */
using System.Windows;
using System.Windows.Input;

namespace MVVM
{
    public static class DropBehavior
    {
        private static readonly DependencyProperty DropCommandProperty = DependencyProperty.RegisterAttached("DropCommand", typeof(ICommand), typeof(DropBehavior), new PropertyMetadata(DropCommandPropertyChangedCallBack));

        public static void SetDropCommand(this UIElement inUIElement, ICommand inCommand)
        {
            inUIElement.SetValue(DropCommandProperty, inCommand);
        }

        private static ICommand GetDropCommand(UIElement inUIElement)
        {
            var _command = (ICommand)inUIElement.GetValue(DropCommandProperty);
            return _command;
        }

        private static void DropCommandPropertyChangedCallBack(DependencyObject inDependencyObject, DependencyPropertyChangedEventArgs inEventArgs)
        {
            var uiElement = inDependencyObject as UIElement;
            if (uiElement == null) return;

            // The command is read at drop time rather than captured, so the latest value set is
            // the one executed; it receives the DragEventArgs, and the event is marked handled so
            // it stops routing.
            uiElement.Drop += (sender, args) =>
            {
                var command = GetDropCommand(uiElement);
                command.Execute(args);
                args.Handled = true;
            };
        }
    }
}
