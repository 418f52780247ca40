using BrariVo.Data.Services;
using CommonServiceLocator;
using BrariVo.Data.Core;
using RestSharp;

namespace BrariVo.Data.Model
{
    /// <summary>
    /// The numeric values are the wire values; renumbering or reordering changes what the server
    /// receives.
    /// </summary>
    public enum UploadSource
    {
        /// <summary>
        /// The drop was uploaded by the mac pasteboard uploader.
        /// </summary>
        pasteboard=0,

        /// <summary>
        /// The drop was uploaded while using annotation mode.
        /// </summary>
        annotation=1,

        /// <summary>
        /// The drop was a screenshot.
        /// </summary>
        screenshot=2,

        /// <summary>
        /// The drop was a webcam recording.
        /// </summary>
        webcam_recording=3,

        /// <summary>
        /// The drop was uploaded via a computer outside of annotation mode or screenshot.
        /// </summary>
        computer=4,

        /// <summary>
        /// The drop was uploaded programmatically by an external app or service.
        /// </summary>
        external_app=5,

        /// <summary>
        /// The drop was a screen recording.
        /// </summary>
        screen_recording=6,

        /// <summary>
        /// The drop was a note.
        /// </summary>
        note=7,

        /// <summary>
        /// The drop was uploaded via drag and drop.
        /// </summary>
        drag_and_drop=8,

        /// <summary>
        /// The drop was uploaded from the webcam.
        /// </summary>
        webcam_image=9,

        // Sources named by the Windows client; their names are sent as they are.
        Text=10,
        Clipboard=11,
        ClipboardEntry=12,
        DraggedFile=13,
        ScreenShot=14,
        ScreenHotkeyImage=15,
        VideoRecordFile=16,
        PrintScreen=17,
        Flyout=18,
        DragDrop=19,
        Content=20
        }
}
