namespace BrariVo.Data.Integrations
{
    /// <summary>
    /// Property names match the Trello JSON field names exactly, so the deserializer maps them
    /// without attributes. Only the fields this client reads are listed.
    /// </summary>
    public class TrelloUserInfo
    {
        public string id { get; set; }
    }

    public class TrelloBoard
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class TrelloList
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// A card counts as created when id is set.
    /// </summary>
    public class TrelloPostCardResponse
    {
        public string id { get; set; }
    }
}
