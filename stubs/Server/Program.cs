// Stand-in of the API server, device manager and licence server: the command-line entry.
// dotnet run --project stubs/Server -- [--port 5080] [--data PATH] [--token-lifetime SECONDS]
using System.Globalization;

int port = 5080;
string data = null;
double lifetime = 3600;
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--port": port = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
        case "--data": data = args[i + 1]; break;
        case "--token-lifetime": lifetime = double.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
        default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
    }
}
var app = Server.StandInServer.Start(port, data, lifetime);
Console.WriteLine("Stand-in servers listening on " + string.Join(", ", app.Urls));
app.WaitForShutdown();
return 0;
