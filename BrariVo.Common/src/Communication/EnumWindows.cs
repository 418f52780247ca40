using System;
using System.Runtime.InteropServices;

namespace BrariVo.Common.Communication
{
   /// <summary>
   /// Represents a list of applications
   /// </summary>
   public class EnumWindows
	{
		/// <summary>
		/// The collection containing all the information about the 
		/// currently running applications
		/// </summary>
		private EnumWindowsCollection items;
		/// <summary>
		/// Gets the collection containing all the information about the 
		/// currently running applications
		/// </summary>
		public EnumWindowsCollection Items
		{
			get{return items;}
		}
		
		/// <summary>
		/// Populates the Items collection with all top-level windows
		/// </summary>
		public void GetWindows()
		{
			// Each call replaces the collection, so handles from an earlier run are dropped. Items
			// stays null until the first call.
			items=new EnumWindowsCollection();
			// The enumeration is synchronous, so Items is complete when this returns. The lParam
			// of 0 is not read by the callback.
			UnManagedMethods.EnumWindows(new EnumWindowsProc(WindowEnum),0);
		}
		/// <summary>
		/// Populates the Items collection with all child windows of the given parent window
		/// </summary>
		/// <param name="hWndParent">Window handle which has the children windows</param>
		public void GetWindows(IntPtr hWndParent)
		{
			items=new EnumWindowsCollection();
			// Lists the child windows of the given parent, one handle per callback.
			UnManagedMethods.EnumChildWindows(hWndParent,new EnumWindowsProc(WindowEnum),0);
		}
		/// <summary>
		/// Callback procedure
		/// </summary>
		/// <param name="hWnd">Handle of the window enumerated</param>
		/// <param name="lParam">Not used.</param>
		/// <returns>Returns 1 to continue the enumeration or 0 to stop the enumeration</returns>
		private int WindowEnum(IntPtr hWnd, int lParam)
		{
           // Converts the managed bool to the Win32 BOOL result. Returning 0 ends the enumeration
           // early.
           if (OnWindowEnum(hWnd))
           {
               return 1;
           }
            return 0;
		}
        /// <summary>
        /// Override this method to get notification when a new window has been enumerated.
        /// </summary>
        /// <param name="hWnd">Window handle to a enumerated window</param>
        /// <returns>Return true to continue fetching window handles, otherwise false to stop the enumeration.</returns>
        protected virtual bool OnWindowEnum(IntPtr hWnd)
        {
            // Overrides that skip the base call must fill Items themselves, or it stays empty.
            items.Add(hWnd);
            return true;
        }
		/// <summary>
		/// Defines the signature of the callback method for enumerating native windows
		/// </summary>
		private delegate int EnumWindowsProc(IntPtr hwnd,int lParam);

		/// <summary>
		/// Holds all the native methods being used
		/// </summary>
		private class UnManagedMethods
		{
			/// <summary>
			/// The EnumWindows function enumerates all top-level windows on the screen 
			/// by passing the handle to each window, in turn, to an application-defined 
			/// callback function. EnumWindows continues until the last top-level window is 
			/// enumerated or the callback function returns FALSE.
			/// </summary>
			/// <param name="lpEnumFunc">Callback function that will receive 
			/// the window handles.</param>
			/// <param name="lParam">Application defined value to be passed to the callback method.</param>
			/// <returns>If the function succeeds, the return value is nonzero, otherwise it is zero.</returns>
			[DllImport("user32")]
			public static extern int EnumWindows(EnumWindowsProc lpEnumFunc,int lParam);	
			/// <summary>
			/// The EnumChildWindows function enumerates the child windows of a parent window 
			/// by passing the handle to each child window, in turn, to an application-defined 
			/// callback function. EnumChildWindows continues until the last child window is 
			/// enumerated or the callback function returns FALSE.
			/// </summary>
			/// <param name="hWndParent">Handle to the Parent Window</param>
			/// <param name="lpEnumFunc">Callback function that will receive 
			/// the window handles.</param>
			/// <param name="lParam">Application defined value to be passed to the callback method.</param>
			/// <returns>The return value is not used.</returns>
			[DllImport("user32")]
			public static extern int EnumChildWindows(IntPtr hWndParent,EnumWindowsProc lpEnumFunc,int lParam);
		}
	}
}
