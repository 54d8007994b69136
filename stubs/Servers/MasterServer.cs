// Stand-in for the game's master server: keeps accounts (e-mail, password, coins, items, statistics, achievements)
// and the room list in memory, and answers every command the client sends as shared/protocol.md describes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Servers
{
    public class ShopItem
    {
        public string id { get; set; }
        public int price { get; set; }
        public string category { get; set; }
        public string type { get; set; }
        public int seconds { get; set; }
    }

    public class Catalog
    {
        public int startCoins { get; set; }
        public List<ShopItem> items { get; set; }
        public Dictionary<string, int> coinPacks { get; set; }

        public static Catalog Load()
        {
            return JsonSerializer.Deserialize<Catalog>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "shop.json")));
        }
    }

    public class Account
    {
        public string Email, Password, Cid;
        public int Coins;
        public bool Rated, BothDevicesRewarded, OnWeb, OnMobile;
        /// <summary>Owned items by id, with the time they end (UTC).</summary>
        public readonly Dictionary<string, DateTime> Items = new Dictionary<string, DateTime>();
        public readonly Dictionary<string, float> Stats = new Dictionary<string, float>();
        /// <summary>Unlocked achievements with their unlock time in Unix milliseconds.</summary>
        public readonly Dictionary<string, float> Achievements = new Dictionary<string, float>();
    }

    public class RoomInfo
    {
        public string Name, Password;
        public int Type, SizeX, SizeY, Number;
        public GameRoom Game;
    }

    public class MasterServer
    {
        public readonly object Sync = new object();
        public readonly Catalog Shop = Catalog.Load();
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        public readonly List<RoomInfo> Rooms = new List<RoomInfo>();
        readonly Dictionary<Peer, Account> logged = new Dictionary<Peer, Account>();
        readonly List<Peer> peers = new List<Peer>();
        readonly Random random = new Random();
        readonly string gameAddress;

        /// <summary>The playable room types (the client lists no other), one room each to start with.</summary>
        public static readonly int[] PlayableTypes = { 0, 1, 2, 3, 4, 5, 7, 100, 101 };

        public MasterServer(string gameAddress)
        {
            this.gameAddress = gameAddress;
            foreach (int type in PlayableTypes) AddRoom("", "", type);
        }

        public RoomInfo AddRoom(string name, string password, int type)
        {
            int size = type == 100 || type == 101 ? 64 : 128;
            RoomInfo room = new RoomInfo { Number = Rooms.Count + 1, Password = password ?? "", Type = type, SizeX = size, SizeY = size };
            room.Name = string.IsNullOrEmpty(name) ? TypeName(type) + " " + room.Number : name;
            room.Game = new GameRoom(room, this);
            Rooms.Add(room);
            return room;
        }

        static string TypeName(int type)
        {
            switch (type)
            {
                case 0: return "FFA"; case 1: return "Teams"; case 2: return "Soccer"; case 3: return "Paint";
                case 4: return "Slither"; case 5: return "Payload"; case 6: return "Diep"; case 7: return "CTF";
                case 100: return "Mini FFA"; case 101: return "Mini Teams"; default: return "Room";
            }
        }

        public Account FindByCid(string cid)
        {
            return Accounts.Values.FirstOrDefault(a => a.Cid == cid);
        }

        /// <summary>Menus that have connected so far.</summary>
        public int Connections;

        public void Connected(Peer peer)
        {
            lock (Sync)
            {
                Connections++;
                peers.Add(peer);
                peer.Send(RoomList());
            }
        }

        public void Disconnected(Peer peer)
        {
            lock (Sync)
            {
                peers.Remove(peer);
                logged.Remove(peer);
            }
        }

        /// <summary>The room list again to every menu but the one given.</summary>
        public void PushRooms(Peer except = null)
        {
            lock (Sync)
                foreach (Peer p in peers) if (p != except) p.Send(RoomList());
        }

        /// <summary>A server message (a notice or a ban) to every menu.</summary>
        public void Broadcast(string text, int type)
        {
            lock (Sync)
                foreach (Peer p in peers) p.Send(new Frame(3).Str(text).Int(type));
        }

        Frame RoomList()
        {
            Frame f = new Frame(17).Int(Rooms.Count);
            foreach (RoomInfo r in Rooms) WriteRoom(f, r);
            return f;
        }

        void WriteRoom(Frame f, RoomInfo r)
        {
            f.Str(r.Name).Str(gameAddress + "/room/" + r.Number).Int(r.Game.PlayerCount).Str("local")
                .Byte((byte)(r.Password.Length > 0 ? 1 : 0)).Int(r.Type).Int(r.SizeX).Int(r.SizeY);
        }

        public void Handle(Peer peer, Message m)
        {
            lock (Sync)
            {
                Account account;
                logged.TryGetValue(peer, out account);
                switch (m.Id)
                {
                    case 1:
                        {
                            string name = m.Str(), password = m.Str();
                            int type = m.Int();
                            RoomInfo room = AddRoom(name, password, type);
                            Frame response = new Frame(2);
                            WriteRoom(response, room);
                            peer.Send(response);
                            PushRooms(peer);
                            break;
                        }
                    case 4: Register(peer, m.Str(), m.Str(), m.Str(), m); break;
                    case 5: Login(peer, m.Str(), m.Str(), m.Str(), m.Str()); break;
                    case 6:
                        logged.Remove(peer);
                        peer.Send(new Frame(8).Byte(1).Str("Logout OK"));
                        break;
                    case 7: ChangeInfo(peer, m.Str(), m.Str(), m.Str(), m.Str()); break;
                    case 11: if (account != null) Buy(peer, account, m.Str()); break;
                    case 13: if (account != null) SpecialEvent(peer, account, m.Int()); break;
                    case 14:
                        {
                            string product = m.Str();
                            int coins;
                            if (account != null && Shop.coinPacks.TryGetValue(product, out coins))
                            {
                                account.Coins += coins;
                                SendAccount(peer, account);
                            }
                            break;
                        }
                    case 16:
                        if (account != null)
                        {
                            account.Items["skin_" + m.Str()] = DateTime.MaxValue;
                            SendAccount(peer, account);
                        }
                        break;
                    case 18: peer.Send(new Frame(18).Str(m.Str()).Float(0f)); break;
                }
            }
        }

        void Register(Peer peer, string cid, string email, string password, Message m)
        {
            int achievCount = m.Int();
            for (int i = 0; i < achievCount; i++) { m.Str(); m.Float(); }
            int statCount = m.Int();
            for (int i = 0; i < statCount; i++) { m.Str(); m.Float(); }
            string oldEmail = m.Str(), platform = m.Str();

            Account account;
            if (Accounts.ContainsKey(email))
            {
                peer.Send(new Frame(8).Byte(0).Str("Account exists: log in"));
                return;
            }
            else
            {
                account = new Account { Email = email, Password = password, Coins = Shop.startCoins };
                Accounts[email] = account;
                Account old;
                if (!string.IsNullOrEmpty(oldEmail) && Accounts.TryGetValue(oldEmail, out old) && old != account)
                {
                    foreach (KeyValuePair<string, DateTime> item in old.Items) account.Items[item.Key] = item.Value;
                    account.Coins += old.Coins;
                    old.Items.Clear();
                    old.Coins = 0;
                }
            }
            LogIn(peer, account, cid, platform, "Register OK");
        }

        void Login(Peer peer, string cid, string email, string password, string platform)
        {
            Account account;
            if (!Accounts.TryGetValue(email, out account))
                peer.Send(new Frame(8).Byte(0).Str("Unknown username"));
            else if (account.Password != password)
                peer.Send(new Frame(8).Byte(0).Str("Wrong password"));
            else
                LogIn(peer, account, cid, platform, "Login OK");
        }

        void ChangeInfo(Peer peer, string oldEmail, string oldPassword, string email, string password)
        {
            Account account;
            if (!Accounts.TryGetValue(oldEmail, out account) || account.Password != oldPassword)
            {
                peer.Send(new Frame(8).Byte(0).Str("Wrong password"));
                return;
            }
            if (!email.Equals(oldEmail, StringComparison.OrdinalIgnoreCase) && Accounts.ContainsKey(email))
            {
                peer.Send(new Frame(8).Byte(0).Str("E-mail taken"));
                return;
            }
            Accounts.Remove(oldEmail);
            account.Email = email;
            account.Password = password;
            Accounts[email] = account;
            LogIn(peer, account, account.Cid, null, "Change OK");
        }

        void LogIn(Peer peer, Account account, string cid, string platform, string result)
        {
            account.Cid = cid;
            if (platform == "WEBGL") account.OnWeb = true;
            else if (platform != null) account.OnMobile = true;
            logged[peer] = account;
            peer.Send(new Frame(8).Byte(1).Str(result));
            SendAccount(peer, account);
        }

        /// <summary>Stats (9), then the shop with the coins (10).</summary>
        public void SendAccount(Peer peer, Account account)
        {
            Frame stats = new Frame(9).Int(account.Achievements.Count);
            foreach (KeyValuePair<string, float> a in account.Achievements) stats.Str(a.Key).Float(a.Value);
            stats.Int(account.Stats.Count);
            foreach (KeyValuePair<string, float> s in account.Stats) stats.Str(s.Key).Float(s.Value);
            List<KeyValuePair<string, DateTime>> items = account.Items.Where(i => i.Value > DateTime.UtcNow).ToList();
            stats.Int(items.Count);
            foreach (KeyValuePair<string, DateTime> item in items)
            {
                ShopItem known = Shop.items.FirstOrDefault(s => s.id == item.Key);
                stats.Str(item.Key).Float(TimeToEnd(item.Key, item.Value)).Str(known != null ? known.category : "skin_premium");
            }
            stats.Byte((byte)((account.OnWeb ? 1 : 0) | (account.OnMobile ? 2 : 0)));
            peer.Send(stats);

            Frame shop = new Frame(10).Int(account.Coins).Int(Shop.items.Count);
            foreach (ShopItem s in Shop.items) shop.Str(s.id).Int(s.price).Str(s.category).Str(s.type);
            peer.Send(shop);
        }

        /// <summary>Skins end at a Unix time in milliseconds, other items in seconds from now.</summary>
        static float TimeToEnd(string id, DateTime end)
        {
            if (end == DateTime.MaxValue) return id.Contains("skin_") ? 4102444800000f : 1e9f;
            if (id.Contains("skin_")) return (float)(end - DateTime.UnixEpoch).TotalMilliseconds;
            return (float)(end - DateTime.UtcNow).TotalSeconds;
        }

        void Buy(Peer peer, Account account, string itemId)
        {
            ShopItem item = Shop.items.FirstOrDefault(s => s.id == itemId);
            if (item == null)
                peer.Send(new Frame(12).Byte(0).Str("No such item").Int(account.Coins).Str(itemId));
            else if (account.Coins < item.price)
                peer.Send(new Frame(12).Byte(0).Str("Not enough coins").Int(account.Coins).Str(itemId));
            else
            {
                account.Coins -= item.price;
                Give(account, item);
                peer.Send(new Frame(12).Byte(1).Str("Bought").Int(account.Coins).Str(itemId));
                SendAccount(peer, account);
            }
        }

        /// <summary>A bonus runs for its seconds from now (added to what is left); other items are kept.</summary>
        void Give(Account account, ShopItem item)
        {
            DateTime end;
            if (item.seconds <= 0) end = DateTime.MaxValue;
            else
            {
                DateTime start = account.Items.TryGetValue(item.id, out end) && end > DateTime.UtcNow ? end : DateTime.UtcNow;
                end = start.AddSeconds(item.seconds);
            }
            account.Items[item.id] = end;
        }

        void SpecialEvent(Peer peer, Account account, int type)
        {
            switch (type)
            {
                case 0:
                    if (!account.Rated) { account.Rated = true; account.Coins += Reward("rating"); }
                    break;
                case 1:
                    account.Coins += Reward("advert");
                    break;
                case 2:
                    if (account.OnWeb && account.OnMobile && !account.BothDevicesRewarded)
                    {
                        account.BothDevicesRewarded = true;
                        account.Coins += Reward("both_devices");
                    }
                    break;
                case 3:
                case 4:
                    {
                        string draw = type == 3 ? "draw_premium_skin" : "draw_special_skin";
                        string skinType = type == 3 ? "skin_premium" : "skin_special";
                        ShopItem price = Shop.items.First(s => s.id == draw);
                        List<ShopItem> left = Shop.items.Where(s => s.type == skinType && !account.Items.ContainsKey(s.id)).ToList();
                        if (account.Coins < price.price || left.Count == 0)
                        {
                            peer.Send(new Frame(12).Byte(0).Str(left.Count == 0 ? "No skin left to draw" : "Not enough coins").Int(account.Coins).Str(draw));
                            return;
                        }
                        ShopItem skin = left[random.Next(left.Count)];
                        account.Coins -= price.price;
                        Give(account, skin);
                        peer.Send(new Frame(12).Byte(1).Str("You drew " + skin.id).Int(account.Coins).Str(skin.id));
                        break;
                    }
            }
            SendAccount(peer, account);
        }

        int Reward(string id)
        {
            ShopItem item = Shop.items.FirstOrDefault(s => s.id == id);
            return item == null ? 0 : Math.Abs(item.price);
        }
    }
}
