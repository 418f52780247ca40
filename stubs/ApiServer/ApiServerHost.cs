// Stand-in for the product's REST API server, its S3-style upload host and its push host, on 127.0.0.1.
// Answers the endpoints the BrariVo.Data services call (sign-in with a Basic challenge, token, JWT exchange, drops,
// uploads, comments, security, sharing, teams, plans, messages, support, accounts, SSO, v4 collections, push
// configuration and channel auth), the sign-in redirect ("mac") and the drop and search pages the client opens in
// the browser, from the state it keeps in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public class ApiServerHost
    {
        private readonly object _gate = new object();
        private readonly string _secret = Guid.NewGuid().ToString("N");
        private readonly List<User> _users = new List<User>();
        private readonly List<Team> _teams = new List<Team>();
        private readonly List<Drop> _drops = new List<Drop>();
        private readonly List<Message> _messages = new List<Message>();
        private readonly List<Collection> _collections = new List<Collection>();
        private readonly Dictionary<string, PendingUpload> _uploads = new Dictionary<string, PendingUpload>();
        private readonly HashSet<string> _ssoDomains = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private int _nextId = 1;
        private readonly Random _random = new Random();

        private readonly int _port, _tlsPort, _pushPort;
        private readonly string _certPath, _certPassword;
        private PlainFrontEnd _http;
        private TlsFrontEnd _https;
        private PushServer _push;

        public const string PushKey = "apiserver-push-key";
        public const string PushAppId = "1";

        /// <summary>Ports 0 pick free ones. The certificate defaults to apiserver.pfx beside this assembly.</summary>
        public ApiServerHost(int port = 0, int tlsPort = 0, int pushPort = 0, string certPath = null, string certPassword = "apiserver")
        {
            _port = port;
            _tlsPort = tlsPort;
            _pushPort = pushPort;
            _certPath = certPath ?? DefaultCertificatePath;
            _certPassword = certPassword;
        }

        /// <summary>Beside the assembly's original file (CodeBase: test runners may run a shadow copy).</summary>
        public static string DefaultCertificatePath =>
            Path.Combine(Path.GetDirectoryName(new Uri(typeof(ApiServerHost).Assembly.CodeBase).LocalPath), "apiserver.pfx");

        /// <summary>The API root ("http://127.0.0.1:port/"); every link the server hands out starts with it.</summary>
        public string BaseUrl { get; private set; }
        /// <summary>The same API and the upload endpoint over TLS ("https://127.0.0.1:port/").</summary>
        public string TlsBaseUrl { get; private set; }
        /// <summary>host:port of the WebSocket push host.</summary>
        public string PushHost { get; private set; }
        public X509Certificate2 Certificate { get; private set; }

        public void Start()
        {
            var port = _port == 0 ? FreePort() : _port;
            _http = new PlainFrontEnd(port, Handle);
            BaseUrl = $"http://127.0.0.1:{port}/";
            Certificate = new X509Certificate2(_certPath, _certPassword, X509KeyStorageFlags.Exportable);
            _https = new TlsFrontEnd(_tlsPort, Certificate, Handle);
            TlsBaseUrl = $"https://127.0.0.1:{_https.Port}/";
            _push = new PushServer(_pushPort, PushKey, _secret, Handle);
            PushHost = $"127.0.0.1:{_push.Port}";
        }

        public void Stop()
        {
            _http?.Stop();
            _https?.Stop();
            _push?.Stop();
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        #region State set-up (arguments of the program, or a test's own calls)

        /// <summary>Adds a confirmed user; plan is "free", "pro" or "team"; a team name makes the user its owner.</summary>
        public void AddUser(string email, string password, string plan = "free", string team = null)
        {
            lock (_gate)
            {
                var user = NewUser(email, password, Plan.All.First(p => p.Code == plan));
                user.Confirmed = true;
                if (!string.IsNullOrEmpty(team))
                {
                    var t = new Team { Id = _nextId++, Name = team, Slug = Slugify(team), OwnerId = user.Id };
                    t.Members.Add(user.Id);
                    _teams.Add(t);
                }
            }
        }

        /// <summary>Adds a server message for the user and pushes it to the user's channel.</summary>
        public void AddMessage(string email, string subtitle, string body, string messageType = "info")
        {
            lock (_gate)
            {
                var user = FindUser(email);
                var m = new Message
                {
                    Id = _nextId++, UserId = user.Id, Subtitle = subtitle, Body = body, MessageType = messageType,
                    ViewType = "once", ActionText = "Open", ActionLink = BaseUrl + "account", DismissText = "Dismiss"
                };
                _messages.Add(m);
                _push?.Publish(user.UserChannel, "old-api-message", m.ToJson(BaseUrl));
            }
        }

        /// <summary>Users of this e-mail domain sign in through SSO.</summary>
        public void AddSsoDomain(string domain)
        {
            lock (_gate)
                _ssoDomains.Add(domain);
        }

        #endregion

        private User NewUser(string email, string password, Plan plan)
        {
            var user = new User
            {
                Id = _nextId++, Email = email.Trim().ToLowerInvariant(), Password = password, Plan = plan,
                Token = Guid.NewGuid().ToString("N")
            };
            _users.Add(user);
            return user;
        }

        private User FindUser(string email) =>
            _users.FirstOrDefault(u => u.Email == (email ?? "").Trim().ToLowerInvariant());

        private string Slugify(string name) =>
            Regex.Replace(name.ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-') + "-" + _nextId;

        private string NewSlug()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
            return new string(Enumerable.Range(0, 10).Select(_ => chars[_random.Next(chars.Length)]).ToArray());
        }

        private static bool IsEmail(string s) => !string.IsNullOrWhiteSpace(s) && Regex.IsMatch(s.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        private static JObject Body(ApiRequest r)
        {
            try { return JObject.Parse(r.Text); }
            catch { return new JObject(); }
        }

        /// <summary>The "page" (from 1) and "per_page" query values, where missing or not positive 1 and defaultPerPage.</summary>
        private static (int page, int perPage) Paging(ApiRequest r, int defaultPerPage)
        {
            int.TryParse(r.Query["per_page"], out var perPage);
            int.TryParse(r.Query["page"], out var page);
            return (page > 0 ? page : 1, perPage > 0 ? perPage : defaultPerPage);
        }

        private static ApiResponse Challenge()
        {
            var resp = ApiResponse.Error(401, "You need to sign in or sign up before continuing.");
            resp.Headers["WWW-Authenticate"] = "Basic realm=\"BrariVo API\"";
            return resp;
        }

        #region Authentication

        /// <summary>Token header ("Token token=x" or "Token token=\"x\""), Bearer JWT, Basic e-mail/password, or the session cookie.</summary>
        private User Authenticate(ApiRequest r, out bool badPassword)
        {
            badPassword = false;
            var auth = r.Headers["Authorization"] ?? "";
            if (auth.StartsWith("Token ", StringComparison.OrdinalIgnoreCase))
            {
                var m = Regex.Match(auth, "token=\"?([^\"]*)\"?");
                return _users.FirstOrDefault(u => u.Token == m.Groups[1].Value);
            }
            if (auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return UserOfJwt(auth.Substring(7).Trim());
            if (auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim()));
                var c = pair.IndexOf(':');
                var user = FindUser(pair.Substring(0, Math.Max(c, 0)));
                if (user != null && c >= 0 && user.Password == pair.Substring(c + 1))
                {
                    user.SessionId = user.SessionId ?? Guid.NewGuid().ToString("N");
                    return user;
                }
                badPassword = true;
                return null;
            }
            var cookie = Regex.Match(r.Headers["Cookie"] ?? "", "_brarivo_session=([0-9a-f]+)");
            return cookie.Success ? _users.FirstOrDefault(u => u.SessionId == cookie.Groups[1].Value) : null;
        }

        private static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private string JwtSignature(string head, string payload)
        {
            using (var h = new HMACSHA256(Encoding.UTF8.GetBytes(_secret)))
                return B64(h.ComputeHash(Encoding.UTF8.GetBytes(head + "." + payload)));
        }

        private string Jwt(User user)
        {
            var head = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            var payload = B64(Encoding.UTF8.GetBytes(new JObject { ["sub"] = user.Id, ["email"] = user.Email, ["iat"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() }.ToString(Newtonsoft.Json.Formatting.None)));
            return head + "." + payload + "." + JwtSignature(head, payload);
        }

        /// <summary>The user the JWT's "sub" names, once its signature is checked.</summary>
        private User UserOfJwt(string jwt)
        {
            var parts = jwt.Split('.');
            if (parts.Length != 3 || JwtSignature(parts[0], parts[1]) != parts[2])
                return null;
            var json = parts[1].Replace('-', '+').Replace('_', '/');
            json = json.PadRight(json.Length + (4 - json.Length % 4) % 4, '=');
            var sub = (int?)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(json)))["sub"];
            return _users.FirstOrDefault(u => u.Id == sub);
        }

        #endregion

        private ApiResponse Handle(ApiRequest r)
        {
            try
            {
                lock (_gate)
                {
                    // A request that changes what the client reads as a user's account pushes "account-update".
                    var before = _users.ToDictionary(u => u, AccountState);
                    var resp = Route(r);
                    foreach (var u in before.Keys.Where(u => AccountState(u) != before[u]))
                        _push?.Publish(u.UserChannel, "account-update", AccountJson(u));
                    return resp;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return ApiResponse.Error(500, ex.Message);
            }
        }

        private ApiResponse Route(ApiRequest r)
        {
            var seg = r.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var p = r.Path;

            // Endpoints that need no signed-in user
            if (p == "" && (r.Method == "HEAD" || r.Method == "GET"))
                return ApiResponse.Json(new JObject { ["status"] = "ok" });
            if (p == "upload" && r.Method == "POST")
                return r.Secure ? Upload(r) : ApiResponse.Error(400, "uploads are accepted over https only");
            if (p == "graphql" && r.Method == "POST")
                return ExchangeJwt(r);
            if (p == "reset" && r.Method == "POST")
                return ResetPassword(r);
            if (p == "register" && r.Method == "POST")
                return Register(r);
            if (p == "account/resend_confirmation" && r.Method == "POST")
                return ResendConfirmation(r);
            if (p == "v2/saml_redirect" && r.Method == "GET")
                return SsoUrl(r);
            if (p == "drops/stream" && r.Method == "GET")
                return PushConfiguration(r);
            if (seg.Length >= 3 && seg[0] == "files" && r.Method == "GET")
                return FileContent(seg[1], false);
            if (seg.Length == 2 && seg[0] == "thumbnails" && r.Method == "GET")
                return FileContent(seg[1], true);
            if (p == "mac" && r.Method == "GET")
                return SignInRedirect(r);
            if (p == "redirect/search" && r.Method == "GET")
                return SearchPage(r);
            if (seg.Length == 1 && r.Method == "GET" && FindDrop(p) is Drop page)
                return DropPage(r, page);

            var user = Authenticate(r, out var badPassword);
            if (user == null)
                return badPassword || !(r.Headers["Authorization"] ?? "").StartsWith("Bearer") ? Challenge() : ApiResponse.Error(401, "invalid token");

            if (p == "account" && r.Method == "GET")
            {
                var resp = ApiResponse.Json(AccountJson(user));
                if (user.SessionId != null)
                    resp.Headers["Set-Cookie"] = "_brarivo_session=" + user.SessionId + "; path=/";
                return resp;
            }
            if (p == "pusher/auth" && r.Method == "POST")
                return ChannelAuth(r, user);
            if (p == "v2/user/token" && r.Method == "GET")
                return ApiResponse.Json(new JObject { ["token"] = user.Token });
            if (p == "plan" && r.Method == "GET")
                return ApiResponse.Json(user.Plan.ToJson());
            if (p == "plans" && r.Method == "GET")
                return ApiResponse.Json(new JArray(Plan.All.Select(x => x.ToJson())));
            if (p == "teams" && r.Method == "GET")
                return ApiResponse.Json(new JObject { ["teams"] = new JArray(TeamsOf(user).Select(t => t.ToJson(user.Id))) });
            if (p == "v2/user/abilities" && r.Method == "GET")
                return ApiResponse.Json(new JObject { ["abilities"] = new JObject { ["comment"] = true, ["restrict"] = user.Plan.IsPro, ["annotate"] = true } });
            if (p == "v2/action_bar" && r.Method == "GET")
                return ApiResponse.Json(ActionBar(user));
            if (p == "messages/limits" && r.Method == "GET")
                return ApiResponse.Json(new JArray(LimitMessages(user)));
            if (p == "v2/achievements" && r.Method == "GET")
                return ApiResponse.Json(Achievements(user));
            if (p == "contact/support" && r.Method == "POST")
                return Support(r, user);
            if (p == "messages" && r.Method == "GET")
                return ApiResponse.Json(new JArray(_messages.Where(m => m.UserId == user.Id && m.State != "dismiss").Select(m => m.ToJson(BaseUrl))));
            if (seg.Length == 2 && seg[0] == "messages" && r.Method == "PUT")
                return MessageState(r, user, seg[1]);
            if (seg.Length == 3 && seg[0] == "teams" && seg[2] == "invitations" && r.Method == "POST")
                return Invite(r, user, seg[1]);

            // Drops
            if (p == "items" && r.Method == "GET")
                return ListItems(r, user);
            if (p == "items" && r.Method == "POST")
                return Bookmark(r, user);
            if (p == "items/new" && r.Method == "GET")
                return ApiResponse.Json(NewItem(user, null));
            if ((p == "items/s3" || p == "annotations/s3") && r.Method == "GET")
                return FinishUpload(r, user);
            if (seg.Length == 3 && seg[0] == "annotations" && seg[2] == "edit" && r.Method == "GET")
            {
                var d = OwnDrop(user, seg[1]);
                return d == null ? ApiResponse.Error(404, "Not found") : ApiResponse.Json(NewItem(user, d));
            }
            if (seg.Length == 2 && seg[0] == "items")
                return Item(r, user, seg[1]);
            if (seg.Length == 3 && seg[0] == "items" && seg[2] == "comments")
                return Comments(r, user, seg[1]);
            if (seg.Length == 4 && seg[0] == "items" && seg[2] == "comments" && r.Method == "DELETE")
                return DeleteComment(user, seg[1], seg[3]);
            if (seg.Length == 3 && seg[0] == "items" && seg[2] == "share" && r.Method == "POST")
                return Share(r, user, seg[1]);
            if (seg.Length == 4 && seg[0] == "v2" && seg[1] == "items" && seg[3] == "security")
                return Security(r, user, seg[2]);
            if (seg.Length >= 2 && seg[0] == "v4" && seg[1] == "collections")
                return Collections(r, user, seg);

            return ApiResponse.Error(404, "Not found");
        }

        #region Sign-in sequence

        private JObject AccountJson(User user) => new JObject
        {
            ["id"] = user.Id, ["email"] = user.Email, ["name"] = user.Email.Split('@')[0], ["confirmed"] = user.Confirmed,
            ["plan"] = user.Plan.Code, ["team"] = TeamsOf(user).FirstOrDefault()?.ToJson(user.Id),
            ["socket"] = new JObject
            {
                ["auth_url"] = PushAuthUrl(user),
                ["channels"] = new JObject { ["items"] = user.ItemsChannel, ["user"] = user.UserChannel }
            }
        };

        /// <summary>What the client reads as the account (account, plan, teams, action bar, achievements), as one text.</summary>
        private string AccountState(User user) =>
            new JArray(AccountJson(user), user.Plan.ToJson(), new JArray(TeamsOf(user).Select(t => t.ToJson(user.Id))), ActionBar(user),
                Achievements(user)).ToString(Newtonsoft.Json.Formatting.None);

        /// <summary>mac?token=…&amp;redirect_to=…: the browser's sign-in by the account's token; sets the session cookie
        /// and redirects.</summary>
        private ApiResponse SignInRedirect(ApiRequest r)
        {
            var user = _users.FirstOrDefault(u => u.Token == r.Query["token"]);
            if (user == null)
                return Challenge();
            user.SessionId = user.SessionId ?? Guid.NewGuid().ToString("N");
            var resp = ApiResponse.Empty(302);
            resp.Headers["Set-Cookie"] = "_brarivo_session=" + user.SessionId + "; path=/";
            resp.Headers["Location"] = r.Query["redirect_to"] ?? "/";
            return resp;
        }

        private IEnumerable<Team> TeamsOf(User user) => _teams.Where(t => t.Members.Contains(user.Id));

        private JObject ActionBar(User user)
        {
            var team = TeamsOf(user).FirstOrDefault();
            return new JObject
            {
                ["img"] = null, ["img_url"] = null, ["team_name"] = team?.Name, ["team_slug"] = team?.Slug,
                ["team_name_url"] = team == null ? null : BaseUrl + "teams/" + team.Slug, ["user_name_url"] = BaseUrl + "account",
                ["cta_text"] = user.Plan.IsPro ? null : "Upgrade to Pro", ["cta_url"] = user.Plan.IsPro ? null : BaseUrl + "plans",
                ["user_type"] = user.Plan.Code, ["action"] = user.Plan.IsPro ? "none" : "upgrade", ["memberships_url"] = BaseUrl + "teams",
                ["tracking_params"] = new JObject
                {
                    ["campaign_name"] = "action_bar", ["campaign_source"] = "windows_app", ["campaign_medium"] = "app",
                    ["campaign_term"] = user.Plan.Code, ["plan"] = user.Plan.Code, ["user_subscription_type"] = user.Plan.Code
                }
            };
        }

        private IEnumerable<JObject> LimitMessages(User user)
        {
            JObject Limit(string title, string message) => new JObject
            {
                ["title"] = title, ["message"] = message, ["limit_error_title"] = title, ["limit_action_title"] = "Upgrade",
                ["limit_action_link"] = BaseUrl + "plans", ["limit_image_link"] = null, ["limit_offer_title"] = "Go Pro"
            };
            yield return new JObject
            {
                ["file_too_large"] = Limit("File too large", $"Your {user.Plan.Name} plan uploads files up to {user.Plan.MaximumUploadSize / (1024 * 1024)} MB."),
                ["too_many_files"] = Limit("Too many files", user.Plan.UploadsLimit == null ? "Your plan has no upload limit." : $"Your {user.Plan.Name} plan holds up to {user.Plan.UploadsLimit} drops."),
                ["blocked_file_type"] = Limit("File type not allowed", "This file type can't be uploaded."),
                ["unconfirmed_user"] = Limit("Confirm your e-mail", $"Confirm {user.Email} to keep uploading.")
            };
        }

        private JObject Achievements(User user)
        {
            var all = new[]
            {
                new { name = "first_upload", title = "Upload your first drop", done = _drops.Any(d => d.OwnerId == user.Id) },
                new { name = "first_comment", title = "Comment on a drop", done = _drops.Any(d => d.Comments.Any(c => c.AuthorId == user.Id)) },
                new { name = "invite_member", title = "Invite a team member", done = _teams.Any(t => t.OwnerId == user.Id && t.Invited.Count > 0) },
            };
            var current = all.FirstOrDefault(a => !a.done);
            return new JObject
            {
                ["achievements"] = new JArray(all.Select(a => new JObject { ["name"] = a.name, ["title"] = a.title, ["done"] = a.done })),
                ["current_achievement"] = current == null ? null : new JObject
                {
                    ["title"] = current.title, ["message"] = current.title + " to complete your profile.", ["image_url"] = null,
                    ["action_url"] = BaseUrl + "achievements/" + current.name, ["type_name"] = current.name,
                    ["percent_completed"] = all.Count(a => a.done) * 100 / all.Length
                }
            };
        }

        /// <summary>GraphQL: mutation JWT { exchangeJwt (token: "...") { payload } }</summary>
        private ApiResponse ExchangeJwt(ApiRequest r)
        {
            var query = (string)Body(r)["query"] ?? "";
            var m = Regex.Match(query, @"exchangeJwt\s*\(\s*token:\s*(""(?:[^""\\]|\\.)*"")");
            var token = m.Success ? (string)JToken.Parse(m.Groups[1].Value) : null;
            var user = _users.FirstOrDefault(u => u.Token == token);
            if (user == null)
                return ApiResponse.Json(new JObject
                {
                    ["errors"] = new JArray(new JObject { ["message"] = m.Success ? "Invalid token" : "Unknown query" }),
                    ["data"] = new JObject { ["exchangeJwt"] = null }
                });
            return ApiResponse.Json(new JObject { ["data"] = new JObject { ["exchangeJwt"] = new JObject { ["payload"] = Jwt(user) } } });
        }

        #endregion

        #region Accounts without sign-in

        private ApiResponse ResetPassword(ApiRequest r)
        {
            var user = FindUser((string)Body(r)["user"]?["email"]);
            if (user == null)
                return ApiResponse.Error(404, "Email not found");
            user.ResetsRequested++;
            return ApiResponse.Empty(200);
        }

        private ApiResponse Register(ApiRequest r)
        {
            var u = Body(r)["user"];
            var email = (string)u?["email"];
            var password = (string)u?["password"];
            if (!IsEmail(email) || string.IsNullOrEmpty(password) || FindUser(email) != null)
                return ApiResponse.Json(new JObject { ["errors"] = new JArray(FindUser(email) != null ? "Email has already been taken" : "Email or password is invalid") }, 400);
            var user = NewUser(email, password, Plan.All[0]);
            user.ConfirmationsSent++;
            return ApiResponse.Json(new JObject { ["user"] = new JObject { ["id"] = user.Id, ["email"] = user.Email, ["confirmed"] = false } }, 201);
        }

        private ApiResponse ResendConfirmation(ApiRequest r)
        {
            var user = FindUser((string)Body(r)["email"]);
            if (user == null)
                return ApiResponse.Error(404, "Email not found");
            if (user.Confirmed)
                return ApiResponse.Error(400, "Email was already confirmed");
            user.ConfirmationsSent++;
            return ApiResponse.Json(new JObject { ["email"] = user.Email, ["confirmations_sent"] = user.ConfirmationsSent });
        }

        private ApiResponse SsoUrl(ApiRequest r)
        {
            var email = r.Query["email"] ?? "";
            var domain = email.Contains("@") ? email.Substring(email.IndexOf('@') + 1) : "";
            var url = _ssoDomains.Contains(domain) ? BaseUrl + "saml/" + domain + "/sign_in?email=" + HttpUtility.UrlEncode(email) : "";
            return ApiResponse.Json(new JObject { ["url"] = url });
        }

        #endregion

        #region Push

        private ApiResponse PushConfiguration(ApiRequest r)
        {
            var user = _users.FirstOrDefault(u => u.Token == r.Query["token"]);
            if (user == null)
                return Challenge();
            JObject D(string n, string v) => new JObject { ["name"] = n, ["value"] = v };
            return ApiResponse.Json(new JObject
            {
                ["collection"] = new JObject
                {
                    ["version"] = "1.0", ["href"] = BaseUrl + "drops/stream",
                    ["items"] = new JArray(new JObject
                    {
                        ["href"] = BaseUrl + "drops/stream",
                        ["data"] = new JArray(D("api_key", PushKey), D("auth_url", PushAuthUrl(user)),
                            D("app_id", PushAppId), D("channel", user.ItemsChannel), D("host", PushHost))
                    })
                }
            });
        }

        /// <summary>On the TLS front end: Mono's HttpListener refuses a POST without Content-Length (411), which the
        /// authorizers send, and PurePusherWrapper first probes "https://" + the auth URL's host.</summary>
        private string PushAuthUrl(User user) => TlsBaseUrl + "pusher/auth?token=" + user.Token;

        private ApiResponse ChannelAuth(ApiRequest r, User user)
        {
            var form = HttpUtility.ParseQueryString(r.Text);
            var socketId = r.Query["socket_id"] ?? form["socket_id"];
            var channel = r.Query["channel_name"] ?? form["channel_name"];
            if (string.IsNullOrEmpty(socketId) || (channel != user.ItemsChannel && channel != user.UserChannel))
                return ApiResponse.Error(403, "Forbidden");
            return ApiResponse.Json(new JObject { ["auth"] = _push.Sign(socketId, channel) });
        }

        /// <summary>The drop as an API v3 collection of one item (links by rel, data by name), as drop-file-update sends it.</summary>
        private JObject V3Json(Drop d)
        {
            var j = d.ToJson(BaseUrl);
            JObject L(string rel, string name) => new JObject { ["rel"] = rel, ["href"] = j[name] };
            JObject D(string name, JToken value) => new JObject { ["name"] = name, ["value"] = value };
            return new JObject
            {
                ["collection"] = new JObject
                {
                    ["version"] = "1.0", ["href"] = j["href"],
                    ["items"] = new JArray(new JObject
                    {
                        ["href"] = j["href"],
                        ["links"] = new JArray(L("canonical", "url"), L("icon", "thumbnail_url"), L("embed", "content_url"),
                            L("download", "download_url"), L("share", "share_url"), L("comments", "comments_url"), L("stats", "stats_url")),
                        ["data"] = new JArray(D("id", d.Id), D("name", d.Name), D("favorite", j["favorite"]), D("private", d.Private),
                            D("password_protected", j["password_protected"]), D("restricted", j["restricted"]), D("comments", d.Comments.Count),
                            D("views", d.Views), D("created", j["created_at"]), D("updated", j["updated_at"]), D("expires", j["expires_at"]),
                            D("expires_after_views", d.ExpiresAfterViews))
                    })
                }
            };
        }

        private void Publish(Drop d, string eventName)
        {
            var owner = _users.First(u => u.Id == d.OwnerId);
            _push?.Publish(owner.ItemsChannel, eventName, d.ToJson(BaseUrl));
        }

        #endregion

        #region Drops

        private Drop FindDrop(string slug) => _drops.FirstOrDefault(d => d.Slug == slug && d.DeletedAt == null);

        private Drop OwnDrop(User user, string slug)
        {
            var d = FindDrop(slug);
            return d != null && d.OwnerId == user.Id ? d : null;
        }

        /// <summary>A drop the user may see: their own, or a live one that is not private.</summary>
        private Drop VisibleDrop(User user, string slug)
        {
            var d = FindDrop(slug);
            return d != null && (d.OwnerId == user.Id || (!d.Private && !d.Expired)) ? d : null;
        }

        private ApiResponse ListItems(ApiRequest r, User user)
        {
            var (page, perPage) = Paging(r, 20);
            var items = _drops.Where(d => d.OwnerId == user.Id && d.DeletedAt == null)
                .OrderByDescending(d => d.CreatedAt).ThenByDescending(d => d.Id)
                .Skip((page - 1) * perPage).Take(perPage);
            return ApiResponse.Json(new JArray(items.Select(d => d.ToJson(BaseUrl))));
        }

        private Drop NewDrop(User user, string name)
        {
            var now = DateTime.UtcNow;
            var d = new Drop { Id = _nextId++, OwnerId = user.Id, Slug = NewSlug(), Name = name, CreatedAt = now, UpdatedAt = now };
            _drops.Add(d);
            return d;
        }

        private ApiResponse Bookmark(ApiRequest r, User user)
        {
            var item = Body(r)["item"];
            var url = (string)item?["url"];
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                return ApiResponse.Error(400, "url is not a web address");
            var d = NewDrop(user, string.IsNullOrWhiteSpace((string)item["name"]) ? url : (string)item["name"]);
            d.ItemType = "bookmark";
            d.RemoteUrl = url;
            Publish(d, "create");
            return ApiResponse.Json(d.ToJson(BaseUrl), 201);
        }

        private ApiResponse Item(ApiRequest r, User user, string slug)
        {
            if (r.Method == "GET")
            {
                var d = VisibleDrop(user, slug);
                return d == null ? ApiResponse.Error(404, "Not found") : ApiResponse.Json(d.ToJson(BaseUrl));
            }
            var own = OwnDrop(user, slug);
            if (own == null)
                return ApiResponse.Error(FindDrop(slug) == null ? 404 : 403, "Not allowed");
            if (r.Method == "PUT")
            {
                var item = Body(r)["item"] as JObject;
                if (item == null)
                    return ApiResponse.Error(400, "item missing");
                if (item["name"] != null)
                {
                    if (string.IsNullOrWhiteSpace((string)item["name"]))
                        return ApiResponse.Error(400, "name can't be blank");
                    own.Name = ((string)item["name"]).Trim();
                }
                if (item["isprivate"] != null)
                    own.Private = (bool)item["isprivate"];
                own.UpdatedAt = DateTime.UtcNow;
                Publish(own, "update");
                return ApiResponse.Json(own.ToJson(BaseUrl));
            }
            if (r.Method == "DELETE")
            {
                own.DeletedAt = own.UpdatedAt = DateTime.UtcNow;
                Publish(own, "delete");
                return ApiResponse.Json(own.ToJson(BaseUrl));
            }
            return ApiResponse.Error(405, "Method not allowed");
        }

        private ApiResponse Share(ApiRequest r, User user, string slug)
        {
            var d = VisibleDrop(user, slug);
            if (d == null)
                return ApiResponse.Error(404, "Not found");
            var body = Body(r);
            var addresses = (body["addresses"] as JArray)?.Select(a => (string)a).ToList() ?? new List<string>();
            if (addresses.Count == 0 || !addresses.All(IsEmail))
                return ApiResponse.Error(400, "addresses must be e-mail addresses");
            d.SharedWith.AddRange(addresses.Except(d.SharedWith));
            return ApiResponse.Json(new JObject { ["shared_with"] = new JArray(addresses), ["message"] = body["message"], ["url"] = BaseUrl + d.Slug });
        }

        private ApiResponse FileContent(string slug, bool thumbnail)
        {
            var d = FindDrop(slug);
            if (d == null || d.Content == null || d.Expired || (thumbnail && !d.IsImage))
                return ApiResponse.Error(404, "Not found");
            if (!thumbnail)
                d.Views++;
            return new ApiResponse { Body = d.Content, ContentType = Drop.MimeOf(d.FileName) };
        }

        #endregion

        #region Pages the client opens in the browser (plain HTML)

        private static ApiResponse Page(string title, string body) => new ApiResponse
        {
            ContentType = "text/html; charset=utf-8",
            Body = Encoding.UTF8.GetBytes("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + HttpUtility.HtmlEncode(title)
                + "</title></head>\n<body>\n" + body + "</body></html>\n")
        };

        private static string Link(string href, string text) =>
            "<a href=\"" + HttpUtility.HtmlAttributeEncode(href) + "\">" + HttpUtility.HtmlEncode(text) + "</a>";

        /// <summary>A drop's url: its name and a link to its file (a bookmark's to its address), for whom may see it.</summary>
        private ApiResponse DropPage(ApiRequest r, Drop d)
        {
            var viewer = Authenticate(r, out _);
            if (d.OwnerId != viewer?.Id && (d.Private || d.Expired))
                return ApiResponse.Error(404, "Not found");
            var file = d.FileName == null ? Link(d.RemoteUrl, d.RemoteUrl) : Link((string)d.ToJson(BaseUrl)["content_url"], d.FileName);
            return Page(d.Name, "<h1>" + HttpUtility.HtmlEncode(d.Name) + "</h1>\n<p>" + file + "</p>\n");
        }

        /// <summary>redirect/search?token=…&amp;query=…: the user's drops whose name holds the text, each linked to its page.</summary>
        private ApiResponse SearchPage(ApiRequest r)
        {
            var user = _users.FirstOrDefault(u => u.Token == r.Query["token"]) ?? Authenticate(r, out _);
            if (user == null)
                return Challenge();
            var query = r.Query["query"] ?? "";
            var found = _drops.Where(d => d.OwnerId == user.Id && d.DeletedAt == null && (d.Name ?? "").IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderByDescending(d => d.CreatedAt).ThenByDescending(d => d.Id);
            return Page("Search: " + query, "<h1>Drops named like \"" + HttpUtility.HtmlEncode(query) + "\"</h1>\n<ul>\n"
                + string.Concat(found.Select(d => "<li>" + Link(BaseUrl + d.Slug, d.Name ?? d.Slug) + "</li>\n")) + "</ul>\n");
        }

        #endregion

        #region Upload (items/new, the S3-style POST over TLS, the finalisation GET)

        private string Sign(string text)
        {
            using (var h = new HMACSHA1(Encoding.UTF8.GetBytes(_secret)))
                return Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        private JObject NewItem(User user, Drop toReplace)
        {
            var prefix = $"uploads/{user.Id}/{Guid.NewGuid():N}/";
            var redirect = BaseUrl + "items/s3";
            var policy = Convert.ToBase64String(Encoding.UTF8.GetBytes(new JObject
            {
                ["expiration"] = DateTime.UtcNow.AddHours(1).ToString("o"),
                ["conditions"] = new JArray(new JObject { ["acl"] = "public-read" }, new JArray("starts-with", "$key", prefix),
                    new JObject { ["success_action_redirect"] = redirect }, new JArray("content-length-range", 0, user.Plan.MaximumUploadSize))
            }.ToString(Newtonsoft.Json.Formatting.None)));
            var count = _drops.Count(d => d.OwnerId == user.Id && d.DeletedAt == null);
            int? remaining = user.Plan.UploadsLimit == null ? (int?)null : Math.Max(0, user.Plan.UploadsLimit.Value - count);
            var json = new JObject
            {
                // The upload host; the client makes it https itself.
                ["url"] = TlsBaseUrl.Replace("https://", "http://") + "upload",
                ["blocked_file_type"] = false,
                ["uploads_remaining"] = remaining,
                ["hard_limit_reached"] = remaining == 0,
                ["maximum_upload_size"] = user.Plan.MaximumUploadSize,
                ["params"] = new JObject
                {
                    ["signature"] = Sign(policy), ["acl"] = "public-read", ["policy"] = policy,
                    ["success_action_redirect"] = redirect, ["key"] = prefix + "${filename}", ["AWSAccessKeyId"] = "APISERVER" + user.Id
                }
            };
            if (toReplace != null)
                json["slug"] = toReplace.Slug;
            return json;
        }

        private static ApiResponse S3Error(int status, string code, string message) => new ApiResponse
        {
            Status = status, ContentType = "application/xml",
            Body = Encoding.UTF8.GetBytes($"<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>{code}</Code><Message>{message}</Message></Error>")
        };

        /// <summary>multipart/form-data: the signed fields, then the file; answers 303 to success_action_redirect.</summary>
        private ApiResponse Upload(ApiRequest r)
        {
            var boundary = Regex.Match(r.Headers["Content-Type"] ?? "", "boundary=\"?([^\";]+)").Groups[1].Value;
            if (boundary == "")
                return S3Error(400, "MalformedPOSTRequest", "The body of your POST request is not well-formed multipart/form-data.");
            var fields = new Dictionary<string, string>();
            string fileName = null;
            byte[] file = null;
            var latin = Encoding.GetEncoding("ISO-8859-1").GetString(r.Body);
            var delimiter = "--" + boundary;
            var pos = latin.IndexOf(delimiter, StringComparison.Ordinal);
            while (pos >= 0)
            {
                var start = pos + delimiter.Length;
                if (latin.Length >= start + 2 && latin.Substring(start, 2) == "--")
                    break;
                var headEnd = latin.IndexOf("\r\n\r\n", start, StringComparison.Ordinal);
                var next = latin.IndexOf("\r\n" + delimiter, headEnd, StringComparison.Ordinal);
                if (headEnd < 0 || next < 0)
                    return S3Error(400, "MalformedPOSTRequest", "The body of your POST request is not well-formed multipart/form-data.");
                var head = Encoding.UTF8.GetString(r.Body, start, headEnd - start);
                var name = Regex.Match(head, "name=\"([^\"]*)\"").Groups[1].Value;
                var content = new byte[next - headEnd - 4];
                Array.Copy(r.Body, headEnd + 4, content, 0, content.Length);
                var fn = Regex.Match(head, "filename=\"([^\"]*)\"");
                if (name == "file")
                {
                    fileName = fn.Groups[1].Value;
                    file = content;
                }
                else
                    fields[name] = Encoding.UTF8.GetString(content);
                pos = next + 2;
            }
            if (file == null || !fields.TryGetValue("policy", out var policy) || !fields.TryGetValue("signature", out var signature))
                return S3Error(400, "InvalidArgument", "POST requires exactly one file upload per request, with policy and signature.");
            if (Sign(policy) != signature)
                return S3Error(403, "SignatureDoesNotMatch", "The request signature we calculated does not match the signature you provided.");
            var conditions = (JArray)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(policy)))["conditions"];
            var prefix = (string)conditions.OfType<JArray>().First(c => (string)c[0] == "starts-with")[2];
            var maxSize = (long)conditions.OfType<JArray>().First(c => (string)c[0] == "content-length-range")[2];
            fields.TryGetValue("key", out var key);
            fields.TryGetValue("success_action_redirect", out var redirect);
            if (key == null || !key.StartsWith(prefix) || redirect != (string)conditions.OfType<JObject>().First(c => c["success_action_redirect"] != null)["success_action_redirect"])
                return S3Error(403, "AccessDenied", "Invalid according to Policy: Policy Condition failed.");
            if (file.Length > maxSize)
                return S3Error(400, "EntityTooLarge", "Your proposed upload exceeds the maximum allowed size.");
            key = key.Replace("${filename}", fileName);
            var userId = int.Parse(prefix.Split('/')[1]);
            _uploads[key] = new PendingUpload { UserId = userId, FileName = fileName, Content = file };
            string etag;
            using (var md5 = MD5.Create())
                etag = string.Concat(md5.ComputeHash(file).Select(b => b.ToString("x2")));
            var resp = ApiResponse.Empty(303);
            resp.Headers["Location"] = redirect + "?bucket=drops&key=" + HttpUtility.UrlEncode(key) + "&etag=%22" + etag + "%22";
            return resp;
        }

        /// <summary>items/s3 makes the new drop; annotations/s3 (slug, parent_slug) puts the file in an existing one.</summary>
        private ApiResponse FinishUpload(ApiRequest r, User user)
        {
            var key = r.Query["key"] ?? "";
            if (!_uploads.TryGetValue(key, out var upload) || upload.UserId != user.Id)
                return ApiResponse.Error(404, "Upload not found");
            _uploads.Remove(key);
            Drop d;
            if (r.Path == "annotations/s3")
            {
                d = OwnDrop(user, r.Query["slug"]);
                if (d == null || r.Query["parent_slug"] != d.Slug)
                    return ApiResponse.Error(404, "Not found");
                d.UpdatedAt = DateTime.UtcNow;
            }
            else
                d = NewDrop(user, upload.FileName);
            d.FileName = upload.FileName;
            d.Content = upload.Content;
            d.ItemType = Drop.TypeOf(upload.FileName);
            d.UploadSource = r.Query["upload_source"];
            Publish(d, r.Path == "annotations/s3" ? "update" : "create");
            _push?.Publish(_users.First(u => u.Id == d.OwnerId).ItemsChannel, "drop-file-update", V3Json(d));
            return ApiResponse.Json(d.ToJson(BaseUrl));
        }

        #endregion

        #region Comments

        private ApiResponse Comments(ApiRequest r, User user, string slug)
        {
            var d = VisibleDrop(user, slug);
            if (d == null)
                return ApiResponse.Error(404, "Not found");
            if (r.Method == "POST")
            {
                var c = Body(r)["comment"];
                var content = (string)c?["content"];
                if (string.IsNullOrWhiteSpace(content))
                    return ApiResponse.Error(400, "content can't be blank");
                var comment = new Comment
                {
                    Id = _nextId++, AuthorId = user.Id, Author = user.Email, Content = content, ParentId = (string)c["parent_id"],
                    CreatedAt = DateTime.UtcNow
                };
                d.Comments.Add(comment);
                Publish(d, "update");
                return ApiResponse.Json(comment.ToJson(), 201);
            }
            if (r.Method != "GET")
                return ApiResponse.Error(405, "Method not allowed");
            var (page, perPage) = Paging(r, 25);
            var last = Math.Max(1, (d.Comments.Count + perPage - 1) / perPage);
            return ApiResponse.Json(new JObject
            {
                ["comments"] = new JArray(d.Comments.Skip((page - 1) * perPage).Take(perPage).Select(c => c.ToJson())),
                ["meta"] = new JObject
                {
                    ["count"] = d.Comments.Count, ["current_page"] = page, ["per_page"] = perPage,
                    ["next_page"] = page < last ? (int?)page + 1 : null, ["previous_page"] = page > 1 ? (int?)page - 1 : null, ["last_page"] = last
                }
            });
        }

        private ApiResponse DeleteComment(User user, string slug, string id)
        {
            var d = VisibleDrop(user, slug);
            var c = d?.Comments.FirstOrDefault(x => x.Id.ToString() == id);
            if (c == null)
                return ApiResponse.Error(404, "Not found");
            if (c.AuthorId != user.Id && d.OwnerId != user.Id)
                return ApiResponse.Error(403, "Forbidden");
            d.Comments.Remove(c);
            Publish(d, "update");
            return ApiResponse.Empty(200);
        }

        #endregion

        #region Security and expiry

        private static readonly JArray SecurityOptions = new JArray(
            new JObject { ["name"] = "public", ["label"] = "Anyone with the link", ["type"] = "public" },
            new JObject { ["name"] = "password", ["label"] = "Anyone with the password", ["type"] = "password" },
            new JObject { ["name"] = "members", ["label"] = "Only people I choose", ["type"] = "members" });

        private static IEnumerable<JProperty> AllProperties(JToken t) =>
            t is JContainer c ? c.Descendants().OfType<JProperty>() : Enumerable.Empty<JProperty>();

        private ApiResponse Security(ApiRequest r, User user, string slug)
        {
            var d = OwnDrop(user, slug);
            if (d == null)
                return ApiResponse.Error(404, "Not found");
            if (r.Method == "PUT")
            {
                var props = AllProperties(Body(r)).ToList();
                var names = SecurityOptions.Select(o => (string)o["name"]).ToList();
                string Prop(string n) => props.Where(x => x.Name == n && x.Value.Type == JTokenType.String).Select(x => (string)x.Value).FirstOrDefault();
                var option = new[] { "option", "current_option", "security", "type", "name", "id" }
                    .Select(Prop).FirstOrDefault(v => v != null && names.Contains(v)) ?? d.Security;
                var password = Prop("password");
                var users = props.Where(x => x.Name == "users" && x.Value is JArray).Select(x => x.Value.Select(u => (string)u).ToList()).FirstOrDefault();
                if (option == "password" && string.IsNullOrEmpty(password) && d.Password == null)
                    return ApiResponse.Error(400, "password can't be blank");
                if (option == "members" && (users ?? d.SecurityUsers).Count == 0)
                    return ApiResponse.Error(400, "users can't be empty");
                d.Security = option;
                if (option == "password" && !string.IsNullOrEmpty(password))
                    d.Password = password;
                if (option != "password")
                    d.Password = null;
                d.SecurityUsers = option == "members" ? users ?? d.SecurityUsers : new List<string>();
                if (props.Any(x => Regex.IsMatch(x.Name, "^remove_?expiration$", RegexOptions.IgnoreCase) && x.Value.Type == JTokenType.Boolean && (bool)x.Value))
                {
                    d.ExpiresAt = null;
                    d.ExpiresAfterViews = null;
                }
                else
                {
                    var at = props.FirstOrDefault(x => x.Name == "expires_at" && x.Value.Type != JTokenType.Null);
                    var views = props.FirstOrDefault(x => x.Name == "expires_after_views" && x.Value.Type != JTokenType.Null);
                    if (at != null)
                        d.ExpiresAt = ((DateTime)at.Value).ToUniversalTime();
                    if (views != null)
                        d.ExpiresAfterViews = d.Views + (int)views.Value;
                }
                d.UpdatedAt = DateTime.UtcNow;
                Publish(d, "update");
            }
            return ApiResponse.Json(new JObject
            {
                ["users"] = new JArray(d.SecurityUsers), ["current_option"] = d.Security, ["options"] = SecurityOptions,
                ["expires_at"] = d.ExpiresAt?.ToString("o"), ["expires_after_views"] = d.ExpiresAfterViews
            });
        }

        #endregion

        #region Messages, support, teams

        private ApiResponse MessageState(ApiRequest r, User user, string id)
        {
            var m = _messages.FirstOrDefault(x => x.UserId == user.Id && x.Id.ToString() == id);
            if (m == null)
                return ApiResponse.Error(404, "Not found");
            var state = (string)Body(r)["message_state"];
            if (!new[] { "send", "receive", "dismiss", "click", "disable" }.Contains(state))
                return ApiResponse.Error(400, "unknown message_state");
            m.State = state;
            return ApiResponse.Json(m.ToJson(BaseUrl));
        }

        private ApiResponse Support(ApiRequest r, User user)
        {
            var message = (string)Body(r)["message"]?["message"];
            if (string.IsNullOrWhiteSpace(message))
                return ApiResponse.Error(400, "message can't be blank");
            user.SupportMessages.Add(message);
            return ApiResponse.Empty(200);
        }

        private ApiResponse Invite(ApiRequest r, User user, string slug)
        {
            var team = _teams.FirstOrDefault(t => t.Slug == slug);
            if (team == null)
                return ApiResponse.Error(404, "Not found");
            if (!team.Members.Contains(user.Id))
                return ApiResponse.Error(403, "Forbidden");
            var email = ((string)Body(r)["invitation"]?["email"])?.Trim().ToLowerInvariant();
            if (!IsEmail(email))
                return ApiResponse.Error(400, "email is invalid");
            var invitee = FindUser(email);
            if (invitee != null && team.Members.Contains(invitee.Id))
                return ApiResponse.Json(new JObject { ["email"] = email, ["type"] = "member", ["state"] = "accepted" });
            if (!team.Invited.Contains(email))
                team.Invited.Add(email);
            return ApiResponse.Json(new JObject { ["email"] = email, ["type"] = "invitation", ["state"] = "pending" }, 201);
        }

        #endregion

        #region v4 collections (Bearer JWT)

        private JObject CollectionJson(Collection c, User owner) => new JObject
        {
            ["id"] = c.Id, ["user_id"] = c.OwnerId, ["name"] = c.Name, ["shared"] = false, ["is_public"] = c.IsPublic,
            ["created_at"] = c.CreatedAt.ToString("o"), ["updated_at"] = c.UpdatedAt.ToString("o"), ["current_user_permission"] = "edit",
            ["items"] = ItemsJson(c), ["members"] = new JArray(), ["user"] = new JObject { ["id"] = owner.Id, ["email"] = owner.Email }
        };

        private JArray ItemsJson(Collection c) =>
            new JArray(c.DropIds.Select(id => _drops.First(d => d.Id == id)).Where(d => d.DeletedAt == null).Select(d => d.ToJson(BaseUrl)));

        private ApiResponse Collections(ApiRequest r, User user, string[] seg)
        {
            if (seg.Length == 2)
            {
                if (r.Method == "GET")
                    return ApiResponse.Json(new JArray(_collections.Where(c => c.OwnerId == user.Id).Select(c => CollectionJson(c, user))));
                if (r.Method != "POST")
                    return ApiResponse.Error(405, "Method not allowed");
            }
            var body = Body(r);
            if (seg.Length == 2 || r.Method == "PUT")
            {
                var name = (string)body["collection"]?["name"];
                if (string.IsNullOrWhiteSpace(name))
                    return ApiResponse.Error(400, "name can't be blank");
                var created = seg.Length == 2;
                var c = created ? new Collection { Id = _nextId++, OwnerId = user.Id, CreatedAt = DateTime.UtcNow } : null;
                if (!created && (c = OwnCollection(user, seg[2])) == null)
                    return ApiResponse.Error(404, "Not found");
                c.Name = name.Trim();
                c.IsPublic = (bool?)body["collection"]["is_public"] ?? false;
                c.UpdatedAt = DateTime.UtcNow;
                if (created)
                    _collections.Add(c);
                return ApiResponse.Json(CollectionJson(c, user), created ? 201 : 200);
            }
            var col = OwnCollection(user, seg[2]);
            if (col == null)
                return ApiResponse.Error(404, "Not found");
            if (seg.Length == 4 && seg[3] == "items" && (r.Method == "POST" || r.Method == "DELETE"))
            {
                var drops = (body["slugs"] as JArray)?.Select(s => VisibleDrop(user, (string)s)).ToList();
                if (drops == null || drops.Count == 0 || drops.Contains(null))
                    return ApiResponse.Error(404, "Drop not found");
                foreach (var d in drops)
                {
                    col.DropIds.Remove(d.Id);
                    if (r.Method == "POST")
                        col.DropIds.Add(d.Id);
                }
                col.UpdatedAt = DateTime.UtcNow;
                return ApiResponse.Json(ItemsJson(col));
            }
            return ApiResponse.Error(405, "Method not allowed");
        }

        private Collection OwnCollection(User user, string id) =>
            _collections.FirstOrDefault(c => c.Id.ToString() == id && c.OwnerId == user.Id);

        #endregion
    }
}
