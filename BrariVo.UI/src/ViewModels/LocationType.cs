using System;

namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// Sides of a selected area with room for the recording toolbar; several can be set at once.
	/// </summary>
	[Flags]
	public enum LocationType
	{
		None = 0,
		Top = 1,
		Bottom = 2,
		Left = 4,
		Right = 8
	}
}
