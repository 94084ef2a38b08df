// Stand-in for VK's sign-in (token) and wall servers, which cannot be reached here and are not
// rebuilt. It serves only what Web/VK/VK_API calls: the password-grant token request and
// method/wall.post. Run by itself: VkStub <prefix> <login> <password>, e.g.
// VkStub http://127.0.0.1:8080/ user secret (see README.md); the tests compile this file in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Kindler.Stubs
{
    public sealed class VkStub : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _login;
        private readonly string _password;
        private readonly HashSet<string> _issuedTokens = new HashSet<string>();
        private readonly List<string> _wall = new List<string>();

        public VkStub(string prefix, string login, string password)
        {
            _login = login;
            _password = password;
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public event Action<string> Posted;

        public IList<string> Wall { get { lock (_wall) { return _wall.ToArray(); } } }

        public static void Main(string[] args)
        {
            using (var stub = new VkStub(args[0], args[1], args[2]))
            {
                stub.Posted += message => Console.WriteLine("wall.post: " + message);
                Console.WriteLine("VK stand-in listening on " + args[0] + "; press Enter to stop.");
                Console.ReadLine();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
                {
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;

            if (request.HttpMethod == "GET" && path.EndsWith("/token"))
            {
                var query = request.QueryString;
                // Only grant_type, username and password are checked; VK's direct sign-in also
                // requires a client_id and client_secret, which this stub ignores, along with the
                // scope.
                if (query["grant_type"] == "password" && query["username"] == _login && query["password"] == _password)
                {
                    var token = Guid.NewGuid().ToString("N");
                    lock (_issuedTokens) { _issuedTokens.Add(token); }
                    Respond(context, 200, "{\"access_token\":\"" + token + "\",\"expires_in\":0,\"user_id\":1}");
                }
                else
                {
                    Respond(context, 401, "{\"error\":\"invalid_client\",\"error_description\":\"Username or password is incorrect\"}");
                }
            }
            else if (request.HttpMethod == "POST" && path.EndsWith("/method/wall.post"))
            {
                bool known;
                // The token is read only from the query string, while VK also accepts it among the
                // POST form fields.
                lock (_issuedTokens) { known = _issuedTokens.Contains(request.QueryString["access_token"] ?? ""); }
                if (!known)
                {
                    Respond(context, 200, "{\"error\":{\"error_code\":5,\"error_msg\":\"User authorization failed\"}}");
                    return;
                }

                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string message = null;
                // Like a real server, the body is read as form fields only when it says it is one.
                var isForm = (request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded");
                // The message is taken only from a form body; VK also reads parameters from the
                // query string, so a message sent there is posted here as null.
                foreach (var pair in isForm ? body.Split('&') : new string[0])
                {
                    var parts = pair.Split(new[] { '=' }, 2);
                    if (parts.Length == 2 && parts[0] == "message")
                        message = WebUtility.UrlDecode(parts[1]);
                }

                int postId;
                lock (_wall)
                {
                    _wall.Add(message);
                    postId = _wall.Count;
                }
                Posted?.Invoke(message);
                Respond(context, 200, "{\"response\":{\"post_id\":" + postId + "}}");
            }
            else
            {
                Respond(context, 404, "{\"error\":{\"error_code\":3,\"error_msg\":\"Unknown method passed\"}}");
            }
        }

        private static void Respond(HttpListenerContext context, int status, string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
