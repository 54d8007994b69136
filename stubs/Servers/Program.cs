// Stand-in servers for the game, on 127.0.0.1: the HTTP host (the server list IP_DB.json and the gateway's
// "?e=ip"), the master server and the game server rooms (websockets, binary frames). Lines typed on the console
// are what only a real server decides (a kick, a server message ...): "help" lists them.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Servers
{
    public class StandInServers
    {
        public readonly MasterServer Master;
        readonly WebApplication app;

        StandInServers(WebApplication app, MasterServer master)
        {
            this.app = app;
            Master = master;
        }

        /// <summary>Starts the three servers on 127.0.0.1 at the given ports.</summary>
        public static StandInServers Start(int httpPort, int masterPort, int gamePort)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k =>
            {
                k.Listen(IPAddress.Loopback, httpPort);
                k.Listen(IPAddress.Loopback, masterPort);
                k.Listen(IPAddress.Loopback, gamePort);
            });
            WebApplication app = builder.Build();
            MasterServer master = new MasterServer("127.0.0.1:" + gamePort);
            app.UseWebSockets();

            app.MapGet("/IP_DB.json", () => Results.File(Path.Combine(AppContext.BaseDirectory, "IP_DB.json"), "application/json"));
            app.MapGet("/db/gateway.php", (HttpContext c) => c.Connection.RemoteIpAddress.MapToIPv4().ToString());
            app.Map("/", async (HttpContext c) =>
            {
                if (!c.WebSockets.IsWebSocketRequest || c.Connection.LocalPort != masterPort) { c.Response.StatusCode = 404; return; }
                Peer peer = new Peer(await c.WebSockets.AcceptWebSocketAsync());
                master.Connected(peer);
                await peer.Run(m => master.Handle(peer, m));
                master.Disconnected(peer);
            });
            app.Map("/room/{number:int}", async (HttpContext c, int number) =>
            {
                RoomInfo room;
                lock (master.Sync) room = master.Rooms.FirstOrDefault(r => r.Number == number);
                if (!c.WebSockets.IsWebSocketRequest || room == null || c.Connection.LocalPort != gamePort) { c.Response.StatusCode = 404; return; }
                Peer peer = new Peer(await c.WebSockets.AcceptWebSocketAsync());
                room.Game.Join(peer);
                await peer.Run(m => room.Game.Handle(peer, m));
                room.Game.Left(peer);
            });
            app.StartAsync().Wait();
            return new StandInServers(app, master);
        }

        public void Stop() { app.StopAsync().Wait(); }

        /// <summary>Returns when the process is asked to stop (a signal, or Stop).</summary>
        public void WaitForShutdown() { app.WaitForShutdownAsync().Wait(); }

        /// <summary>An operator's line; returns what to print.</summary>
        public string Command(string line)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return "";
            string rest = w.Length > 3 ? string.Join(" ", w.Skip(3)) : "";
            RoomInfo room = null;
            if (w.Length > 1)
                lock (Master.Sync) room = Master.Rooms.FirstOrDefault(r => r.Number.ToString() == w[1]);
            switch (w[0])
            {
                case "rooms":
                    lock (Master.Sync)
                        return string.Join("\n", Master.Rooms.Select(r => r.Number + " " + r.Name + " type " + r.Type + (r.Password.Length > 0 ? " (password)" : "")
                            + ": " + string.Join(", ", r.Game.Players.Select(p => p.Id + " " + p.Name))));
                case "room":
                    if (w.Length < 3) return "room NAME TYPE [PASSWORD]";
                    lock (Master.Sync) Master.AddRoom(w[1], w.Length > 3 ? w[3] : "", int.Parse(w[2]));
                    Master.PushRooms();
                    return "added";
                case "message":
                    Master.Broadcast(line.Substring(w[0].Length).Trim(), 0);
                    return "sent";
                case "kick":
                    if (room == null || w.Length < 3) return "kick ROOM PLAYER REASON";
                    return room.Game.Kick(int.Parse(w[2]), rest) ? "kicked" : "no such player";
                case "stat":
                    if (room == null || w.Length < 5) return "stat ROOM PLAYER NAME VALUE";
                    return room.Game.Award(int.Parse(w[2]), w[3], float.Parse(w[4], System.Globalization.CultureInfo.InvariantCulture)) ? "given" : "no such player";
                case "goal":
                    if (room == null || w.Length < 4) return "goal ROOM PLAYER TEAM";
                    room.Game.BroadcastFrame(new Frame(26).Int(int.Parse(w[2])).Int(int.Parse(w[3])));
                    return "sent";
                case "powerup":
                    if (room == null || w.Length < 4) return "powerup ROOM PLAYER TYPE";
                    return room.Game.GivePowerup(int.Parse(w[2]), int.Parse(w[3])) ? "given" : "no such player";
                case "effect":
                case "doteffect":
                    if (room == null || w.Length < 5) return w[0] + " ROOM " + (w[0] == "effect" ? "PLAYER" : "DOT") + " POWERUP SECONDS";
                    room.Game.BroadcastFrame(new Frame(w[0] == "effect" ? 17 : 18).Int(int.Parse(w[2])).Int(int.Parse(w[3]))
                        .Float(float.Parse(w[4], System.Globalization.CultureInfo.InvariantCulture)));
                    return "sent";
                case "drop":
                    if (room == null || w.Length < 3) return "drop ROOM PLAYER";
                    return room.Game.Drop(int.Parse(w[2])) ? "dropped" : "no such player";
                default:
                    return "rooms | room NAME TYPE [PASSWORD] | message TEXT | kick ROOM PLAYER REASON | drop ROOM PLAYER | stat ROOM PLAYER NAME VALUE | goal ROOM PLAYER TEAM | powerup ROOM PLAYER TYPE | effect ROOM PLAYER POWERUP SECONDS | doteffect ROOM DOT POWERUP SECONDS";
            }
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            int http = args.Length > 0 ? int.Parse(args[0]) : 8080;
            int master = args.Length > 1 ? int.Parse(args[1]) : 8010;
            int game = args.Length > 2 ? int.Parse(args[2]) : 9000;
            StandInServers servers = StandInServers.Start(http, master, game);
            Console.WriteLine("HTTP on 127.0.0.1:" + http + ", master server on " + master + ", game rooms on " + game);
            new System.Threading.Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit") Console.WriteLine(servers.Command(line));
                if (line != null) servers.Stop();
            }) { IsBackground = true }.Start();
            servers.WaitForShutdown();
        }
    }
}
