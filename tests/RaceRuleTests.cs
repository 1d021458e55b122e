/*
 * Checks race rules by building each situation directly rather than by playing. Trigger pads are
 * named after the effect they should have. A wall made solid lets the physics stop the rider.
 * Rivals are placed around the user, and a hurdle stream is hand-written. Ride starts a race and
 * waits until the user has control. Private reaches into fields and methods the game does not
 * expose. Pad builds a trigger box whose name alone decides what the game does with it.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class RaceRuleTests
{
	static Biker Ride()
	{
		World.Start();
		World.Press(KeyCode.Return);
		Assert.True(World.RunUntil(() => World.User.State == Biker.eState.Normal, 3.5f));
		return World.User;
	}

	// A private field's value, or else the private method's result.
	static object Private(object inObject, string inName, params object[] inArguments)
	{
		const BindingFlags F = BindingFlags.NonPublic | BindingFlags.Instance;
		FieldInfo f = inObject.GetType().GetField(inName, F);
		// The field is looked up first, so a field shadows a method of the same name, and the
		// arguments are used only for the method call.
		return f != null ? f.GetValue(inObject) : inObject.GetType().GetMethod(inName, F).Invoke(inObject, inArguments);
	}

	// A trigger box on the user's lane (z = 0), w wide around x.
	static BoxCollider Pad(string n, float x, float w)
	{
		BoxCollider c = new GameObject(n).AddComponent<BoxCollider>();
		c.isTrigger = true;
		c.transform.position = new Vector3(x, 0, 0);
		// The box is 1 deep on z, so it covers only the lane at z = 0 and misses the lanes at 2
		// and -2.
		c.size = new Vector3(w, 20, 1);
		return c;
	}

	[Fact]
	public void PadsSetVelocityAndOverlappingSlowZonesKeepDrag()
	{
		Biker user = Ride();
		Rigidbody body = user.rigidbody;
		// Each pad is sent OnTriggerEnter directly and sits at x = -500, so the physics never
		// touches it. Its name must set the velocity from the first vector to the second. The Jump
		// and Bounce cases where both vectors are equal check that the pad leaves that velocity
		// alone.
		foreach (var (pad, from, to) in new[] {
			("Jump", new Vector3(5, 2), new Vector3(15, 15)), ("Jump", new Vector3(20, 17), new Vector3(20, 17)),
			("Bounce", new Vector3(10, 3), new Vector3(10, 3)), ("Bounce", new Vector3(10, -3), new Vector3(15, 10)),
			("Speed", new Vector3(10, 5), new Vector3(24, 0)), ("Speed", new Vector3(22, 5), new Vector3(27, 0)) })
		{
			body.velocity = from;
			user.SendMessage("OnTriggerEnter", Pad(pad, -500, 1));
			Assert.Equal(to, body.velocity);
		}

		// Through the physics: zones x..x+6 and x+4..x+10; the bike is 1.6 long.
		float x = user.Pos.x + 5;
		// The two zones overlap, so leaving the first while still inside the second must not reset
		// drag. Drag may drop to 0 only once the bike is clear of both.
		Pad("Slow", x + 3, 6);
		Pad("Slow", x + 7, 6);
		Assert.True(World.RunUntil(() => body.drag == 5, 2));
		Assert.True(World.RunUntil(() => user.Pos.x > x + 7, 5));
		Assert.Equal(5, body.drag);
		Assert.True(World.RunUntil(() => body.drag == 0, 5));
		Assert.True(user.Pos.x > x + 10.7f);
	}

	[Fact]
	public void LaneChangesStopAtTheOuterLanes()
	{
		Biker user = Ride();
		float z = 0;
		foreach (var (k, to) in new[] { (KeyCode.A, 2f), (KeyCode.A, 2f), (KeyCode.Z, 0f), (KeyCode.Z, -2f), (KeyCode.Z, -2f), (KeyCode.A, 0f) })
		{
			World.Press(k);
			// A tween exists only when the lane actually changes, so A at z = 2 and Z at z = -2
			// start none. Eight steps must finish any move to three decimals.
			Assert.Equal(to != z, user.GetComponent<iTween>() != null);
			World.Steps(8);
			Assert.Equal(z = to, user.Pos.z, 3);
		}
	}

	[Fact]
	public void BoostOnlyAtFullEnergyAndRefillFollowsIntensity()
	{
		Biker user = Ride();
		Rigidbody body = user.rigidbody;
		DeviceManager.Instance.SetConnected(true);
		Assert.Equal(1, user.Energy);
		float v = body.velocity.x;
		World.Press(KeyCode.UpArrow);
		// At full energy a press must add more than 4.5 and empty the energy. The second press
		// must add under 0.5, while the energy keeps refilling.
		Assert.True(body.velocity.x > v + 4.5f && user.Energy < 0.02f);
		float e = user.Energy;
		v = body.velocity.x;
		World.Press(KeyCode.UpArrow);
		Assert.True(body.velocity.x < v + 0.5f && user.Energy > e);
		foreach (int i in new[] { 2, 3, 1, 0 })
		{
			DeviceManager.Instance.SetIntensity(i);
			e = user.Energy;
			World.Steps(50);
			// Fifty steps must add 0.15 per intensity level: 0.3, 0.45, 0.15 and 0, which is 0.9
			// in all. This keeps the near-empty energy below the full value of 1.
			Assert.Equal(e + 0.15f * i, user.Energy, 3);
		}
	}

	[Fact]
	public void HeadOnHitAbove18ExplodesAndComesBack12Ahead()
	{
		foreach (float v in new[] { 15f, 25f })
		{
			Biker user = Ride();
			float w = user.Pos.x + 3;
			// Turning the pad solid makes it a still collider, so the physics pushes the rider
			// back and zeroes its x velocity, which the next line waits for.
			Pad("Wall", w, 1).isTrigger = false;
			user.rigidbody.velocity = new Vector3(v, 0);
			Assert.True(World.RunUntil(() => user.rigidbody.velocity.x == 0, 1));
			float x = user.rigidbody.position.x;
			// The threshold is 18: 25 must explode without sparks, and 15 must only spark.
			Assert.Equal(v > 18, user.State == Biker.eState.Explode);
			Assert.Equal(v > 18, user.FxExplode.isPlaying);
			Assert.Equal(v < 18, user.GetComponentsInChildren<ParticleSystem>().Single(p => p.name.StartsWith("FxHitSparks")).isPlaying);
			Assert.True(World.RunUntil(() => user.State == Biker.eState.Normal, 1.1f));
			if (v > 18)
				Assert.Equal(x + 12, user.rigidbody.position.x, 3);
			World.Steps(50);
			Assert.Equal(v > 18, user.Pos.x > w);
		}
	}

	[Fact]
	public void RubberBandScalesRivalSpeedWithinBounds()
	{
		Biker user = Ride();
		Level.mInstance.nLevel = 1;
		foreach (Biker r in World.Rivals())
			foreach (var (d, f, done) in new[] { (30f, 1.3f, false), (-50f, 0.75f, false), (100f, 1.75f, false), (100f, 1f, true) })
			{
				user.bFinishFlag = done;
				// Each rival is placed d behind a point that lies 17 further ahead for each race
				// place. The expected factors are 1.3, 0.75 and 1.75 for d of 30, -50 and 100, and
				// 1 once the user's finish flag is set. BoostMaxSpeed must be 24 times the same
				// factor.
				r.transform.position = new Vector3(user.Pos.x + 15 + 17 * (1 + r.RacePlace) - d, 0, r.Pos.z);
				r.SendMessage("UpdateInputAI");
				Assert.Equal((float)Private(r, "fSavedNormalMaxSpeed") * f, r.NormalMaxSpeed, 3);
				Assert.Equal(24 * f, r.BoostMaxSpeed, 3);
			}
	}

	[Fact]
	public void UnknownHurdleIsSkippedAndSpawnsKeepClearOfHurdles()
	{
		World.Start();
		Level level = Level.mInstance;
		Transform root = level.HurdlesRoot;
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		// The first record has an unknown type, 99, followed by its 4-byte x. Load must read all 8
		// bytes but create nothing, so the HurdleA record after it still loads at 100.
		writer.Write(99);
		writer.Write(50f);
		writer.Write((int)Hurdle.eType.HurdleA);
		writer.Write(100f);
		stream.Position = 0;
		BinaryReader reader = new BinaryReader(stream);
		Assert.Empty(root.GetComponentsInChildren<Hurdle>());
		Hurdle.Load(reader, root);
		Assert.Equal(8, stream.Position);
		Assert.Empty(root.GetComponentsInChildren<Hurdle>());
		Hurdle.Load(reader, root);
		Assert.Equal(100, root.GetComponentsInChildren<Hurdle>().Single().transform.position.x);

		// Its renderer spans 99..101.
		float c = level.MainCamera.transform.position.x;
		// Points 0.45 outside the renderer's span must be refused and points 0.55 outside allowed.
		// Positions are passed relative to the camera's x.
		foreach (var (x, ok) in new[] { (98.45f, true), (98.55f, false), (101.45f, false), (101.55f, true) })
			Assert.Equal(ok, (bool)Private(level, "SpawnBiker", x - c));
	}

	[Fact]
	public void EachLevelTintsItsOwnPipeMaterial()
	{
		World.Start();
		Level level = Level.mInstance;
		for (int n = 0; n < 10; n++)
		{
			// Levels 8 and 9 reuse scenes 0 and 1 through LoadSegment. The tint comes from Pipes
			// by n modulo its length.
			Material m = ((GameObject)Resources.Load("Scenes/Scene" + n % 8)).GetComponentInChildren<Renderer>().sharedMaterials[0];
			level.nLevel = n;
			if (n < 8)
				level.LoadLevel(n);
			else
				level.LoadSegment(n);
			World.Steps(1);
			Material p = ((GameObject)Private(level, "mSceneRoot")).GetComponentInChildren<PipeColor>().Pipes.sharedMaterials[0];
			Assert.Equal(level.Pipes[n % level.Pipes.Length], p.color);
			// The tinted material must be a separate instance, and the prefab's shared material
			// must stay white across levels.
			Assert.NotSame(m, p);
			Assert.Equal(Color.white, m.color);
		}
	}
}
