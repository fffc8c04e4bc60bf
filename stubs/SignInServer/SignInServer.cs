// Stand-in for the BRADELIA sign-in service, which is not rebuilt. It listens on 127.0.0.1 and
// answers every request, a sign-in or any call that needs one, with 401 Unauthorized.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace SignInServer
{
    public class SignInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// The address the add-in's client is pointed at, e.g. http://127.0.0.1:5080/.
        /// </summary>
        public string Url { get; }

        public SignInServer(int port)
        {
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        private void serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} -> 401");
                byte[] body = Encoding.UTF8.GetBytes("{\"error\":\"not signed in\"}");
                context.Response.StatusCode = 401;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>
        /// SignInServer.exe [port]: serves until Enter (or, without a console, until killed).
        /// </summary>
        public static void Main(string[] args)
        {
            using (var server = new SignInServer(args.Length > 0 ? int.Parse(args[0]) : 5080))
            {
                Console.WriteLine($"Sign-in stand-in on {server.Url}: refuses everything.");
                if (Console.IsInputRedirected)
                    Thread.Sleep(Timeout.Infinite);
                Console.ReadLine();
            }
        }
    }
}
