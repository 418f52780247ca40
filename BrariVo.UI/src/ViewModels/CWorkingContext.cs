namespace BrariVo.UI.ViewModels
{
	/// <summary>
	/// What an area selector shows: the resource keys of its empty-state and static-content
	/// templates, and the message placed over the selection.
	/// </summary>
	public class CWorkingContext
	{
		public string EmptyState_Key { get; set; }

		public string StaticContent_Key { get; set; }

		public string StaticMessage { get; set; }
	}
}
