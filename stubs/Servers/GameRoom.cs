// Stand-in for a game server room: the plain game loop (join, player list, teams, food, spawn, steer, split,
// eject, eat, chat, ping, team relay, leave), ticking ten times a second, in the wire format of shared/protocol.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Servers
{
    public class Player
    {
        public Peer Peer;
        public int Id, Color, Team, Level = 1;
        public string Name, Secret, Avatar, Horn;
        public float TargetX, TargetY;
        public int Party = -1, Powerup = -1;
        public readonly HashSet<int> InvitedTo = new HashSet<int>();
        public readonly HashSet<int> AskedToJoin = new HashSet<int>();
        public readonly Dictionary<string, float> Stats = new Dictionary<string, float>();
    }

    public class Dot
    {
        public int Id, Owner, Type, EjectedBy;
        public DateTime Born = DateTime.UtcNow;
        public float X, Y, DirX, DirY, Mass;
        public bool Removed, Synced;
        public float Radius { get { return (float)Math.Sqrt(Mass * 0.12566371 / Math.PI); } }
    }

    public class Party
    {
        public int Id, Color;
        public string Name;
        public readonly List<int> Members = new List<int>();
    }

    public class GameRoom
    {
        const float StartMass = 15f, FoodMass = 1f, EatRatio = 1.25f, MinSplitMass = 34f;
        const int Tick = 100;

        readonly RoomInfo info;
        readonly MasterServer master;
        readonly object sync;
        readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
        readonly Dictionary<int, Dot> dots = new Dictionary<int, Dot>();
        readonly Dictionary<int, Party> parties = new Dictionary<int, Party>();
        readonly Random random = new Random();
        readonly bool[] food;
        /// <summary>The layers after the food: blue, red and gray tiles in paint, snake food in slither.</summary>
        readonly bool[][] layers;
        readonly int blocks;
        readonly Dictionary<int, List<float[]>> trails = new Dictionary<int, List<float[]>>();
        int nextPlayer = 1, nextParty = 1, uid;
        Timer timer;

        public GameRoom(RoomInfo info, MasterServer master)
        {
            this.info = info;
            this.master = master;
            sync = master.Sync;
            food = new bool[info.SizeX * info.SizeY];
            blocks = info.Type == 3 ? 4 : info.Type == 4 ? 2 : 1;
            for (int i = 0; i < food.Length / 8; i++) food[random.Next(food.Length)] = true;
            layers = new bool[blocks - 1][];
            for (int l = 0; l < layers.Length; l++)
            {
                layers[l] = new bool[food.Length];
                for (int i = 0; i < food.Length / 32; i++) layers[l][random.Next(food.Length)] = true;
            }
            float cx = info.SizeX / 2f, cy = info.SizeY / 2f;
            if (info.Type == 2)
            {
                AddDot(-1, 6, cx, cy, 30f);
                AddDot(-1, 7, 2f, cy, 40f);
                AddDot(-1, 7, info.SizeX - 2f, cy, 40f);
            }
            else if (info.Type == 5 || info.Type == 7)
            {
                AddDot(-1, 6, info.SizeX / 4f, cy, 30f);
                AddDot(-2, 6, info.SizeX * 3 / 4f, cy, 30f);
            }
        }

        /// <summary>The areas the room's type scores in: three paint zones, or the two bomb targets of payload.</summary>
        Frame Zones()
        {
            int w = info.SizeX, h = info.SizeY;
            int[][] zones = info.Type == 3
                ? new[] { new[] { 0, 0, w / 3 - 1, h - 1 }, new[] { w / 3, 0, 2 * w / 3 - 1, h - 1 }, new[] { 2 * w / 3, 0, w - 1, h - 1 } }
                : new[] { new[] { 0, h / 3, 8, 2 * h / 3 }, new[] { w - 9, h / 3, w - 1, 2 * h / 3 } };
            Frame f = new Frame(33).Int(zones.Length);
            foreach (int[] z in zones) f.Int(z[0]).Int(z[1]).Int(z[2]).Int(z[3]);
            return f;
        }

        public int PlayerCount { get { lock (sync) return players.Count; } }

        /// <summary>Handshakes refused for a wrong password.</summary>
        public int Refused;

        public void Join(Peer peer)
        {
            lock (sync)
            {
                if (timer == null) timer = new Timer(_ =>
                {
                    try { Step(); }
                    catch (Exception e) { Console.WriteLine("room " + info.Name + ": " + e); }
                }, null, Tick, Tick);
            }
        }

        public void Handle(Peer peer, Message m)
        {
            lock (sync)
            {
                Player p = players.Values.FirstOrDefault(x => x.Peer == peer);
                if (p == null)
                {
                    if (m.Id == 0) Handshake(peer, m);
                    return;
                }
                switch (m.Id)
                {
                    case 4: p.TargetX = m.Float(); p.TargetY = m.Float(); break;
                    case 5: Split(p, m.Float(), m.Float()); break;
                    case 8:
                        {
                            m.Byte();
                            Respawn(p, m.Float());
                            break;
                        }
                    case 10: Feed(p, m.Float(), m.Float()); break;
                    case 11: Broadcast(new Frame(11).Str(p.Name + ": " + m.Str())); break;
                    case 12: p.Peer.Send(new Frame(12).Str(m.Str()).Float(m.Float())); break;
                    case 13:
                        {
                            int banned = m.Int();
                            string reason = m.Str();
                            Console.WriteLine("room " + info.Name + ": " + p.Name + " bans " + banned + ": " + reason);
                            Send(banned, new Frame(2).Int(banned).Str("Banned: " + reason));
                            break;
                        }
                    case 16:
                        // The held powerup takes effect; with none held, the player's horn sounds.
                        Broadcast(new Frame(17).Int(p.Id).Int(p.Powerup).Float(p.Powerup >= 0 ? 10f : 0f));
                        p.Powerup = -1;
                        break;
                    case 21: StoreStat(p, m.Str(), m.Float()); break;
                    case 22: StoreAchievement(p, m.Str()); break;
                    case 28: CreateParty(p, m.Str()); break;
                    case 29: Invite(p, m.Int()); break;
                    case 30: AskToJoin(p, m.Int()); break;
                    case 32: LeaveParty(m.Int()); break;
                }
            }
        }

        void Handshake(Peer peer, Message m)
        {
            string name = m.Str(), secret = m.Str(), password = m.Str(), avatar = m.Str();
            m.Int();
            string horn = m.Str();
            if (info.Password.Length > 0 && password != info.Password)
            {
                Refused++;
                Console.WriteLine("room " + info.Name + ": wrong password from " + name);
                peer.Close();
                return;
            }
            int team = info.Type == 1 || info.Type == 101 ? players.Count % 3
                : info.Type == 2 || info.Type == 5 || info.Type == 7 ? players.Count % 2 : 0;
            Player p = new Player
            {
                Peer = peer, Id = nextPlayer++, Name = name, Secret = secret, Avatar = avatar, Horn = horn, Team = team,
                Color = random.Next(40, 256) + random.Next(40, 256) * 256 + random.Next(40, 256) * 65536,
            };
            Account account = master.FindByCid(secret);
            if (account != null)
            {
                float level;
                if (account.Stats.TryGetValue("LV", out level)) p.Level = Math.Max(1, (int)level);
            }

            peer.Send(Joined(p, p.Secret));
            Frame list = new Frame(25).Int(players.Count);
            foreach (Player o in players.Values) list.Int(o.Id).Str(o.Name).Int(o.Color).Int(o.Team).Str(o.Avatar).Int(o.Level);
            foreach (Player o in players.Values) list.Str(o.Horn);
            peer.Send(list);
            Frame teams = new Frame(27).Int(parties.Count);
            foreach (Party party in parties.Values)
            {
                teams.Int(party.Id).Str(party.Name).Int(party.Color).Int(party.Members.Count);
                foreach (int member in party.Members) teams.Int(member);
            }
            peer.Send(teams);
            // The zones come first: the paint tiles in the food are counted by zone.
            if (info.Type == 3 || info.Type == 5) peer.Send(Zones());
            peer.Send(FoodFrame());
            foreach (Player o in players.Values) o.Peer.Send(Joined(p, ""));
            players.Add(p.Id, p);
            Console.WriteLine("room " + info.Name + ": " + name + " joined as " + p.Id);
        }

        static Frame Joined(Player p, string secret)
        {
            return new Frame(1).Str(p.Name).Int(p.Id).Str(secret).Int(p.Color).Int(p.Team).Str(p.Avatar).Int(p.Level).Str(p.Horn);
        }

        /// <summary>The food bitmap, one block per layer of the room type, 8 cells a byte, most significant bit first.</summary>
        Frame FoodFrame()
        {
            int blockBytes = (food.Length + 7) / 8;
            byte[] bytes = new byte[blockBytes * blocks];
            for (int k = 0; k < food.Length; k++)
            {
                if (food[k]) bytes[k / 8] |= (byte)(0x80 >> (k % 8));
                for (int l = 0; l < layers.Length; l++)
                    if (layers[l][k]) bytes[(l + 1) * blockBytes + k / 8] |= (byte)(0x80 >> (k % 8));
            }
            return new Frame(6).Int(bytes.Length).Bytes(bytes);
        }

        public void Left(Peer peer)
        {
            lock (sync)
            {
                Player p = players.Values.FirstOrDefault(x => x.Peer == peer);
                if (p == null) return;
                players.Remove(p.Id);
                if (p.Party != -1) LeaveParty(p.Id);
                foreach (Dot d in dots.Values.Where(d => d.Owner == p.Id)) d.Removed = true;
                Broadcast(new Frame(2).Int(p.Id).Str(""));
                Console.WriteLine("room " + info.Name + ": " + p.Name + " left");
            }
        }

        /// <summary>The operator's kick: the player hears its own leaving with the reason and closes.</summary>
        public bool Kick(int playerId, string reason)
        {
            lock (sync)
            {
                Player p;
                if (!players.TryGetValue(playerId, out p)) return false;
                p.Peer.Send(new Frame(2).Int(p.Id).Str(reason));
                return true;
            }
        }

        /// <summary>The operator drops a player's link, as a failing network would.</summary>
        public bool Drop(int playerId)
        {
            lock (sync)
            {
                Player p;
                if (!players.TryGetValue(playerId, out p)) return false;
                p.Peer.Close();
                return true;
            }
        }

        /// <summary>The operator hands a powerup to a player, who holds it until using it.</summary>
        public bool GivePowerup(int playerId, int type)
        {
            lock (sync)
            {
                Player p;
                if (!players.TryGetValue(playerId, out p)) return false;
                p.Powerup = type;
                p.Peer.Send(new Frame(15).Int(type));
                return true;
            }
        }

        public IEnumerable<Player> Players { get { lock (sync) return players.Values.ToList(); } }

        public void Send(int playerId, Frame frame)
        {
            lock (sync)
            {
                Player p;
                if (players.TryGetValue(playerId, out p)) p.Peer.Send(frame);
            }
        }

        /// <summary>The operator's reward: sent to the player and kept in its account, COINS as its coins, else as a statistic.</summary>
        public bool Award(int playerId, string name, float value)
        {
            lock (sync)
            {
                Player p;
                if (!players.TryGetValue(playerId, out p)) return false;
                p.Peer.Send(new Frame(21).Str(name).Float(value));
                if (name != "COINS") StoreStat(p, name, value);
                else
                {
                    Account account = master.FindByCid(p.Secret);
                    if (account != null) account.Coins = (int)value;
                }
                return true;
            }
        }

        public void BroadcastFrame(Frame frame)
        {
            lock (sync) Broadcast(frame);
        }

        public void Broadcast(Frame frame)
        {
            byte[] data = frame.ToArray();
            foreach (Player p in players.Values) p.Peer.Send(data);
        }

        int FreeDotId()
        {
            int id = 0;
            while (dots.ContainsKey(id)) id++;
            return id;
        }

        Dot AddDot(int owner, int type, float x, float y, float mass)
        {
            Dot d = new Dot { Id = FreeDotId(), Owner = owner, Type = type, X = x, Y = y, Mass = mass };
            dots.Add(d.Id, d);
            return d;
        }

        void Respawn(Player p, float mass)
        {
            if (dots.Values.Any(d => d.Owner == p.Id && d.Type == 0 && !d.Removed)) return;
            float x = random.Next(5, info.SizeX - 5), y = random.Next(5, info.SizeY - 5);
            p.TargetX = x;
            p.TargetY = y;
            AddDot(p.Id, 0, x, y, mass > 0f ? mass : StartMass);
        }

        void Split(Player p, float x, float y)
        {
            foreach (Dot d in dots.Values.Where(d => d.Owner == p.Id && d.Type == 0 && !d.Removed && d.Mass >= MinSplitMass).ToList())
            {
                d.Mass /= 2f;
                float[] dir = Direction(d, x, y);
                Dot half = AddDot(p.Id, 0, d.X, d.Y, d.Mass);
                half.X = Clamp(d.X + dir[0] * 2f * d.Radius, info.SizeX);
                half.Y = Clamp(d.Y + dir[1] * 2f * d.Radius, info.SizeY);
            }
        }

        void Feed(Player p, float x, float y)
        {
            foreach (Dot d in dots.Values.Where(d => d.Owner == p.Id && d.Type == 0 && !d.Removed && d.Mass >= MinSplitMass).ToList())
            {
                float[] dir = Direction(d, x, y);
                d.Mass -= 2f * FoodMass;
                AddDot(-1, 2, Clamp(d.X + dir[0] * (d.Radius + 1f), info.SizeX), Clamp(d.Y + dir[1] * (d.Radius + 1f), info.SizeY), 2f * FoodMass).EjectedBy = p.Id;
            }
        }

        static float[] Direction(Dot d, float x, float y)
        {
            float dx = x - d.X, dy = y - d.Y, len = (float)Math.Sqrt(dx * dx + dy * dy);
            return len < 1e-3f ? new[] { 1f, 0f } : new[] { dx / len, dy / len };
        }

        static float Clamp(float v, int size) { return Math.Max(0f, Math.Min(size, v)); }

        /// <summary>One tick: move, eat food and cells, then send the food eaten and every dot.</summary>
        void Step()
        {
            lock (sync)
            {
                if (players.Count == 0) return;
                float dt = Tick / 1000f;
                List<int> eatenCells = new List<int>(), eaterDots = new List<int>(), newCells = new List<int>();
                foreach (Dot d in dots.Values.Where(d => d.Type == 0 && !d.Removed).ToList())
                {
                    Player owner;
                    if (!players.TryGetValue(d.Owner, out owner)) continue;
                    float[] dir = Direction(d, owner.TargetX, owner.TargetY);
                    float distance = (float)Math.Sqrt((owner.TargetX - d.X) * (owner.TargetX - d.X) + (owner.TargetY - d.Y) * (owner.TargetY - d.Y));
                    float step = Math.Min(distance, 7f * (float)Math.Pow(StartMass / d.Mass, 0.3) * dt * 3f);
                    d.X = Clamp(d.X + dir[0] * step, info.SizeX);
                    d.Y = Clamp(d.Y + dir[1] * step, info.SizeY);
                    d.DirX = dir[0];
                    d.DirY = dir[1];
                    // The client shows food flying to its eater, so a cell eats only once the players have seen it.
                    if (d.Synced) EatFood(d, eatenCells, eaterDots, newCells);
                }
                EatDots();

                if (eatenCells.Count > 0)
                {
                    Frame eaten = new Frame(24).Int(eatenCells.Count);
                    for (int i = 0; i < eatenCells.Count; i++) eaten.Int(eatenCells[i]).Int(eaterDots[i]);
                    eaten.Int(newCells.Count);
                    foreach (int cell in newCells) eaten.Int(cell);
                    Broadcast(eaten);
                }

                if (info.Type == 4) Broadcast(Snakes());

                Frame sync = new Frame(23).Int(uid++).Int(dots.Count);
                foreach (Dot d in dots.Values)
                    sync.Int(d.Id).Int(d.Owner).Float(d.X).Float(d.Y).Float(d.DirX).Float(d.DirY).Float(d.Mass).Int(d.Removed ? -1 : d.Type);
                Broadcast(sync);
                foreach (Dot d in dots.Values) d.Synced = true;
                foreach (int id in dots.Values.Where(d => d.Removed).Select(d => d.Id).ToList()) dots.Remove(id);
            }
        }

        /// <summary>Each player's snake: its first cell as the head, and a tail along the path the head took.</summary>
        Frame Snakes()
        {
            List<Dot> heads = players.Keys.Select(id => dots.Values.FirstOrDefault(d => d.Owner == id && d.Type == 0 && !d.Removed && d.Synced))
                .Where(d => d != null).ToList();
            Frame f = new Frame(34).Int(heads.Count);
            foreach (Dot head in heads)
            {
                List<float[]> trail;
                if (!trails.TryGetValue(head.Id, out trail)) trails[head.Id] = trail = new List<float[]>();
                if (trail.Count == 0 || Math.Abs(trail[0][0] - head.X) + Math.Abs(trail[0][1] - head.Y) > 1f) trail.Insert(0, new[] { head.X, head.Y });
                while (trail.Count < 3) trail.Add(new[] { head.X - trail.Count, head.Y });
                int length = Math.Min(trail.Count, 3 + (int)(head.Mass / 10f));
                if (trail.Count > length) trail.RemoveRange(length, trail.Count - length);
                f.Int(0).Int(head.Id).Float(head.Mass).Float(7f).Int(trail.Count);
                foreach (float[] n in trail) f.Float(n[0]).Float(n[1]).Float(n[0] - 0.5f).Float(n[1]).Float(n[0] + 0.5f).Float(n[1]);
            }
            return f;
        }

        void EatFood(Dot d, List<int> eatenCells, List<int> eaterDots, List<int> newCells)
        {
            float r = d.Radius;
            for (int y = Math.Max(0, (int)(d.Y - r)); y <= Math.Min(info.SizeY - 1, (int)(d.Y + r)); y++)
                for (int x = Math.Max(0, (int)(d.X - r)); x <= Math.Min(info.SizeX - 1, (int)(d.X + r)); x++)
                {
                    int cell = y * info.SizeX + x;
                    float cx = x + 0.5f - d.X, cy = y + 0.5f - d.Y;
                    if (!food[cell] || cx * cx + cy * cy > r * r) continue;
                    food[cell] = false;
                    d.Mass += FoodMass;
                    eatenCells.Add(cell);
                    eaterDots.Add(d.Id);
                    int fresh = random.Next(food.Length);
                    if (!food[fresh])
                    {
                        food[fresh] = true;
                        newCells.Add(fresh);
                    }
                }
        }

        /// <summary>A cell eats food dots it covers, and another owner's cell at most 1/1.25 of its mass.</summary>
        void EatDots()
        {
            List<Dot> live = dots.Values.Where(d => !d.Removed).ToList();
            foreach (Dot a in live.Where(d => d.Type == 0))
                foreach (Dot b in live)
                {
                    if (a == b || a.Removed || b.Removed || b.Owner == a.Owner) continue;
                    if (b.Type == 0 && a.Mass < EatRatio * b.Mass) continue;
                    if (b.Type != 0 && b.Type != 2) continue;
                    // What a player ejects flies off before its own cells can take it back.
                    if (b.EjectedBy == a.Owner && DateTime.UtcNow - b.Born < TimeSpan.FromSeconds(1)) continue;
                    float dx = a.X - b.X, dy = a.Y - b.Y;
                    if (dx * dx + dy * dy > a.Radius * a.Radius) continue;
                    a.Mass += b.Mass;
                    b.Removed = true;
                    if (b.Type == 0) Send(a.Owner, new Frame(14).Float(b.Mass));
                }
        }

        void StoreStat(Player p, string name, float value)
        {
            p.Stats[name] = value;
            Account account = master.FindByCid(p.Secret);
            if (account != null) account.Stats[name] = value;
        }

        void StoreAchievement(Player p, string name)
        {
            Account account = master.FindByCid(p.Secret);
            if (account != null && !account.Achievements.ContainsKey(name))
                account.Achievements[name] = (float)(DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds;
        }

        void CreateParty(Player p, string name)
        {
            if (p.Party != -1) return;
            Party party = new Party { Id = nextParty++, Name = name, Color = p.Color };
            party.Members.Add(p.Id);
            parties.Add(party.Id, party);
            p.Party = party.Id;
            Broadcast(new Frame(28).Int(party.Id).Str(party.Name).Int(party.Color).Int(1).Int(p.Id));
        }

        /// <summary>A leader's invitation; one the invitee asked for joins them.</summary>
        void Invite(Player leader, int playerId)
        {
            Player invitee;
            if (leader.Party == -1 || !players.TryGetValue(playerId, out invitee) || invitee.Party != -1) return;
            if (invitee.AskedToJoin.Contains(leader.Party)) JoinParty(invitee, leader.Party);
            else
            {
                invitee.InvitedTo.Add(leader.Party);
                invitee.Peer.Send(new Frame(29).Int(invitee.Id).Int(leader.Party));
            }
        }

        /// <summary>A request to join; one the team invited joins them.</summary>
        void AskToJoin(Player p, int partyId)
        {
            Party party;
            if (p.Party != -1 || !parties.TryGetValue(partyId, out party)) return;
            if (p.InvitedTo.Contains(partyId)) JoinParty(p, partyId);
            else
            {
                p.AskedToJoin.Add(partyId);
                foreach (int member in party.Members) Send(member, new Frame(30).Int(p.Id).Int(partyId));
            }
        }

        void JoinParty(Player p, int partyId)
        {
            p.InvitedTo.Clear();
            p.AskedToJoin.Clear();
            p.Party = partyId;
            parties[partyId].Members.Add(p.Id);
            Broadcast(new Frame(31).Int(p.Id).Int(partyId));
        }

        void LeaveParty(int playerId)
        {
            Player p;
            if (!players.TryGetValue(playerId, out p) && !parties.Values.Any(t => t.Members.Contains(playerId))) return;
            Party party = parties.Values.FirstOrDefault(t => t.Members.Contains(playerId));
            if (party == null) return;
            party.Members.Remove(playerId);
            if (party.Members.Count == 0) parties.Remove(party.Id);
            if (p != null) p.Party = -1;
            Broadcast(new Frame(32).Int(playerId));
        }
    }
}
