/*
 * Tests outrun mode, started with O from the start screen. One test plays a whole chase through a
 * level wrap, the capture and a retry. The others set the police biker's x against the player,
 * pinned at 0, and check its top speed, its drag and when it is replaced.
 */
using UnityEngine;
using Xunit;

public class OutrunTests
{
	/// <summary>
	/// Read afresh each time because the level can swap in a new police biker.
	/// </summary>
	private static Biker Police { get { return Level.mInstance.PoliceBiker; } }

	/// <summary>
	/// Puts the police at x in its lane, still, and runs one frame; the player is pinned at 0 by
	/// the countdown.
	/// </summary>
	private static void PlacePolice(float inX)
	{
		Biker	p = Police;
		p.rigidbody.velocity = Vector3.zero;
		p.rigidbody.position = p.transform.position = new Vector3(inX, 0, -2);
		World.Steps(1);
	}

	[Fact]
	public void OutrunFromStartScreenWrapsThenPoliceCatchesThenRetry()
	{
		World.Start();
		World.Press(KeyCode.O);
		Biker	u = World.User;
		Biker	p = Police;
		Assert.True(World.RunUntil(() => u.State == Biker.eState.Normal, 3.5f));

		// The police has passed the pinned player during the countdown and slows ahead in the
		// player's lane: change lane just before reaching it.
		Assert.True(World.RunUntil(() => p.Pos.x - u.Pos.x < 3, 5));
		World.Press(KeyCode.A);
		float	gap = 0;
		Assert.True(World.RunUntil(() =>
		{
			if (Level.mInstance.nLevel > 0)
				return true;
			gap = p.Pos.x - u.Pos.x;
			return false;
		}, 10));
		Assert.Equal(1, Level.mInstance.nLevel);
		Assert.Same(p, Police);
		Assert.True(p);
		Assert.True(u.Pos.x < -90);
		Assert.Equal(gap, p.Pos.x - u.Pos.x, 1);
		Assert.Equal(Biker.eState.Normal, u.State);

		Assert.True(World.RunUntil(FormPostgameOutrun.GetVisible, 60));
		Assert.Equal(Biker.eState.Stop, u.State);
		Assert.Equal(Biker.eState.Stop, p.State);
		Assert.StartsWith("Busted! " + Level.mInstance.nLevel + " segments", FormPostgameOutrun.mInstance.ResultText.text);

		World.Press(KeyCode.R);
		Assert.False(FormPostgameOutrun.GetVisible());
		Assert.Equal(0, Level.mInstance.nLevel);
		// Unity's bool conversion turns false once the object is destroyed, so retry destroyed the
		// old police and made a new one.
		Assert.False(p);
		Assert.True(Police);
		Assert.Equal(Biker.eState.PreRace, u.State);
		Assert.Equal(0, u.Pos.x);
		Assert.True(World.RunUntil(() => u.State == Biker.eState.Normal, 3.5f));
	}

	[Fact]
	public void ChaserSpeedsUpBehindAndDragsAhead()
	{
		World.Start();
		World.Press(KeyCode.O);
		Biker	p = Police;

		PlacePolice(-11);
		// At x -11 this is 20 * (1 + 10 * 0.05) = 30.
		Assert.Equal(20 * (1 + (-1 - p.Pos.x) * 0.05f), p.NormalMaxSpeed, 3);
		Assert.Equal(0, p.rigidbody.drag);

		PlacePolice(-49);
		Assert.Same(p, Police);
		// The formula would give 68 at x -49, so 40 shows a cap.
		Assert.Equal(40, p.NormalMaxSpeed);

		PlacePolice(8);
		Assert.Equal(20, p.NormalMaxSpeed);
		// At about x 8 the expected drag is (8 - 3) * 0.2 = 1.
		Assert.Equal((p.Pos.x - 3) * 0.2f, p.rigidbody.drag, 3);
	}

	[Fact]
	public void PoliceLeftFiftyBehindIsReplaced()
	{
		World.Start();
		World.Press(KeyCode.O);
		Biker	p = Police;

		PlacePolice(-51);
		Assert.False(p);
		Assert.NotSame(p, Police);
		// A police biker more than 50 behind is destroyed and respawned at x -15.
		Assert.Equal(-15, Police.Pos.x);
	}
}
