// Stand-in for the REST API server's data: users, teams, drops, comments, server messages, collections and
// pending uploads, kept in memory, with the JSON each is sent as.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public class Plan
    {
        public string Code, Name;
        public bool IsPro;
        public int? RecordingLimit, GifRecordingLimit, UploadsLimit;
        public long MaximumUploadSize;

        public static readonly Plan[] All =
        {
            new Plan { Code = "free", Name = "Free", IsPro = false, RecordingLimit = 300, GifRecordingLimit = 15, UploadsLimit = 100, MaximumUploadSize = 250L * 1024 * 1024 },
            new Plan { Code = "pro", Name = "Pro", IsPro = true, MaximumUploadSize = 2L * 1024 * 1024 * 1024 },
            new Plan { Code = "team", Name = "Team", IsPro = true, MaximumUploadSize = 2L * 1024 * 1024 * 1024 },
        };

        public JObject ToJson() => new JObject
        {
            ["code"] = Code, ["name"] = Name, ["is_pro"] = IsPro, ["recording_limit"] = RecordingLimit,
            ["gif_recording_limit"] = GifRecordingLimit, ["uploads_limit"] = UploadsLimit, ["maximum_upload_size"] = MaximumUploadSize
        };
    }

    public class User
    {
        public int Id;
        public string Email, Password, Token, SessionId;
        public bool Confirmed;
        public Plan Plan;
        public int ConfirmationsSent, ResetsRequested;
        public List<string> SupportMessages = new List<string>();

        public string ItemsChannel => "private-items_" + Id;
        public string UserChannel => "private-user_" + Id;
    }

    public class Team
    {
        public int Id;
        public string Slug, Name;
        public int OwnerId;
        public List<int> Members = new List<int>();
        public List<string> Invited = new List<string>();

        public JObject ToJson(int userId) => new JObject
        {
            ["id"] = Id, ["name"] = Name, ["slug"] = Slug, ["req_formatted_team_id"] = "team_" + Id,
            ["role"] = OwnerId == userId ? "owner" : "member", ["members_count"] = Members.Count
        };
    }

    public class Comment
    {
        public int Id, AuthorId;
        public string Author, Content, ParentId;
        public DateTime CreatedAt;

        public JObject ToJson() => new JObject
        {
            ["id"] = Id, ["user"] = Author, ["content"] = Content, ["created_at"] = CreatedAt.ToString("o"), ["parent_id"] = ParentId
        };
    }

    public class Drop
    {
        public int Id, OwnerId;
        public string Slug, Name, FileName, ItemType, RemoteUrl, UploadSource, Password;
        public byte[] Content;
        public DateTime CreatedAt, UpdatedAt;
        public DateTime? DeletedAt, ExpiresAt;
        public int? ExpiresAfterViews;
        public int Views;
        public bool Private;
        public string Security = "public";
        public List<string> SecurityUsers = new List<string>();
        public List<Comment> Comments = new List<Comment>();
        public List<string> SharedWith = new List<string>();

        public bool IsImage => ItemType == "image";

        /// <summary>Gone once deleted, past its expiry time or out of views.</summary>
        public bool Expired => DeletedAt != null || (ExpiresAt != null && ExpiresAt < DateTime.UtcNow)
            || (ExpiresAfterViews != null && Views >= ExpiresAfterViews);

        public static string TypeOf(string fileName)
        {
            switch (Path.GetExtension(fileName ?? "").ToLowerInvariant())
            {
                case ".png": case ".jpg": case ".jpeg": case ".gif": case ".bmp": return "image";
                case ".mp4": case ".mov": case ".webm": case ".avi": return "video";
                case ".mp3": case ".wav": case ".m4a": return "audio";
                case ".txt": case ".md": case ".rtf": return "text";
                case ".zip": case ".rar": case ".7z": return "archive";
                default: return "other";
            }
        }

        public static string MimeOf(string fileName)
        {
            switch (Path.GetExtension(fileName ?? "").ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".txt": return "text/plain";
                case ".mp4": return "video/mp4";
                case ".zip": return "application/zip";
                default: return "application/octet-stream";
            }
        }

        public JObject ToJson(string baseUrl)
        {
            var file = FileName == null ? null : baseUrl + "files/" + Slug + "/" + Uri.EscapeDataString(FileName);
            return new JObject
            {
                ["id"] = Id, ["slug"] = Slug, ["href"] = baseUrl + "items/" + Slug, ["name"] = Name, ["file_name"] = FileName,
                ["url"] = baseUrl + Slug, ["standard_url"] = baseUrl + Slug, ["stats_url"] = baseUrl + "stats/" + Slug,
                ["content_url"] = file, ["download_url"] = file == null ? null : file + "?download=true",
                ["thumbnail_url"] = IsImage ? baseUrl + "thumbnails/" + Slug : null,
                ["remote_url"] = RemoteUrl, ["redirect_url"] = RemoteUrl, ["source"] = UploadSource,
                ["share_url"] = baseUrl + "items/" + Slug + "/share", ["comments_url"] = baseUrl + "items/" + Slug + "/comments",
                ["created_at"] = CreatedAt.ToString("o"), ["updated_at"] = UpdatedAt.ToString("o"), ["deleted_at"] = DeletedAt?.ToString("o"),
                ["expires_at"] = ExpiresAt?.ToString("o"), ["expires_after_views"] = ExpiresAfterViews,
                ["private"] = Private, ["favorite"] = false, ["restricted"] = Security != "public",
                ["password_protected"] = Security == "password", ["item_type"] = ItemType,
                ["mimetype"] = MimeOf(FileName), ["content_length"] = Content?.Length ?? 0,
                ["comments_count"] = Comments.Count, ["view_counter"] = Views
            };
        }
    }

    public class Message
    {
        public int Id, UserId;
        public string Subtitle, Body, ActionText, ActionLink, DismissText, MessageType, ViewType, State = "send";

        public JObject ToJson(string baseUrl) => new JObject
        {
            ["id"] = Id, ["action_link"] = ActionLink, ["action_text"] = ActionText, ["body"] = Body, ["dismiss_text"] = DismissText,
            ["image_url"] = null, ["subtitle"] = Subtitle, ["href"] = baseUrl + "messages/" + Id, ["state"] = State,
            ["message_type"] = MessageType, ["view_type"] = ViewType
        };
    }

    public class Collection
    {
        public long Id;
        public int OwnerId;
        public string Name;
        public bool IsPublic;
        public DateTime CreatedAt, UpdatedAt;
        public List<int> DropIds = new List<int>();
    }

    public class PendingUpload
    {
        public int UserId;
        public string FileName;
        public byte[] Content;
    }
}
