// Stands in for the game server's state and rules: accounts, energy, travel, game sessions, shop and bonuses, in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace GameServer
{
    public sealed class Player
    {
        public int Id;
        public string Uid, Token, Name;
        public byte[] Avatar;
        public int Energy, SoftCoin, HardCoin, TutorialStep, TotalSteps;
        public bool TutorialDone;
        /// <summary>Current city; null before the first city and while travelling.</summary>
        public string City;
        public Move Move, LastMove;
        public Session Session;
        public DateTime EnergyHour, DailyDay, LastWinDay, CarExpiry;
        public int DailyStreak, VideoValue;
        /// <summary>Index of the quest item won by the day's first win, -1 when none is waiting.</summary>
        public int QuestPrize = -1;
        public bool SharePending;
        /// <summary>What the next move may use: a bought ticket (vehicle and city) or an autostop (any city).</summary>
        public string TicketVehicle, TicketCity;
        public readonly Dictionary<string, Best> Best = new Dictionary<string, Best>();
        public readonly HashSet<string> Visited = new HashSet<string>(), Announced = new HashSet<string>();
    }

    public sealed class Best
    {
        public int Stars, Steps;
    }

    public sealed class Move
    {
        public string From, To, Vehicle;
        public DateTime Start, End;
        public int? AutostopSteps;
        public double StepSeconds;
        public bool Arrived;
    }

    public sealed class Session
    {
        public LevelData Level;
        public int Steps;
        public string Data;
        public DateTime Start, End;
        public bool Continued, IsFirst, Closed;
        public Result Result;
    }

    /// <summary>The result object of an ended session, serialized as it is.</summary>
    public sealed class Result
    {
        public int time, softCoin, stars;
        public bool isNewRecord, levelTop100, levelTop1, cityTop1;
    }

    public sealed class GameStore
    {
        readonly GameData data;
        readonly List<Player> players = new List<Player>();
        readonly Dictionary<string, Player> byUid = new Dictionary<string, Player>(), byToken = new Dictionary<string, Player>();
        readonly Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();
        readonly HashSet<string> purchaseTokens = new HashSet<string>();
        readonly Random random = new Random();
        public readonly List<(string Name, string Text)> Reviews = new List<(string, string)>();
        /// <summary>http://127.0.0.1:{port}, the start of every image address.</summary>
        public string BaseUrl;

        public GameStore(GameData data)
        {
            this.data = data;
        }

        static DateTime Now
        {
            get
            {
                DateTime t = DateTime.UtcNow;
                return new DateTime(t.Ticks - t.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
            }
        }

        // ---------- accounts ----------

        public object Auth(string uid)
        {
            if (string.IsNullOrEmpty(uid))
            {
                throw new Refusal(400, "uid is required");
            }
            if (!byUid.TryGetValue(uid, out Player p))
            {
                return new { status_code = 200, isNew = true };
            }
            if (p.Token == null)
            {
                p.Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                byToken[p.Token] = p;
            }
            return new { status_code = 200, token = p.Token, isNew = false };
        }

        public object Register(string uid, string name)
        {
            if (string.IsNullOrEmpty(uid))
            {
                throw new Refusal(400, "uid is required");
            }
            if (byUid.ContainsKey(uid))
            {
                throw new Refusal(409, "This device is already registered");
            }
            CheckName(name);
            var p = new Player
            {
                Id = players.Count + 1, Uid = uid, Name = name, Energy = data.start.energy, SoftCoin = data.start.softCoin,
                HardCoin = data.start.hardCoin, EnergyHour = Hour(Now),
            };
            foreach (CityData c in data.cities.Where(c => c.needStars <= 0))
            {
                p.Announced.Add(c.abbreviation);
            }
            players.Add(p);
            byUid[uid] = p;
            return UserState(p);
        }

        static void CheckName(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || name.Length > 22)
            {
                throw new Refusal(422, "The name must have 1 to 22 characters");
            }
        }

        /// <summary>The player of a token, with the energy of the hours passed since the last request.</summary>
        public Player Player(string token)
        {
            if (string.IsNullOrEmpty(token) || !byToken.TryGetValue(token, out Player p))
            {
                throw new Refusal(401, "Unknown token");
            }
            DateTime hour = Hour(Now);
            if (hour > p.EnergyHour)
            {
                int hours = (int)(hour - p.EnergyHour).TotalHours;
                if (p.Energy < data.start.energyCap)
                {
                    p.Energy = Math.Min(data.start.energyCap, p.Energy + hours);
                }
                p.EnergyHour = hour;
            }
            return p;
        }

        static DateTime Hour(DateTime t) => new DateTime(t.Year, t.Month, t.Day, t.Hour, 0, 0, DateTimeKind.Utc);

        /// <summary>data[0] the user; data[1] the city (in a city or a game) or the move; data[2] the game session.</summary>
        public object UserState(Player p)
        {
            var list = new List<object> { UserJson(p) };
            if (p.Move != null)
            {
                list.Add(MoveJson(p, p.Move));
            }
            else if (p.City != null)
            {
                list.Add(CityJson(p, data.City(p.City)));
            }
            if (p.Session != null)
            {
                list.Add(SessionJson(p.Session));
            }
            return Wire.Data(list.ToArray());
        }

        public object EditUser(Player p, string name)
        {
            if (name != null)
            {
                CheckName(name);
                if (players.Any(o => o != p && o.Name == name))
                {
                    throw new Refusal(422, "This name is taken");
                }
                p.Name = name;
            }
            return UserState(p);
        }

        public object UploadAvatar(Player p, byte[] avatar)
        {
            if (avatar == null || avatar.Length == 0)
            {
                throw new Refusal(422, "avatar is required");
            }
            p.Avatar = avatar;
            return UserState(p);
        }

        public object TutorialStep(Player p)
        {
            p.TutorialStep++;
            return UserState(p);
        }

        public object FinishTutorial(Player p)
        {
            p.TutorialDone = true;
            return UserState(p);
        }

        /// <summary>data[0] the user, data[1] the city; only for a user without a city yet.</summary>
        public object FirstCity(Player p, string abbr)
        {
            CityData city = City(abbr);
            if (p.City != null || p.Move != null || p.Session != null || p.LastMove != null)
            {
                throw new Refusal(409, "The first city is already chosen");
            }
            if (!CanMove(p, city))
            {
                throw new Refusal(403, "Not enough stars for this city");
            }
            p.City = city.abbreviation;
            p.Visited.Add(city.abbreviation);
            return Wire.Data(UserJson(p), CityJson(p, city));
        }

        /// <summary>Cities whose star need was met since the last time the user asked.</summary>
        public object NewCities(Player p)
        {
            List<CityData> opened = data.cities.Where(c => CanMove(p, c) && !p.Announced.Contains(c.abbreviation)).ToList();
            foreach (CityData c in opened)
            {
                p.Announced.Add(c.abbreviation);
            }
            return Wire.Items(opened.Select(c => CityJson(p, c)));
        }

        // ---------- world ----------

        public object Cities(Player p) => Wire.Items(data.cities.Select(c => CityJson(p, c)));

        public object CityInfo(Player p, string abbr) => Wire.Data(CityJson(p, City(abbr)));

        public object CountriesAndCities(Player p) =>
            Wire.Items(data.countries.Select(CountryJson), data.cities.Select(c => CityJson(p, c)));

        public object Levels(string abbr) => Wire.Items(City(abbr).levels.Select(LevelJson));

        /// <summary>Three neighbouring places of the level's ranking around the user (the top three when the user has none).</summary>
        public object Top3(Player p, string levelName)
        {
            LevelData level = Level(levelName);
            List<Player> ranking = LevelRanking(level);
            int at = ranking.IndexOf(p);
            int from = Math.Max(0, Math.Min(at < 0 ? 0 : at - 1, ranking.Count - 3));
            return Wire.Items(ranking.Skip(from).Take(3).Select((u, i) => (object)new
            {
                name = u.Name, rate = from + i + 1, image = AvatarUrl(u), imageHash = AvatarHash(u),
            }));
        }

        CityData City(string abbr) => data.City(abbr) ?? throw new Refusal(404, "Unknown city");

        LevelData Level(string name) => data.Level(name) ?? throw new Refusal(404, "Unknown level");

        int Stars(Player p) => p.Best.Values.Sum(b => b.Stars);

        bool CanMove(Player p, CityData c) => Stars(p) >= c.needStars;

        List<Player> LevelRanking(LevelData level) => players.Where(u => u.Best.ContainsKey(level.name))
            .OrderByDescending(u => u.Best[level.name].Stars).ThenBy(u => u.Best[level.name].Steps).ThenBy(u => u.Id).ToList();

        int CityStars(Player u, CityData c) => c.levels.Sum(l => u.Best.TryGetValue(l.name, out Best b) ? b.Stars : 0);

        Player CityBest(CityData c) => players.Where(u => CityStars(u, c) > 0)
            .OrderByDescending(u => CityStars(u, c)).ThenBy(u => u.Id).FirstOrDefault();

        // ---------- game sessions ----------

        public object StartGame(Player p, string levelName)
        {
            LevelData level = Level(levelName);
            if (p.Session != null)
            {
                throw new Refusal(409, "A game is already running");
            }
            if (p.City == null || p.Move != null)
            {
                throw new Refusal(409, "The user is not in a city");
            }
            if (level.city != p.City)
            {
                throw new Refusal(409, "This level is in another city");
            }
            if (p.Energy < 1)
            {
                throw new Refusal(402, "Not enough energy");
            }
            p.Energy--;
            p.Session = new Session { Level = level, Start = Now, IsFirst = p.LastWinDay != Now.Date };
            return Wire.Data(SessionJson(p.Session));
        }

        public object SaveGame(Player p, string steps, string saved)
        {
            Session s = OpenSession(p);
            if (!int.TryParse(steps, out int n) || n < 0)
            {
                throw new Refusal(400, "steps must be a whole number");
            }
            s.Steps = n;
            s.Data = saved;
            return Wire.Data(SessionJson(s));
        }

        /// <summary>A continue costs the level's continueCost in gems (nothing in the tutorial) and marks the session continued.</summary>
        public object ContinueGame(Player p)
        {
            Session s = OpenSession(p);
            int cost = p.TutorialDone ? s.Level.continueCost : 0;
            if (p.HardCoin < cost)
            {
                throw new Refusal(402, "Not enough gems");
            }
            p.HardCoin -= cost;
            s.Continued = true;
            return Wire.Data(SessionJson(s));
        }

        /// <summary>Ends the session; a continued one only through stop/pay/*. A win gives stars by the steps used and coins.</summary>
        public object StopGame(Player p, bool win, bool paid)
        {
            Session s = OpenSession(p);
            if (s.Continued != paid)
            {
                throw new Refusal(409, paid ? "The game was not continued" : "A continued game ends through stop/pay");
            }
            s.End = Now;
            s.Closed = true;
            p.Session = null;
            if (win)
            {
                Win(p, s);
            }
            else
            {
                // A lost session's result: its time, no stars and no coins (the lose window reports it).
                s.Result = new Result { time = (int)(s.End - s.Start).TotalSeconds };
            }
            return Wire.Data(SessionJson(s));
        }

        Session OpenSession(Player p) => p.Session ?? throw new Refusal(409, "No game is running");

        void Win(Player p, Session s)
        {
            LevelData level = s.Level;
            // The same bands as the stars panel: a sixth of the spare steps for 3 stars, a third more for 2.
            int spare = level.maxSteps - level.minSteps;
            int band3 = (int)Math.Round(spare / 6.0), band2 = (int)Math.Round(spare / 3.0);
            int stars = s.Steps <= level.minSteps + band3 ? 3 : s.Steps <= level.minSteps + band3 + band2 ? 2 : 1;
            int coins = data.coinsPerStar[level.complexity] * stars;
            p.SoftCoin += coins;
            p.TotalSteps += s.Steps;
            bool record = !p.Best.TryGetValue(level.name, out Best old) || stars > old.Stars || (stars == old.Stars && s.Steps < old.Steps);
            if (record)
            {
                p.Best[level.name] = new Best { Stars = stars, Steps = s.Steps };
            }
            int rank = LevelRanking(level).IndexOf(p) + 1;
            s.IsFirst = p.LastWinDay != Now.Date;
            s.Result = new Result
            {
                time = (int)(s.End - s.Start).TotalSeconds, softCoin = coins, stars = stars, isNewRecord = record,
                levelTop100 = record && rank <= 100, levelTop1 = record && rank == 1,
                cityTop1 = record && CityBest(data.City(level.city)) == p,
            };
            if (s.IsFirst)
            {
                p.QuestPrize = random.Next(data.quest.Count);
            }
            p.LastWinDay = Now.Date;
            p.VideoValue = coins;
            p.SharePending = s.Result.levelTop100 || s.Result.levelTop1 || s.Result.cityTop1;
        }

        // ---------- travel ----------

        public object Vehicles(Player p) =>
            Wire.Items(data.vehicles.Select(v => VehicleJson(p, v, (int)Math.Round(v.seconds), v.price)));

        /// <summary>Each vehicle's time and price for the trip from the current city to abbr.</summary>
        public object VehiclesTo(Player p, string abbr)
        {
            CityData to = City(abbr);
            CityData from = data.City(p.City ?? p.Move?.To ?? to.abbreviation);
            return Wire.Items(data.vehicles.Select(v => VehicleJson(p, v, TripSeconds(v, from, to), TripPrice(p, v, from, to))));
        }

        static double Distance(CityData a, CityData b) => Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

        static int TripSeconds(VehicleData v, CityData a, CityData b) => (int)Math.Round(v.seconds + v.secondsPerUnit * Distance(a, b));

        int TripPrice(Player p, VehicleData v, CityData a, CityData b) => v.type == "Car"
            ? (p.CarExpiry > Now ? 0 : v.price)
            : v.price + (int)Math.Round(v.pricePerUnit * Distance(a, b));

        /// <summary>Buys a bus, train or plane ticket to abbr for coins; the next move/start to abbr uses it.</summary>
        public object BuyTicket(Player p, string vehicle, string abbr)
        {
            VehicleData v = data.Vehicle(vehicle);
            if (v == null || v.type == "Car" || v.type == "Autostop")
            {
                throw new Refusal(404, "Unknown ticket");
            }
            CityData to = City(abbr);
            CityData from = StandingIn(p);
            CheckTrip(p, from, to);
            int cost = TripPrice(p, v, from, to);
            Pay(p, "SoftCoin", cost);
            p.TicketVehicle = v.name;
            p.TicketCity = to.abbreviation;
            return Wire.Data(new { name = v.name, cost });
        }

        /// <summary>Takes an autostop (free); the next move/start may go anywhere with it.</summary>
        public object BuyAutostop(Player p)
        {
            VehicleData v = data.VehicleOfType("Autostop");
            StandingIn(p);
            Pay(p, "SoftCoin", v.price);
            p.TicketVehicle = v.name;
            p.TicketCity = null;
            return Wire.Data(new { name = v.name, cost = v.price });
        }

        /// <summary>Buys the car for gems, owned for carHours.</summary>
        public object BuyCar(Player p)
        {
            VehicleData v = data.VehicleOfType("Car");
            if (p.CarExpiry > Now)
            {
                throw new Refusal(409, "The car is already owned");
            }
            Pay(p, "HardCoin", v.price);
            p.CarExpiry = Now.AddHours(data.start.carHours);
            return Wire.Data(new { name = v.name, cost = v.price });
        }

        public object StartMove(Player p, string abbr, string vehicle)
        {
            CityData to = City(abbr);
            CityData from = StandingIn(p);
            CheckTrip(p, from, to);
            VehicleData v = data.Vehicle(vehicle) ?? throw new Refusal(404, "Unknown vehicle");
            if (v.type == "Car")
            {
                if (p.CarExpiry <= Now)
                {
                    throw new Refusal(409, "No car");
                }
            }
            else if (p.TicketVehicle != v.name || (v.type != "Autostop" && p.TicketCity != to.abbreviation))
            {
                throw new Refusal(409, "No ticket for this trip");
            }
            else
            {
                p.TicketVehicle = p.TicketCity = null;
            }
            int seconds = TripSeconds(v, from, to);
            var m = new Move { From = from.abbreviation, To = to.abbreviation, Vehicle = v.name, Start = Now, End = Now.AddSeconds(seconds) };
            if (v.type == "Autostop")
            {
                m.AutostopSteps = data.start.autostopSteps;
                m.StepSeconds = seconds / (double)(data.start.autostopSteps + 1);
            }
            p.Move = m;
            p.City = null;
            return Wire.Data(MoveJson(p, m));
        }

        CityData StandingIn(Player p)
        {
            if (p.City == null || p.Move != null || p.Session != null)
            {
                throw new Refusal(409, "The user is not standing in a city");
            }
            return data.City(p.City);
        }

        void CheckTrip(Player p, CityData from, CityData to)
        {
            if (from == to)
            {
                throw new Refusal(409, "The user is already in this city");
            }
            if (!CanMove(p, to))
            {
                throw new Refusal(403, "Not enough stars for this city");
            }
        }

        /// <summary>arrived=false before the move's end; after it arrived=true and the user is in the destination.</summary>
        public object CheckMove(Player p)
        {
            Move m = p.Move ?? p.LastMove ?? throw new Refusal(409, "The user is not travelling");
            if (p.Move != null && Now >= m.End)
            {
                Arrive(p);
            }
            return Wire.Data(MoveJson(p, m));
        }

        /// <summary>Ends the move now for a gem a started minute left (free in the tutorial).</summary>
        public object SkipMove(Player p)
        {
            Move m = p.Move ?? throw new Refusal(409, "The user is not travelling");
            TimeSpan left = m.End - Now;
            int cost = !p.TutorialDone || left <= TimeSpan.Zero ? 0 : (int)left.TotalMinutes + (left.Seconds > 0 ? 1 : 0);
            Pay(p, "HardCoin", cost);
            m.End = Now;
            Arrive(p);
            return Wire.Data(MoveJson(p, m));
        }

        /// <summary>Skips one autostop wait: the move ends one wait earlier.</summary>
        public object SkipAutostop(Player p)
        {
            Move m = p.Move;
            if (m == null || m.AutostopSteps == null || m.AutostopSteps <= 0)
            {
                throw new Refusal(409, "No autostop wait to skip");
            }
            m.AutostopSteps--;
            DateTime end = m.End.AddSeconds(-m.StepSeconds);
            m.End = end > Now ? new DateTime(end.Ticks - end.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc) : Now;
            if (Now >= m.End)
            {
                Arrive(p);
            }
            return Wire.Data(MoveJson(p, m));
        }

        void Arrive(Player p)
        {
            Move m = p.Move;
            m.Arrived = true;
            p.City = m.To;
            p.Visited.Add(m.To);
            p.LastMove = m;
            p.Move = null;
        }

        // ---------- shop ----------

        public object ShopItems() => Wire.Items(data.shop.Select(StoreItemJson));

        public object ShopVehicles(Player p) => Wire.Items(new[] { CarJson(p) });

        public object ShopAll(Player p) => Wire.Items(data.shop.Select(StoreItemJson), new[] { CarJson(p) });

        object CarJson(Player p)
        {
            VehicleData car = data.VehicleOfType("Car");
            return VehicleJson(p, car, (int)Math.Round(car.seconds), car.price);
        }

        public object BuyItem(Player p, string name)
        {
            ItemData item = data.shop.FirstOrDefault(i => i.name == name) ?? throw new Refusal(404, "Unknown item");
            if (item.currency == "Real")
            {
                throw new Refusal(409, "This item is sold through the store");
            }
            Pay(p, item.currency, item.price);
            Give(p, item.resource, item.value);
            return Wire.Data(new { name = item.name, cost = item.price });
        }

        /// <summary>
        /// A paid gem pack (a Real shop item named by its store product id): its purchase token counts once, then
        /// the pack's resource is given. The store's receipt itself can't be checked here.
        /// </summary>
        public object ValidatePurchase(Player p, string product, string purchaseToken)
        {
            ItemData item = data.shop.FirstOrDefault(i => i.name == product && i.currency == "Real");
            if (item == null || string.IsNullOrEmpty(purchaseToken) || !purchaseTokens.Add(purchaseToken))
            {
                throw new Refusal(400, "The purchase could not be validated");
            }
            Give(p, item.resource, item.value);
            return Wire.Data(new { product = item.name, value = item.value });
        }

        void Pay(Player p, string currency, int cost)
        {
            if (currency == "HardCoin")
            {
                if (p.HardCoin < cost)
                {
                    throw new Refusal(402, "Not enough gems");
                }
                p.HardCoin -= cost;
            }
            else
            {
                if (p.SoftCoin < cost)
                {
                    throw new Refusal(402, "Not enough coins");
                }
                p.SoftCoin -= cost;
            }
        }

        static void Give(Player p, string resource, int value)
        {
            switch (resource)
            {
                case "Life": p.Energy += value; break;
                case "SoftCoin": p.SoftCoin += value; break;
                case "HardCoin": p.HardCoin += value; break;
            }
        }

        // ---------- bonuses ----------

        /// <summary>Day of the 7-day streak that today's claim gives (or gave).</summary>
        int DailyIndex(Player p)
        {
            DateTime today = Now.Date;
            if (p.DailyDay == today)
            {
                return (p.DailyStreak - 1) % data.daily.Count;
            }
            return p.DailyDay == today.AddDays(-1) ? p.DailyStreak % data.daily.Count : 0;
        }

        public object Daily(Player p)
        {
            int at = DailyIndex(p);
            return Wire.Items(data.daily.Select((b, i) => BonusJson(b, b.value, i == at)));
        }

        /// <summary>Once a server day; the reply holds the bonus itself in data[0].</summary>
        public object ClaimDaily(Player p)
        {
            if (p.DailyDay == Now.Date)
            {
                throw new Refusal(409, "The daily bonus was already claimed today");
            }
            int at = DailyIndex(p);
            ItemData b = data.daily[at];
            Give(p, b.resource, b.value);
            p.DailyStreak = at + 1;
            p.DailyDay = Now.Date;
            return Wire.Data(BonusJson(b, b.value, true));
        }

        public object Quest(Player p)
        {
            if (p.QuestPrize < 0)
            {
                throw new Refusal(409, "No quest bonus is waiting");
            }
            return Wire.Items(data.quest.Select((b, i) => BonusJson(b, b.value, i == p.QuestPrize)));
        }

        public object ClaimQuest(Player p)
        {
            if (p.QuestPrize < 0)
            {
                throw new Refusal(409, "No quest bonus is waiting");
            }
            ItemData b = data.quest[p.QuestPrize];
            p.QuestPrize = -1;
            Give(p, b.resource, b.value);
            return Wire.Items(new[] { BonusJson(b, b.value, true) });
        }

        /// <summary>The video doubles the coins of the last win, once.</summary>
        public object Video(Player p) => Wire.Items(new[] { BonusJson(data.video, p.VideoValue, p.VideoValue > 0) });

        public object ClaimVideo(Player p)
        {
            int value = p.VideoValue;
            if (value <= 0)
            {
                throw new Refusal(409, "No video bonus is waiting");
            }
            p.VideoValue = 0;
            Give(p, data.video.resource, value);
            return Wire.Items(new[] { BonusJson(data.video, value, true) });
        }

        /// <summary>Sharing a medal result pays once per such result.</summary>
        /// <summary>The game version that the server takes as current (data.json's "version").</summary>
        public object Version() => new { status_code = 200, data = new[] { new { item = new { data.version } } } };

        public object Share(Player p) => Wire.Items(new[] { BonusJson(data.share, data.share.value, p.SharePending) });

        public object ClaimShare(Player p)
        {
            if (!p.SharePending)
            {
                throw new Refusal(409, "No shared result to reward");
            }
            p.SharePending = false;
            Give(p, data.share.resource, data.share.value);
            return Wire.Items(new[] { BonusJson(data.share, data.share.value, true) });
        }

        public object Review(string name, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new Refusal(422, "text is required");
            }
            Reviews.Add((name, text));
            return new { status_code = 200 };
        }

        // ---------- entity objects ----------

        object UserJson(Player p) => new
        {
            name = p.Name, image = AvatarUrl(p), imageHash = AvatarHash(p), energy = p.Energy, softCoin = p.SoftCoin, hardCoin = p.HardCoin,
            tutorialStep = p.TutorialStep, isTutorialCompleted = p.TutorialDone,
            inCity = p.City != null && p.Session == null, inMove = p.Move != null, inGame = p.Session != null,
            dailyBonus = p.DailyDay == Now.Date,
            progress = new { stars = Stars(p), city = p.Visited.Count, steps = p.TotalSteps },
        };

        object CityJson(Player p, CityData c)
        {
            Player best = CityBest(c);
            return new
            {
                name = c.name, abbreviation = c.abbreviation, description = c.description, country = CountryJson(data.Country(c.country)),
                coordinates = new { x = c.x, y = c.y },
                userLevelCount = c.levels.Count(l => p.Best.ContainsKey(l.name)), maxLevelCount = c.levels.Count,
                userStarsCount = CityStars(p, c), maxStarsCount = 3 * c.levels.Count, needStars = c.needStars,
                canMove = CanMove(p, c), was = p.Visited.Contains(c.abbreviation), bestUser = BestUserJson(best),
            };
        }

        object CountryJson(CountryData c) => new
        {
            name = c.name, abbreviation = c.abbreviation, flag = ImageUrl("flag", c.abbreviation), flagMD5 = ImageHash("flag", c.abbreviation),
        };

        object LevelJson(LevelData l) => new
        {
            name = l.name, display = l.display, description = l.description, facts = l.facts, type = l.type, complexity = l.complexity,
            maxSteps = l.maxSteps, minSteps = l.minSteps, continueCost = l.continueCost, continueSteps = l.continueSteps,
            ratio = new { x = l.x, y = l.y }, bestUser = BestUserJson(LevelRanking(l).FirstOrDefault()),
            images = new object[]
            {
                new { type = "FULL_HD", url = ImageUrl("level", l.name), hash = ImageHash("level", l.name) },
                new { type = "PREVIEW_HD", url = ImageUrl("preview", l.name), hash = ImageHash("preview", l.name) },
            },
        };

        object BestUserJson(Player u) => u == null ? null : new { name = u.Name, image = AvatarUrl(u), imageHash = AvatarHash(u) };

        object SessionJson(Session s) => new
        {
            steps = s.Steps, startTime = Wire.Time(s.Start), timeInGame = (int)((s.Closed ? s.End : Now) - s.Start).TotalSeconds,
            isFirst = s.IsFirst, isContinued = s.Continued, level = LevelJson(s.Level), result = s.Result,
        };

        object MoveJson(Player p, Move m) => new
        {
            fromCity = CityJson(p, data.City(m.From)), toCity = CityJson(p, data.City(m.To)), startTime = Wire.Time(m.Start),
            endTime = Wire.Time(m.End), arrived = m.Arrived, vehicle = VehicleJson(p, data.Vehicle(m.Vehicle), (int)(m.End - m.Start).TotalSeconds, 0),
            autostopSteps = m.AutostopSteps,
        };

        /// <summary>expiryTime: for the car, when the player's ownership ends (null if never bought).</summary>
        object VehicleJson(Player p, VehicleData v, int seconds, int price) => new
        {
            name = v.name, type = v.type, image = ImageUrl("item", v.name), price, timeInMove = seconds,
            expiryTime = v.type == "Car" && p.CarExpiry != default ? Wire.Time(p.CarExpiry) : null,
        };

        object StoreItemJson(ItemData i) => new
        {
            name = i.name, image = ImageUrl("item", i.name), value = i.value, price = i.price, resource = i.resource, currency = i.currency,
        };

        object BonusJson(ItemData b, int value, bool prize) => new { name = b.name, image = ImageUrl("item", b.name), value, prize };

        // ---------- images ----------

        IEnumerable<string> ItemNames() => data.shop.Concat(data.daily).Concat(data.quest).Append(data.video).Append(data.share)
            .Select(i => i.name).Concat(data.vehicles.Select(v => v.name));

        string ImageUrl(string kind, string name) => $"{BaseUrl}/img/{kind}/{name}.png";

        string ImageHash(string kind, string name) => Wire.Md5(Image(kind, name));

        string AvatarUrl(Player u) => ImageUrl("avatar", u.Id.ToString());

        string AvatarHash(Player u) => Wire.Md5(Image("avatar", u.Id.ToString()));

        /// <summary>The bytes behind an image address: an uploaded avatar, or a placeholder PNG (a level's full image has 64 px a cell).</summary>
        public byte[] Image(string kind, string name)
        {
            if (kind == "avatar")
            {
                Player u = int.TryParse(name, out int id) && id >= 1 && id <= players.Count ? players[id - 1] : null;
                if (u?.Avatar != null)
                {
                    return u.Avatar;
                }
                if (u == null)
                {
                    return null;
                }
            }
            string key = kind + "/" + name;
            if (!images.TryGetValue(key, out byte[] png))
            {
                (int w, int h) size;
                switch (kind)
                {
                    case "level":
                    case "preview":
                        LevelData l = data.Level(name);
                        if (l == null)
                        {
                            return null;
                        }
                        int cell = kind == "level" ? 64 : 32;
                        size = (l.x * cell, l.y * cell);
                        break;
                    case "flag":
                        if (data.Country(name) == null)
                        {
                            return null;
                        }
                        size = (48, 32);
                        break;
                    case "item":
                        if (!ItemNames().Contains(name))
                        {
                            return null;
                        }
                        size = (64, 64);
                        break;
                    case "avatar":
                        size = (64, 64);
                        break;
                    default:
                        return null;
                }
                png = Wire.Png(size.w, size.h, key);
                images[key] = png;
            }
            return png;
        }
    }
}
