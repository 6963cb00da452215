// Stand-in of the game's REST server (not rebuilt): a small program on the framework's own web server
// (Kestrel, minimal APIs), bound to 127.0.0.1, state in memory, answering each route src/Server.cs calls.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public static class Program
	{
		/// <summary>Starts on QUIZ_SERVER_URL (default http://127.0.0.1:5080) and runs until stopped.</summary>
		public static void Main(string[] args)
		{
			string url = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("QUIZ_SERVER_URL");
			if (string.IsNullOrWhiteSpace(url)) url = "http://127.0.0.1:5080";
			using GameServerApp app = GameServerApp.Start(url);
			Console.WriteLine("Game server stand-in listening on " + app.Url + " (Ctrl+C stops it)");
			ManualResetEventSlim stop = new ManualResetEventSlim();
			using PosixSignalRegistration sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
			using PosixSignalRegistration sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
			stop.Wait();
		}
	}

	/// <summary>One running instance with its own fresh in-memory state.</summary>
	public sealed class GameServerApp : IDisposable
	{
		WebApplication app;
		public string Url { get; private set; }
		public Store Store { get; private set; }

		/// <summary>Ends the running championship now, so the next GetChampionships reports it once.</summary>
		public void EndChampionship() { Store.EndChampionship(); }

		public static GameServerApp Start(string url = "http://127.0.0.1:0")
		{
			Uri uri = new Uri(url);
			GameServerApp self = new GameServerApp();
			self.Store = new Store(Catalogue.Load());
			WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions
			{
				ApplicationName = typeof(GameServerApp).Assembly.GetName().Name,
				ContentRootPath = AppContext.BaseDirectory,
				Args = new string[0]
			});
			builder.Logging.AddConsole().SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.UseKestrelCore().ConfigureKestrel(o => o.Listen(IPAddress.Loopback, uri.Port));
			builder.Services.AddRoutingCore();
			WebApplication app = builder.Build();
			app.UseRouting();
			Routes.Map(app, self.Store);
			app.StartAsync().GetAwaiter().GetResult();
			IServerAddressesFeature addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
			string bound = addresses != null ? addresses.Addresses.FirstOrDefault() : null;
			self.Url = (bound ?? ("http://127.0.0.1:" + uri.Port)).Replace("[::1]", "127.0.0.1").TrimEnd('/');
			self.app = app;
			return self;
		}

		public void Dispose()
		{
			if (app == null) return;
			WebApplication a = app;
			app = null;
			a.StopAsync().GetAwaiter().GetResult();
			((IDisposable)a).Dispose();
		}
	}

	/// <summary>The route table; every answer is JSON, errors {"errors":[...]}.</summary>
	static class Routes
	{
		static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		static string Base(HttpContext c) { return c.Request.Scheme + "://" + c.Request.Host.Value; }

		static async Task<JsonElement> Body(HttpContext c)
		{
			using StreamReader r = new StreamReader(c.Request.Body, Encoding.UTF8);
			string text = await r.ReadToEndAsync();
			if (string.IsNullOrWhiteSpace(text)) return JsonDocument.Parse("{}").RootElement;
			try { return JsonDocument.Parse(text).RootElement.Clone(); }
			catch (JsonException) { return JsonDocument.Parse("{}").RootElement; }
		}

		static Task Send(HttpContext c, Answer a)
		{
			c.Response.StatusCode = a.Status;
			c.Response.ContentType = "application/json; charset=utf-8";
			return c.Response.WriteAsync(JsonSerializer.Serialize(a.Body, json));
		}

		static Task Page(HttpContext c, string title, string text)
		{
			c.Response.ContentType = "text/html; charset=utf-8";
			string body = WebUtility.HtmlEncode(text ?? "").Replace("\n", "<br>\n");
			return c.Response.WriteAsync("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head><body><h1>"
				+ WebUtility.HtmlEncode(title) + "</h1><p>" + body + "</p></body></html>");
		}

		/// <summary>Open route: the body is passed on.</summary>
		static void Open(WebApplication app, string method, string path, Func<HttpContext, JsonElement, Answer> handle)
		{
			app.MapMethods(path, new[] { method }, async (HttpContext c) => { JsonElement b = await Body(c); await Send(c, handle(c, b)); });
		}

		/// <summary>Signed-in route: 401 without a known auth_token.</summary>
		static void Auth(WebApplication app, Store store, string method, string path, Func<HttpContext, Player, JsonElement, Answer> handle)
		{
			app.MapMethods(path, new[] { method }, async (HttpContext c) =>
			{
				JsonElement b = await Body(c);
				Player me = store.Authenticate(c.Request.Headers.Authorization.ToString());
				await Send(c, me == null ? Answer.Err(401, "Your session is not valid, please sign in again") : handle(c, me, b));
			});
		}

		static string Route(HttpContext c, string key) { object v = c.GetRouteValue(key); return v == null ? "" : v.ToString(); }
		static long RouteId(HttpContext c, string key) { long n; return long.TryParse(Route(c, key), out n) ? n : -1; }
		static string Query(HttpContext c, string key) { return c.Request.Query[key].ToString(); }
		static int QueryInt(HttpContext c, string key) { int n; return int.TryParse(Query(c, key), out n) ? n : 0; }

		public static void Map(WebApplication app, Store s)
		{
			// users
			Open(app, "POST", "/users", (c, b) => s.Register(b));
			Open(app, "POST", "/users/login", (c, b) => s.Login(b));
			Open(app, "POST", "/users/password", (c, b) => s.ResetPassword(b));
			Auth(app, s, "PUT", "/users/me", (c, me, b) => s.PutProfile(me, b));
			Auth(app, s, "PUT", "/users/me/facebook", (c, me, b) => s.LinkFacebook(me, b));
			Auth(app, s, "PUT", "/users/me/powerups", (c, me, b) => s.PutPowerups(me, b));
			Auth(app, s, "GET", "/users/me/trophies", (c, me, b) => s.Trophies(me));
			Auth(app, s, "GET", "/users/me/reports", (c, me, b) => s.Reports(me, Base(c)));
			Auth(app, s, "POST", "/users/facebook", (c, me, b) => s.PostFacebookUser(me, b));
			Auth(app, s, "GET", "/users/search", (c, me, b) => s.SearchByName(me, Query(c, "name")));
			Auth(app, s, "GET", "/users/best", (c, me, b) => s.SearchBest(me));
			Auth(app, s, "GET", "/users/{id}", (c, me, b) => s.SearchById(me, Route(c, "id")));
			// friends, chat, ranking
			Auth(app, s, "GET", "/friends", (c, me, b) => s.Friends(me));
			Auth(app, s, "POST", "/friends", (c, me, b) => s.Follow(me, b));
			Auth(app, s, "DELETE", "/friends/{id}", (c, me, b) => s.Unfollow(me, RouteId(c, "id")));
			Auth(app, s, "GET", "/classmates", (c, me, b) => s.ClassMates(me));
			Auth(app, s, "GET", "/chats/{id}", (c, me, b) => s.ChatMessages(me, Route(c, "id")));
			Auth(app, s, "POST", "/chats/{id}", (c, me, b) => s.PostChat(me, Route(c, "id"), b));
			Auth(app, s, "GET", "/rankings/{kind}", (c, me, b) => s.Ranking(me, Route(c, "kind"), Query(c, "period")));
			// matches
			Auth(app, s, "GET", "/championships", (c, me, b) => s.Championships(me, Base(c)));
			Auth(app, s, "GET", "/tournaments", (c, me, b) => s.Tournaments(me));
			Auth(app, s, "DELETE", "/tournaments/{id}", (c, me, b) => s.DeleteTournament(me, RouteId(c, "id")));
			Auth(app, s, "GET", "/challenges", (c, me, b) => s.GetChallenges(me, Query(c, "ids"), Base(c)));
			Auth(app, s, "POST", "/challenges", (c, me, b) => s.PostChallenge(me, b, Base(c)));
			Auth(app, s, "PUT", "/challenges/{id}", (c, me, b) => s.PutChallenge(me, RouteId(c, "id"), b, Base(c)));
			Auth(app, s, "POST", "/challenges/{id}/poke", (c, me, b) => s.Poke(me, RouteId(c, "id")));
			Auth(app, s, "GET", "/academic_challenges", (c, me, b) => s.AcademicChallenges(me, Base(c)));
			Auth(app, s, "PUT", "/academic_challenges/{id}", (c, me, b) => s.PutAcademicChallenge(me, RouteId(c, "id"), b));
			Auth(app, s, "GET", "/questions", (c, me, b) => s.Questions(QueryInt(c, "level"), QueryInt(c, "theme"), QueryInt(c, "skill"), Base(c)));
			Auth(app, s, "GET", "/questions/level_test", (c, me, b) => s.LevelTest(Base(c)));
			// shop
			Auth(app, s, "GET", "/shop/items", (c, me, b) => s.ShopItems(me));
			Auth(app, s, "POST", "/shop/purchases", (c, me, b) => s.Purchase(me, b));
			// pages and media on this server
			app.MapGet("/legal", (HttpContext c) => Page(c, "Terms and privacy",
				"This is the stand-in of the game's server, used for development and tests.\nNo personal data leaves this machine; everything is kept in memory and lost when the server stops."));
			app.MapGet("/promotion", (HttpContext c) => Page(c, "Pro championship", "The pro championship promotion of the game's server stand-in."));
			app.MapGet("/reports/{user}/{n}", (HttpContext c) =>
			{
				int n;
				string text = int.TryParse(Route(c, "n"), out n) ? s.ReportPage(RouteId(c, "user"), n) : null;
				if (text == null) { c.Response.StatusCode = 404; return Page(c, "Report not found", ""); }
				return Page(c, "Weekly report", text);
			});
			app.MapGet("/media/{file}", (HttpContext c) =>
			{
				string file = Route(c, "file").ToLowerInvariant();
				byte[] bytes = file.EndsWith(".wav") ? Media.SilentWav() : Media.BlankPng();
				c.Response.ContentType = file.EndsWith(".wav") ? "audio/wav" : "image/png";
				return c.Response.Body.WriteAsync(bytes, 0, bytes.Length);
			});
			app.MapFallback((HttpContext c) => Send(c, Answer.Err(404, "No route " + c.Request.Method + " " + c.Request.Path)));
		}
	}
}
