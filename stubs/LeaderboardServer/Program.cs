// Stand-in of the game's leaderboard web server (the PHP pages that Leaderboard.cs calls:
// Register.php, UploadScore.php, GetMean.php). The game asks for absolute URLs on the real host
// through an HTTP proxy pointing here; Kestrel accepts those proxy-form request targets and routes
// on their path. Data is kept in memory while the server runs.
using System.Globalization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace LeaderboardServer
{
	public static class Server
	{
		private static readonly object sLock = new object();
		private static HashSet<string> sDevices = new HashSet<string>();
		private static Dictionary<string, List<int>> sScores = new Dictionary<string, List<int>>();
		private static Dictionary<string, int> sLatest = new Dictionary<string, int>();

		public static void Main(string[] args)
		{
			string url = "http://127.0.0.1:5080";
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--urls")
					url = args[i + 1];
			}
			WebApplication app = Start(url);
			Console.WriteLine("Leaderboard server listening on " + Address(app));
			app.WaitForShutdown();
		}

		/// <summary>
		/// Builds the app bound to the url, starts it and returns it. The store is emptied first.
		/// With port 0, Address(app) gives the real port.
		/// </summary>
		public static WebApplication Start(string url)
		{
			lock (sLock)
			{
				sDevices = new HashSet<string>();
				sScores = new Dictionary<string, List<int>>();
				sLatest = new Dictionary<string, int>();
			}

			WebApplicationBuilder builder = WebApplication.CreateBuilder();
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.UseUrls(url);
			WebApplication app = builder.Build();
			app.MapGet("/PHP/Register.php", Register);
			app.MapGet("/PHP/UploadScore.php", UploadScore);
			app.MapGet("/PHP/GetMean.php", GetMean);
			app.StartAsync().Wait();
			return app;
		}

		/// <summary>
		/// The bound address of a started app, e.g. "http://127.0.0.1:54321".
		/// </summary>
		public static string Address(WebApplication app)
		{
			return app.Urls.First();
		}

		/// <summary>
		/// A copy of all scores stored under the table, in upload order.
		/// </summary>
		public static IReadOnlyList<int> Scores(string table)
		{
			lock (sLock)
			{
				List<int> scores;
				if (sScores.TryGetValue(table, out scores))
					return scores.ToArray();
				return new int[0];
			}
		}

		private static string Register(string deviceid)
		{
			lock (sLock)
				sDevices.Add(deviceid ?? "");
			return "Registered";
		}

		private static IResult UploadScore(string deviceid, string table, string score)
		{
			int value;
			if (table == null || !int.TryParse(score, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				return Results.Text("Bad score", statusCode: 400);
			lock (sLock)
			{
				List<int> scores;
				if (!sScores.TryGetValue(table, out scores))
				{
					scores = new List<int>();
					sScores[table] = scores;
				}
				scores.Add(value);
				sLatest[table + "\n" + (deviceid ?? "")] = value;
			}
			return Results.Text("Score uploaded");
		}

		private static IResult GetMean(string deviceid, string table)
		{
			double mean = 0, stddev = 0, min = 0, max = 0, you = 0;
			lock (sLock)
			{
				List<int> scores;
				if (table != null && sScores.TryGetValue(table, out scores) && scores.Count > 0)
				{
					mean = scores.Average();
					double sum = 0;
					foreach (int s in scores)
						sum += (s - mean) * (s - mean);
					stddev = Math.Sqrt(sum / scores.Count);
					min = scores.Min();
					max = scores.Max();
				}
				int latest;
				if (sLatest.TryGetValue(table + "\n" + (deviceid ?? ""), out latest))
					you = latest;
			}
			var line = new { mean = mean, stddev = stddev, min = min, max = max, you = you };
			return Results.Json(new[] { line });
		}
	}
}
