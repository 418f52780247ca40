/*
 * Handles what is dropped on the floating icon and opens the flyout. DropCommand sends a drop, by
 * its data format, to image upload, bookmark creation, text upload or file upload. Nothing happens
 * when the window manager disallows drops. ShowFlyoutCommand passes the icon's position on to the
 * window manager. Commands exposes the same window manager instance that the constructor stores.
 */
using GalaSoft.MvvmLight;
using System.Windows.Input;
using System;

using GalaSoft.MvvmLight.CommandWpf;

using CommonServiceLocator;
using BrariVo.Common.Communication;
using BrariVo.Common.UserInterface;
using BrariVo.Data.Services;
using BrariVo.Common.Data;
using System.Windows;
using System.Drawing;

namespace BrariVo.UI.ViewModels
{
    public class FloatingIconViewModel : ViewModelBase
    {
        private IWindowManager _windowManager = null;
        private IDropCreator _dropCreator = null;
        private IBookmarkService _bookmarkService = null;

        private const string DropCommand_Property = "DropCommand";
        private ICommand _DropCommand = null;

        private const string ShowFlyoutCommand_Property = "ShowFlyoutCommand";
        private ICommand _ShowFlyoutCommand = null;

        private const string Commands_Property = "Commands";
        private IWindowManager _Commands = null;

        public FloatingIconViewModel(IWindowManager windowManager, IDropCreator dropCreator, IBookmarkService bookmarkservice)
        {
            // _Commands and _windowManager start as the same object; setting Commands later
            // changes only _Commands.
            _Commands = windowManager;
            _windowManager = windowManager;
            _dropCreator = dropCreator;
            _bookmarkService = bookmarkservice;

            DropCommand = new RelayCommand<DragEventArgs>((args) => DoHandlePreviewDrop(args));
            ShowFlyoutCommand = new RelayCommand<FloatingIconPosition>(DoShowFlyoutCommand);
        }

        #region Properties

        public ICommand DropCommand
        {
            get { return _DropCommand; }
            set { Set(DropCommand_Property, ref _DropCommand, value); }
        }

        public ICommand ShowFlyoutCommand
        {
            get { return _ShowFlyoutCommand; }
            set { Set(ShowFlyoutCommand_Property, ref _ShowFlyoutCommand, value); }
        }

        public IWindowManager Commands
        {
            get { return _Commands; }
            set { Set(Commands_Property, ref _Commands, value); }
        }
        #endregion Properties

        /// <summary>
        /// Formats are tested in order: bitmap, then text, then file list. Only the first present
        /// one is handled, so a drop that carries both text and files is treated as text.
        /// </summary>
        private void DoHandlePreviewDrop(DragEventArgs e)
        {
            if (_windowManager.AllowDrop)
            {
                if (e.Data.GetDataPresent(System.Windows.DataFormats.Bitmap))
                {
                    Image img = (Image)e.Data.GetData(typeof(System.Drawing.Bitmap));
                    _dropCreator.UploadImage(img, Data.Model.UploadSource.DragDrop);
                }
                else if (e.Data.GetDataPresent(System.Windows.DataFormats.Text))
                {
                    var url = (string)e.Data.GetData(System.Windows.DataFormats.Text);
                    // Text that passes IsValidUrl becomes a bookmark; any other text is uploaded
                    // as a text drop.
                    if (IsValidUrl(url))
                    {
                        _bookmarkService.AddBookmark(url);
                    }
                    else
                    {
                        _dropCreator.UploadText(url);
                    }
                }
                else if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
                {
                    var item = ((string[])e.Data.GetData(System.Windows.DataFormats.FileDrop));
                    // An empty file list is ignored. One path goes to UploadFile with a null
                    // second argument, and several paths go to UploadFiles in one call.
                    if (item.Length > 0)
                    {
                        if (item.Length == 1)
                        {
                            _dropCreator.UploadFile(item[0], null, Data.Model.UploadSource.DragDrop);
                        }
                        else
                        {
                            _dropCreator.UploadFiles(item, Data.Model.UploadSource.DragDrop);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The string must pass the Uri constructor, which needs an absolute URI, as well as
        /// IsWellFormedUriString. Plain words such as "hello" make the constructor throw, so they
        /// return false and are uploaded as text.
        /// </summary>
        private bool IsValidUrl(string url)
        {
            if (url == null)
            {
                return false;
            }

            try
            {
                Uri myUri = new Uri(url);
                return Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute);
            }
            catch
            {
                return false;
            }
        }

        #region Commands

        private void DoShowFlyoutCommand(FloatingIconPosition position)
        {
            _windowManager.ShowFlyout(position);
        }

        #endregion Commands
    }
}
