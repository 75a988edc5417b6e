using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ReiBoot.Helper;
using Xunit;

// The program keeps its state in singletons, one config file and one simulated device, so the
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReiBoot.Tests
{
    /// <summary>
    /// Points the program's config helper at a config file of the tests' own, once, before any
    /// of the program's classes reads a setting.
    /// </summary>
    public static class TestConfig
    {
        public static readonly string FilePath = Path.Combine(Path.GetTempPath(), "reiboot-tests-" + Guid.NewGuid().ToString("N") + ".config");

        static TestConfig()
        {
            File.WriteAllText(FilePath, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings><add key=\"Release\" value=\"tscn\" /></appSettings></configuration>");
            ConfigHelper.SetConfigPath(FilePath);
        }

        public static void Use()
        {
        }

        public static void Set(string key, string value)
        {
            ConfigHelper.SaveConfig(key, value);
        }
    }

    /// <summary>
    /// Polls a condition (the device listener polls its file every 200 ms).
    /// </summary>
    internal static class Wait
    {
        public static bool Until(Func<bool> condition, int timeoutMs = 5000)
        {
            DateTime deadline = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > deadline)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Runs a call that answers through a callback and returns what it answered.
        /// </summary>
        public static bool Callback(Action<Action<bool>> call, int timeoutMs = 10000)
        {
            var answer = new TaskCompletionSource<bool>();
            call(ok => answer.TrySetResult(ok));
            Assert.True(answer.Task.Wait(timeoutMs), "no callback");
            return answer.Task.Result;
        }
    }

    /// <summary>
    /// A local HTTP server on 127.0.0.1 that answers each request with what the test's handler
    /// returns for its path (null: 404).
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        private readonly Func<HttpListenerRequest, byte[]> _handler;

        public string BaseAddress { get; }

        public LocalServer(Func<HttpListenerRequest, byte[]> handler)
        {
            _handler = handler;
            int port = FreePort();
            BaseAddress = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseAddress + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static byte[] Text(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        private static int FreePort()
        {
            var socket = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        private void Serve()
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
                byte[] body = null;
                try
                {
                    body = _handler(context.Request);
                }
                catch (Exception)
                {
                }
                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null)
                {
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
