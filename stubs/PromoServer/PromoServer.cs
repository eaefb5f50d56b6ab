// Stand-in for the cross-promotion server (a game's server, not rebuilt): on localhost it answers api/ad/request with the
// version and text of its config file, and serves the files beside that config.
using System;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading;

public static class PromoServer
{
    /// <summary>Serves folder on localhost:port until the listener is stopped.</summary>
    public static HttpListener Start(int port, string folder)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try
                {
                    Serve(listener.GetContext(), folder);
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
                {
                }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Serve(HttpListenerContext context, string folder)
    {
        string path = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
        byte[] body = null;
        if (context.Request.Url.AbsolutePath == "/api/ad/request")
        {
            string config = File.ReadAllText(Path.Combine(folder, "config.json"));
            int version = JsonDocument.Parse(config).RootElement.GetProperty("version").GetInt32();
            body = JsonSerializer.SerializeToUtf8Bytes(new { version, json = config });
        }
        else if (File.Exists(path))
            body = File.ReadAllBytes(path);
        else
            context.Response.StatusCode = 404;
        if (body != null)
            context.Response.OutputStream.Write(body);
        context.Response.Close();
    }

    /// <summary>Arguments: the port (8642, where the game looks) and the folder (www beside the program).</summary>
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8642;
        string folder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "www");
        Start(port, folder);
        Console.WriteLine("Cross-promotion server on http://localhost:" + port + "/ serving " + folder);
        Thread.Sleep(Timeout.Infinite);
    }
}
