// Stand-in for the REST API server's HTTP layer: one request/response shape for the plain listener
// (HttpListener) and for the TLS upload host (TcpListener + SslStream), and the small HTTP/1.1 reader the
// latter needs.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace ApiServer
{
    public class ApiRequest
    {
        public string Method;
        /// <summary>Path without the leading and trailing '/', e.g. "items/abc/comments".</summary>
        public string Path;
        public NameValueCollection Query = new NameValueCollection();
        public NameValueCollection Headers = new NameValueCollection();
        public byte[] Body = new byte[0];
        public bool Secure;

        public string Text => Encoding.UTF8.GetString(Body);

        public void SetTarget(string rawTarget)
        {
            var q = rawTarget.IndexOf('?');
            var path = q < 0 ? rawTarget : rawTarget.Substring(0, q);
            Path = Uri.UnescapeDataString(path).Trim('/');
            Query = HttpUtility.ParseQueryString(q < 0 ? "" : rawTarget.Substring(q + 1));
        }
    }

    public class ApiResponse
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=utf-8";
        public NameValueCollection Headers = new NameValueCollection();
        public byte[] Body = new byte[0];

        public static ApiResponse Json(object json, int status = 200)
        {
            return new ApiResponse { Status = status, Body = Encoding.UTF8.GetBytes(json == null ? "" : json.ToString()) };
        }

        public static ApiResponse Empty(int status) => new ApiResponse { Status = status };

        public static ApiResponse Error(int status, string message)
        {
            return Json(new Newtonsoft.Json.Linq.JObject { ["error"] = message }, status);
        }
    }

    /// <summary>Minimal HTTP/1.1 over a stream: one request per connection, Content-Length bodies.</summary>
    internal static class RawHttp
    {
        public static ApiRequest Read(Stream s)
        {
            var head = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) != -1)
            {
                head.Append((char)b);
                if (head.Length >= 4 && head[head.Length - 1] == '\n' && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
                    break;
            }
            var lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None);
            var first = lines[0].Split(' ');
            if (first.Length < 3)
                return null;
            var req = new ApiRequest { Method = first[0].ToUpperInvariant() };
            req.SetTarget(first[1]);
            for (int i = 1; i < lines.Length; i++)
            {
                var c = lines[i].IndexOf(':');
                if (c > 0)
                    req.Headers.Add(lines[i].Substring(0, c).Trim(), lines[i].Substring(c + 1).Trim());
            }
            long.TryParse(req.Headers["Content-Length"], out var length);
            var body = new byte[length];
            int read = 0;
            while (read < length)
            {
                var n = s.Read(body, read, (int)(length - read));
                if (n <= 0) break;
                read += n;
            }
            req.Body = body;
            return req;
        }

        public static void Write(Stream s, ApiResponse resp, bool head)
        {
            var sb = new StringBuilder();
            sb.Append("HTTP/1.1 ").Append(resp.Status).Append(' ').Append(((HttpStatusCode)resp.Status).ToString()).Append("\r\n");
            sb.Append("Content-Type: ").Append(resp.ContentType).Append("\r\n");
            sb.Append("Content-Length: ").Append(resp.Body.Length).Append("\r\n");
            foreach (string key in resp.Headers)
                sb.Append(key).Append(": ").Append(resp.Headers[key]).Append("\r\n");
            sb.Append("Connection: close\r\n\r\n");
            var bytes = Encoding.ASCII.GetBytes(sb.ToString());
            s.Write(bytes, 0, bytes.Length);
            if (!head)
                s.Write(resp.Body, 0, resp.Body.Length);
            s.Flush();
        }
    }
}
