// Stand-in for the game's server (not available here): the runner_2016 API, in memory, on loopback only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Web;

public class GameServer
{
	class Best { public long tp; public int ctt; public double mg, jd; }
	class User { public string name; public int stamina = 5; public Dictionary<string, Best> best = new Dictionary<string, Best>(); }

	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	static readonly string[] Links = { "blog", "site_banner", "twitter", "event", "sky", "official_site", "design", "mystery_banner", "faq", "help" };
	readonly Dictionary<string, User> users = new Dictionary<string, User>();
	readonly HttpListener listener = new HttpListener();
	int nextUid = 10001;
	public string BaseUrl { get; private set; }
	public TextWriter Log;

	// Starts listening on baseUrl (e.g. "http://127.0.0.1:5080"); requests are served one at a time on a background thread.
	public static GameServer Start(string baseUrl)
	{
		GameServer s = new GameServer { BaseUrl = baseUrl.TrimEnd('/') };
		s.listener.Prefixes.Add(s.BaseUrl + "/");
		s.listener.Start();
		new Thread(s.Loop) { IsBackground = true }.Start();
		return s;
	}

	// Starts on a free loopback port.
	public static GameServer Start()
	{
		TcpListener t = new TcpListener(IPAddress.Loopback, 0);
		t.Start();
		int port = ((IPEndPoint)t.LocalEndpoint).Port;
		t.Stop();
		return Start("http://127.0.0.1:" + port);
	}

	public void Stop() { listener.Close(); }

	void Loop()
	{
		while (true) {
			HttpListenerContext c;
			try { c = listener.GetContext(); } catch (Exception) { return; }
			try {
				string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
				NameValueCollection f = HttpUtility.ParseQueryString(c.Request.HttpMethod == "POST" ? body : c.Request.Url.Query);
				string path = c.Request.Url.AbsolutePath.TrimEnd('/');
				string res = Answer(path, f, c.Request.Url.GetLeftPart(UriPartial.Authority));
				if (Log != null) Log.WriteLine(c.Request.HttpMethod + " " + path + " -> " + (res ?? "404"));
				c.Response.StatusCode = res == null ? 404 : 200;
				c.Response.ContentType = res != null && res.StartsWith("[") ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
				byte[] b = Encoding.UTF8.GetBytes(res ?? "NG");
				c.Response.OutputStream.Write(b, 0, b.Length);
				c.Response.Close();
			} catch (Exception e) {
				if (Log != null) Log.WriteLine(e);
				try { c.Response.Abort(); } catch (Exception) { }
			}
		}
	}

	string Answer(string path, NameValueCollection f, string host)
	{
		const string R = "/runner_2016/";
		if (!path.StartsWith(R)) return null;
		path = path.Substring(R.Length);
		User u = null;
		if (f["uid"] != null) users.TryGetValue(f["uid"], out u);
		switch (path) {
		case "c_server_time":
			return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Inv);
		case "c_user_name_regist": {
			string name = f["input_name"];
			if (string.IsNullOrWhiteSpace(name) || users.Values.Any(x => x.name == name)) return "NG";
			string uid = "" + nextUid++;
			users[uid] = new User { name = name };
			// user_id = uid + 10 characters; lower case and digits only, so it never holds "NG" or "BAN"
			const string chars = "0123456789abcdefghijklmnopqrstuvwxyz";
			return uid + new string(Enumerable.Range(0, 10).Select(i => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
		}
		case "c_user_stamina":
			return u == null ? "NG" : "{\"befor_stamina\":" + u.stamina + "}";
		case "c_user_stamina/stamina_use":
			if (u == null) return "NG";
			if (u.stamina <= 0) return "1";
			u.stamina--;
			return "0";
		case "c_game_over":
			return u == null ? "NG" : "OK";
		case "c_my_rank/point_update":
			return u == null ? "NG" : PointUpdate(u, f);
		case "c_my_rank/ranking_list":
			return u == null ? "NG" : RankingList(u, f["stg_type"] ?? "", f["rank_type"] ?? "1");
		case "c_my_rank/serial_issue":
			return "NG";	// the present campaign is closed
		case "c_url_get": {
			int no;
			return int.TryParse(f["no"], out no) && no >= 1 && no <= Links.Length ? host + R + "link/" + Links[no - 1] : "NG";
		}
		case "c_develop_user/user_delete":
			if (u == null) return "NG";
			users.Remove(f["uid"]);
			return "OK";
		}
		if (path.StartsWith("link/") && Links.Contains(path.Substring(5)))
			return "Stand-in page for the game's link: " + path.Substring(5);
		return null;
	}

	// Undoes HttpConnector.EncryptRJ128 on the fields it needs, keeps the user's bests, answers "rTotal-rSecond-rJump-newTotal-newSecond-newJump".
	string PointUpdate(User u, NameValueCollection f)
	{
		DateTime now = DateTime.Now;
		for (int m = 0; m < 2; m++) {
			string key = Key(now.AddMinutes(-m));
			try {
				string stg = Decrypt(f["stg_type"], key);
				int.Parse(stg, Inv);
				Best run = new Best {
					tp = long.Parse(Decrypt(f["tp"], key), Inv),
					jd = double.Parse(Decrypt(f["jd"], key), Inv)
				};
				if (stg == "100") run.mg = double.Parse(Decrypt(f["mg"], key), Inv);
				else run.ctt = Centis(Decrypt(f["ctt"], key));
				Best old;
				u.best.TryGetValue(stg, out old);
				Best b = new Best();
				int[] ranks = new int[3], news = new int[3];
				for (int t = 1; t <= 3; t++) {
					bool better = old == null || Value(run, stg, t) > Value(old, stg, t);
					news[t - 1] = better ? 1 : 0;
					Set(b, better ? run : old, stg, t);
				}
				u.best[stg] = b;
				for (int t = 1; t <= 3; t++)
					ranks[t - 1] = 1 + Values(stg, t).Count(v => v > Value(b, stg, t));
				return string.Join("-", ranks.Concat(news));
			} catch (Exception) { }
		}
		return "NG";
	}

	string RankingList(User me, string stg, string type)
	{
		int t;
		if (!int.TryParse(type, out t) || t < 1 || t > 3) t = 1;
		var rows = users.Values.Where(x => x.best.ContainsKey(stg)).Select(x => new { x.name, v = Value(x.best[stg], stg, t) })
			.OrderByDescending(x => x.v).ToList();	// stable: equal values keep registration order
		var list = new List<Dictionary<string, string>>();
		foreach (var r in rows.Take(100))
			list.Add(new Dictionary<string, string> { { "rank", "" + (1 + rows.Count(x => x.v > r.v)) }, { "user_name", r.name }, { "point", Format(r.v, stg, t) } });
		string rank = "XXX", need = "XXX";
		if (me.best.ContainsKey(stg)) {
			double mine = Value(me.best[stg], stg, t);
			var above = rows.Where(x => x.v > mine).ToList();
			rank = "" + (1 + above.Count);
			need = Format(above.Count == 0 ? 0 : above.Min(x => x.v) - mine, stg, t);
		}
		list.Add(new Dictionary<string, string> { { "my_name", me.name }, { "my_rank", rank }, { "next_rank_need_point", need } });
		return JsonSerializer.Serialize(list, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
	}

	IEnumerable<double> Values(string stg, int t)
	{
		return users.Values.Where(x => x.best.ContainsKey(stg)).Select(x => Value(x.best[stg], stg, t));
	}

	// Ranking value, higher is better: 1 total points, 2 time (story, negated) or run distance (course 100), 3 jump distance.
	static double Value(Best b, string stg, int t)
	{
		return t == 1 ? b.tp : t == 3 ? b.jd : stg == "100" ? b.mg : -b.ctt;
	}

	static void Set(Best b, Best from, string stg, int t)
	{
		if (t == 1) b.tp = from.tp;
		else if (t == 3) b.jd = from.jd;
		else if (stg == "100") b.mg = from.mg;
		else b.ctt = from.ctt;
	}

	// As RankingController reads them: integer points, time "mm:ss:cc", distances with two decimals.
	static string Format(double v, string stg, int t)
	{
		if (t == 1) return ((long)v).ToString(Inv);
		if (t == 2 && stg != "100") {
			int c = (int)Math.Abs(v);
			return string.Format(Inv, "{0:00}:{1:00}:{2:00}", c / 6000, c / 100 % 60, c % 100);
		}
		return v.ToString("0.00", Inv);
	}

	static int Centis(string s)
	{
		string[] p = s.Split(':');
		return int.Parse(p[0], Inv) * 6000 + int.Parse(p[1], Inv) * 100 + int.Parse(p[2], Inv);
	}

	// The client's key: MD5 hex of the minute's seconds since 1970 (its "yyyy-MM-dd HH:mm:00" parsed as local time) + salt.
	static string Key(DateTime t)
	{
		DateTime minute = DateTime.Parse(t.ToString("yyyy-MM-dd HH:mm:00", Inv));
		TimeSpan span = minute.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(span.TotalSeconds + "YOUR_KEY_SALT"))).ToLowerInvariant();
	}

	// Drops the 5-character pads, then AES-ECB/PKCS7 with the key's ASCII bytes.
	static string Decrypt(string field, string key)
	{
		string b64 = field.Substring(5, field.Length - 10).Replace(' ', '+');
		using (Aes aes = Aes.Create()) {
			aes.Key = Encoding.ASCII.GetBytes(key);
			return Encoding.ASCII.GetString(aes.DecryptEcb(Convert.FromBase64String(b64), PaddingMode.PKCS7));
		}
	}
}

static class Program
{
	static void Main(string[] args)
	{
		string url = "http://127.0.0.1:5080";
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--urls" && i + 1 < args.Length) url = args[++i];
			else if (args[i].StartsWith("--urls=")) url = args[i].Substring(7);
		}
		GameServer s = GameServer.Start(url.Split(';')[0]);
		s.Log = Console.Out;
		Console.WriteLine("Game server stand-in listening on " + s.BaseUrl);
		Thread.Sleep(Timeout.Infinite);
	}
}
