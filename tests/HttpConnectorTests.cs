/*
 * Exercises HttpConnector's coroutine calls against GameServer and against a bare TCP listener,
 * then its helpers that need no network. Call sets the time limit with setUp, starts the coroutine
 * on the component and steps frames while state is CONNECTING, at most 600; the final state and
 * getResponse are read afterwards. The connector finds its server through the GAME_SERVER_URL
 * environment variable, set before any call. Register posts a name to the registration path and
 * returns the answer, whose uid is the id without its last ten characters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class HttpConnectorTests : World
{
	readonly HttpConnector http;

	public HttpConnectorTests()
	{
		http = new GameObject("net").AddComponent<HttpConnector>();
		// One frame lets the new component start before the first call.
		Engine.Frame();
	}

	HttpConnector.State Call(IEnumerator call, float limit = 30f)
	{
		http.setUp(limit);
		http.StartCoroutine(call);
		// The 600-frame cap ends the loop even if the state never leaves CONNECTING.
		for (int i = 0; i < 600 && http.state == HttpConnector.State.CONNECTING; i++) Engine.Frame();
		return http.state;
	}

	public static string Register(GameServer server, string name)
	{
		var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "input_name", name } });
		return new HttpClient().PostAsync(server.BaseUrl + "/runner_2016/c_user_name_regist", form).Result.Content.ReadAsStringAsync().Result;
	}

	[Fact]
	public void CallsReachTheServerAndKeepItsAnswers()
	{
		GameServer server = GameServer.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
		try {
			string id = Register(server, "ゆき");
			string uid = id.Remove(id.Length - 10);

			Assert.Equal(HttpConnector.State.OK, Call(http.getServerTime()));
			string time = http.getResponse();
			// ParseExact throws unless the time has exactly this form.
			DateTime.ParseExact(time, "yyyy-MM-dd HH:mm:ss", null);

			Assert.Equal(HttpConnector.State.OK, Call(http.getUserStamina(uid)));
			// A new user starts with 5 stamina; setUserStamina with 1 answers "0" and the next
			// read gives 4.
			Assert.Equal("5", http.getJsonParam(http.getResponse(), "befor_stamina"));
			Assert.Equal(HttpConnector.State.OK, Call(http.setUserStamina(uid, 1)));
			Assert.Equal("0", http.getResponse());
			Call(http.getUserStamina(uid));
			Assert.Equal("4", http.getJsonParam(http.getResponse(), "befor_stamina"));
			Assert.Equal(HttpConnector.State.OK, Call(http.setGameOver(uid)));

			// Each result value is encrypted with the server time as key and wrapped in five
			// characters on each side.
			Func<string, string> enc = v => "abcde" + http.EncryptRJ128(time, "", v) + "fghij";
			var result = new Dictionary<string, string> { { "uid", uid }, { "stg_type", enc("1") }, { "tp", enc("40000") }, { "ctt", enc("01:35:20") }, { "jd", enc("3.5") }, { "mg", enc("") } };
			Assert.Equal(HttpConnector.State.OK, Call(http.setResult(result)));
			// A first result answers six numbers, each 1.
			Assert.Equal("1-1-1-1-1-1", http.getResponse());

			// An unknown uid gives NG, and with the network marked unreachable the call ends in
			// NOTREACHABLE.
			Assert.Equal(HttpConnector.State.NG, Call(http.getUserStamina("nobody")));
			Application.internetReachability = NetworkReachability.NotReachable;
			Assert.Equal(HttpConnector.State.NOTREACHABLE, Call(http.getServerTime()));
		} finally {
			server.Stop();
		}
	}

	[Fact]
	public void BanMaintenanceAndSilenceHaveTheirStates()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		string answer = null;
		// While answer is null a connection is accepted but never answered, so the client waits;
		// otherwise one request is read, a 200 with the answer as body is written and the
		// connection closed.
		new Thread(() => {
			while (true) {
				TcpClient c;
				try { c = listener.AcceptTcpClient(); } catch (Exception) { return; }
				if (answer == null) continue;
				var s = c.GetStream();
				s.Read(new byte[8192], 0, 8192);
				byte[] body = Encoding.UTF8.GetBytes(answer);
				s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
				s.Write(body);
				c.Close();
			}
		}) { IsBackground = true }.Start();
		// Port 0 let the system choose a free port, read back here for the URL.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		try {
			answer = "BAN";
			// A bare "BAN" body gives BAN and a maintenance_flag of 1 gives MAINTENANCE.
			Assert.Equal(HttpConnector.State.BAN, Call(http.getUserStamina("1")));
			answer = "{\"maintenance_flag\":1}";
			Assert.Equal(HttpConnector.State.MAINTENANCE, Call(http.setGameOver("1")));
			answer = null;
			// With no answer and a 1 s limit the call ends in TIMEOUT.
			Assert.Equal(HttpConnector.State.TIMEOUT, Call(http.getServerTime(), 1f));
		} finally {
			listener.Stop();
		}
	}

	[Fact]
	public void TimeSplitJsonValueRandomStringsMd5AndEncryption()
	{
		// 75.5 s splits into 1 minute, 15 seconds and 50 hundredths.
		Assert.Equal(new[] { 1, 15, 50 }, http.getDivideTime(75.5f));
		Assert.Equal(new[] { 0, 0, 0 }, http.getDivideTime(0f));
		Assert.Equal("3", http.getJsonParam("{\"befor_stamina\":3}", "befor_stamina"));
		// String values come back without their quotes.
		Assert.Equal("abc", http.getJsonParam("{\"a\":\"abc\",\"b\":1}", "a"));

		// The first argument is each string's length and the second how many strings to make.
		Queue<string> q = http.strRand(5, 3);
		Assert.Equal(3, q.Count);
		Assert.All(q, s => Assert.Matches("^[0-9a-zA-Z]{5}$", s));
		// The hash comes back as 32 lowercase hex characters.
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", http.calcMd5("abc"));

		// The key is the MD5 of the minute's Unix seconds and the salt; the seconds are dropped.
		string sent = http.EncryptRJ128("2026-12-13 10:20:30", "", " 123 ");
		// The minute's seconds are taken from local time converted to UTC.
		double seconds = (DateTime.Parse("2026-12-13 10:20:00").ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		using Aes aes = Aes.Create();
		// The 32 hex characters of the MD5 make a 32-byte key, so this is AES-256.
		aes.Key = Encoding.ASCII.GetBytes(http.calcMd5(seconds + "YOUR_KEY_SALT"));
		// The ciphertext is Base64 of AES in ECB mode with PKCS7 padding; the spaces around " 123
		// " are dropped before encryption.
		Assert.Equal("123", Encoding.ASCII.GetString(aes.DecryptEcb(Convert.FromBase64String(sent), PaddingMode.PKCS7)));
	}
}
