namespace BrariVo.Common.Data
{
	public class StringTools : IStringTools
	{
		/// <summary>
		/// The part before "@": "jane.doe@example.com" gives "jane.doe". Text without "@" comes
		/// back whole.
		/// </summary>
		public string ExtractUserName(string email)
		{
			if (string.IsNullOrEmpty(email))
				return email;

			var at = email.IndexOf('@');
			return at < 0 ? email : email.Substring(0, at);
		}

		/// <summary>
		/// English ordinal suffix: 1 "st", 2 "nd", 3 "rd", 11 to 13 "th", 21 "st", 22 "nd".
		/// </summary>
		public string GetDaySuffix(int day)
		{
			if (day % 100 >= 11 && day % 100 <= 13)
				return "th";

			switch (day % 10)
			{
				case 1: return "st";
				case 2: return "nd";
				case 3: return "rd";
				default: return "th";
			}
		}
	}
}
