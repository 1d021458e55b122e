using System.Reflection;
using LeaderboardServer;
using UnityEngine;
using Xunit;

public class LeaderboardTests
{
	private static Graph TheGraph()
	{
		return (Graph)typeof(Graph).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	}

	// Rides a race from its countdown to the finish (the key pressed once, late in the ride, so
	// that a boost gains only about a quarter of a second), then lets the rivals finish too;
	// returns the player's leaderboard time.
	private static int Race(KeyCode inKey)
	{
		Assert.True(World.RunUntil(() => World.User.State == Biker.eState.Normal, 4));
		World.Steps(380);
		World.Press(inKey);
		Assert.True(World.RunUntil(() => FormGameHud.mInstance.FinishText.text != "", 40));
		Assert.True(World.RunUntil(() => World.Rivals().All(r => r.State == Biker.eState.Finished), 40));
		return FormGameHud.mInstance.GetLeaderboardTime();
	}

	// Runs the body in a fresh scene whose requests go to a started leaderboard server stand-in.
	private static async Task WithServer(Action<Graph> inBody)
	{
		var app = Server.Start("http://127.0.0.1:0");
		try
		{
			World.Start(Server.Address(app));
			inBody(TheGraph());
		}
		finally
		{
			await app.StopAsync();
			await app.DisposeAsync();
		}
	}

	[Fact]
	public Task TwoRacesUploadOnlyThePlayersTimesAndTheGraphShowsThem()
	{
		return WithServer(graph =>
		{
			World.Press(KeyCode.Return);
			int		first = Race(KeyCode.None);
			Assert.True(World.RunUntil(() => graph.theYou.text == "You\n" + first, 600));
			Assert.Equal(new[] { first }, Server.Scores(Leaderboard.sLeaderboardMoto));
			Assert.Equal("Low\n" + first, graph.theLow.text);
			Assert.Equal("High\n" + first, graph.theHigh.text);
			Assert.Equal(0, graph.theLineForTheGraph.positionCount);
			Assert.Equal(0, graph.theLineYou.positionCount);

			World.Press(KeyCode.R);
			int		second = Race(KeyCode.UpArrow);
			Assert.NotEqual(first, second);
			Assert.True(World.RunUntil(() => graph.theLineForTheGraph.positionCount > 0, 600));
			Assert.Equal(new[] { first, second }, Server.Scores(Leaderboard.sLeaderboardMoto));
			Assert.Equal("Low\n" + Math.Min(first, second), graph.theLow.text);
			Assert.Equal("High\n" + Math.Max(first, second), graph.theHigh.text);
			Assert.Equal("You\n" + second, graph.theYou.text);
			Assert.Equal(2, graph.theLineYou.positionCount);
		});
	}

	// Times 7 ms apart: the curve is drawn all the same, and the High line ends right of Low.
	[Fact]
	public Task CloseTimesStillDrawTheCurve()
	{
		return WithServer(graph =>
		{
			Leaderboard.UploadScore(Leaderboard.sLeaderboardMoto, 8635, null, null);
			Leaderboard.UploadScore(Leaderboard.sLeaderboardMoto, 8642, null, null);
			Assert.True(World.RunUntil(() => Server.Scores(Leaderboard.sLeaderboardMoto).Count == 2, 600));
			Graph.Show(Leaderboard.sLeaderboardMoto);
			Assert.True(World.RunUntil(() => graph.theLineForTheGraph.positionCount > 0, 600));
			Assert.True(graph.theLineHigh.GetPosition(1).x > graph.theLineLow.GetPosition(1).x);
		});
	}

	[Fact]
	public void FailedUploadLeavesTheGraphEmpty()
	{
		World.Start();
		Graph		graph = TheGraph();
		World.Press(KeyCode.Return);
		Race(KeyCode.None);
		Assert.False(World.RunUntil(() => graph.theLow.text != "" || graph.theYou.text != "", 30));
		Assert.Equal(0, graph.theLineForTheGraph.positionCount);
	}
}
