/*
 * Lists where an upload came from; IBrariVoWrapper.UploadFile takes one of these.
 */
namespace BrariVo.Common.UserInterface.Tracking
{
	public enum UploadSource
	{
		pasteboard, 
		screenshot, 
		webcam_recording, 
		computer, 
		external_app, 
		screen_recording, 
		note, 
		drag_and_drop,
		webcam_image
	}
}
