// Stand-ins for the Windows programs of the PJAppSrv bundle and for its update server.
// One program: what it does follows the name it is started under (see stubs/start).
//   pjapache  Apache: serves DocumentRoot of ..\conf\httpd.conf on its Listen port until killed.
//   pjmysqld  MySQL server: runs until killed (no job talks to the database).
//   mysql     MySQL console: prints its arguments and exits.
//   heidisql  HeidiSQL: says it was started and exits.
//   updates   update server: "updates PORT RELEASES" answers updates.php on 127.0.0.1:PORT
//             from the releases file (lines "VER<TAB>features"), also as an HTTP proxy target.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

switch (Path.GetFileNameWithoutExtension(Environment.ProcessPath)!.ToLowerInvariant())
{
    case "pjapache":
        var conf = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "..", "conf", "httpd.conf"))
            .Select(line => line.Trim().Split(' ', 2)).Where(words => words.Length == 2).ToList();
        string Directive(string name) => conf.First(words => words[0] == name)[1].Trim('"');
        var apache = TcpListener.Create(int.Parse(Directive("Listen")));
        apache.Start();
        string root = Directive("DocumentRoot");
        Serve(apache, uri =>
        {
            string file = Path.Combine(root, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
            if (Directory.Exists(file))
                file = Path.Combine(file, "index.html");
            return File.Exists(file) ? (200, file.EndsWith(".html") ? "text/html" : "application/octet-stream", File.ReadAllBytes(file))
                : (404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
        });
        break;
    case "pjmysqld":
        Thread.Sleep(Timeout.Infinite);
        break;
    case "mysql":
        Console.WriteLine("mysql (stand-in) started with: " + string.Join(" ", args));
        break;
    case "heidisql":
        Console.WriteLine("HeidiSQL (stand-in) started");
        break;
    case "updates":
        var updates = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        updates.Start();
        Serve(updates, uri =>
        {
            var query = HttpUtility.ParseQueryString(uri.Query);
            int ver = int.Parse(query["ver"] ?? "0");
            var newer = File.ReadAllLines(args[1]).Select(l => l.Split('\t', 2))
                .Where(r => r.Length == 2 && int.Parse(r[0]) > ver).Select(r => r[1]).ToList();
            if (query["mode"] == "DET")
                return (200, "text/html", Encoding.UTF8.GetBytes("<html><body><h1>PJAppSrv: what is new</h1><ul>"
                    + string.Concat(newer.Select(f => "<li>" + WebUtility.HtmlEncode(f) + "</li>")) + "</ul></body></html>"));
            return (200, "text/plain", Encoding.UTF8.GetBytes(string.Join("\n", newer)));
        });
        break;
}

// Answers each HTTP request with answer(the requested URI), one connection at a time per thread.
static void Serve(TcpListener listener, Func<Uri, (int, string, byte[])> answer)
{
    while (true)
    {
        var client = listener.AcceptTcpClient();
        new Thread(() =>
        {
            using (client)
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream);
                    string[] request = (reader.ReadLine() ?? "").Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    var (status, type, body) = answer(new Uri(new Uri("http://localhost"), request.Length > 1 ? request[1] : "/"));
                    stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status} {(HttpStatusCode)status}\r\nContent-Type: {type}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
                    stream.Write(body);
                }
                catch (IOException)
                {
                    // the client went away
                }
        }).Start();
    }
}
