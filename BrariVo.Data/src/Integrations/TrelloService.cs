/*
 * Calls the Trello REST API to check the key and token and return the member id, list that
 * member's boards, list a board's lists, and create a card in a list. Credentials come in through
 * write-only setters and go out as key and token parameters on each request. Requests use the
 * cached client from TrelloServiceBase, whose BaseUrl each method resets before use. GetBoards
 * needs the member id set through TrelloUserId, which GetUserInfo can supply. No method throws:
 * failures return an empty string, an empty collection or false.
 */
using BrariVo.Data.Core;
using System;
using System.Threading.Tasks;
using RestSharp;
using System.Collections.ObjectModel;

namespace BrariVo.Data.Integrations
{
    public class TrelloService : TrelloServiceBase
    {
        private string apiKey = string.Empty;
        private string userToken = string.Empty;
        private string idUser = string.Empty;

        /// <summary>
        /// The three credentials are write-only, and each method reads the fields directly, so set
        /// them before calling.
        /// </summary>
        public string TrelloApiKey { set { apiKey = value; } }

        public string TrelloUserToken { set { userToken = value; } }

        public string TrelloUserId { set { idUser = value; } }

        public TrelloService(IBrariVoContextLocator contextLocator) : base(contextLocator)
        {
        }

        //Check API key and user token is valid. Return id user if valid
        public async Task<string> GetUserInfo()
        {
            // Credentials are not checked first, so empty values go to the server; any exception,
            // or a null response, returns an empty string.
            try
            {
                var client = GetClient();
                client.BaseUrl = new Uri(baseURL + "members/me?");
                var request = new RestRequest(Method.GET);
                request.AddParameter("key", apiKey);
                request.AddParameter("token", userToken);

                var response = await this.ExecuteAsync<TrelloUserInfo>(client, request);
                if (response != null)
                {
                    // The member id returned here is the value TrelloUserId expects for GetBoards.
                    return response.id;
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        //Get a list of boards that member belongs to
        public async Task<ObservableCollection<TrelloBoard>> GetBoards()
        {
            var boards = new ObservableCollection<TrelloBoard>();
            // All three credentials are required because the member id forms part of the request
            // path.
            if (string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(userToken) || string.IsNullOrEmpty(idUser))
            {
                return boards;
            }
            try
            {
                var client = GetClient();
                client.BaseUrl = new Uri(baseURL + "members/" + idUser + "/boards?");
                var request = new RestRequest(Method.GET);
                request.AddParameter("key", apiKey);
                request.AddParameter("token", userToken);
                boards = await this.ExecuteAsync<ObservableCollection<TrelloBoard>>(client, request);
            }
            catch
            {
                return new ObservableCollection<TrelloBoard>();
            }
            return boards;
        }

        //Get a list of lists on the board
        public async Task<ObservableCollection<TrelloList>> GetLists(string idBoard)
        {
            var lists = new ObservableCollection<TrelloList>();
            // Unlike GetBoards, this needs no member id; the board id goes into the path instead.
            if (string.IsNullOrEmpty(idBoard) || string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(userToken))
            {
                return lists;
            }
            try
            {
                var client = GetClient();
                client.BaseUrl = new Uri(baseURL + "boards/" + idBoard + "/lists?");
                var request = new RestRequest(Method.GET);
                request.AddParameter("key", apiKey);
                request.AddParameter("token", userToken);
                lists = await this.ExecuteAsync<ObservableCollection<TrelloList>>(client, request);
            }
            catch
            {
                return new ObservableCollection<TrelloList>();
            }

            return lists;
        }

        //Post card to specified list
        public async Task<bool> PostCard(string idList, string title, string description, string urlSource)
        {
            // Only the credentials are checked; idList and the text fields are sent as given.
            if (string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(userToken))
            {
                return false;
            }
            try
            {
                var client = GetClient();
                client.BaseUrl = new Uri(baseURL + "cards?");
                var request = new RestRequest(Method.POST);
                // keepFromSource is always "all"; the card's name, description and source URL come
                // from the arguments.
                request.AddParameter("keepFromSource", "all");
                request.AddParameter("idList", idList);
                request.AddParameter("name", title);
                request.AddParameter("desc", description);
                request.AddParameter("urlSource", urlSource);
                request.AddParameter("key", apiKey);
                request.AddParameter("token", userToken);
                var response = await this.ExecuteAsync<TrelloPostCardResponse>(client, request);
                // Success means the created card came back with a non-empty id; a null response
                // throws and falls to the catch, which returns false.
                return !string.IsNullOrEmpty(response.id);
            }
            catch
            {
                return false;
            }
        }
    }
}
