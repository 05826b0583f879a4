// Stand-in for the game's servers (the time server and the app server), which are not on this
// machine: an HttpListener on 127.0.0.1 that answers the time, and the files below Server/ in the
// build output (copied from this folder).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class GameServer
{
    private const string TIME_PATH = "/library/login_api/time.php";

    // Starts on a free port and gives back the server's root URL.
    public static string Start()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var listener = new HttpListener();
        string root = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(root + "/");
        listener.Start();
        Task.Run(async () =>
        {
            while(true)
            {
                Answer(await listener.GetContextAsync());
            }
        });
        return root;
    }

    private static void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        string file = Path.Combine(AppContext.BaseDirectory, "Server", path.TrimStart('/'));
        byte[] body = null;
        if(path == TIME_PATH)
        {
            body = Encoding.UTF8.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
        }
        else if(File.Exists(file))
        {
            body = File.ReadAllBytes(file);
        }
        else
        {
            context.Response.StatusCode = 404;
        }
        if(body != null)
        {
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
        context.Response.Close();
    }
}
