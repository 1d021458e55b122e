/*
 * Drives the game through World and the DeviceManager singleton to check what a connected
 * controller changes: the start-screen hints and HUD icons, the rider's top speed and drag by
 * intensity, and the boost on button 3. Race restarts the world and sets the device before
 * pressing Return, so the race begins with the controller already connected. It then waits for the
 * rider to reach Normal and hands back its rigidbody. Button holds a button for one step and
 * releases it for one step, so each call is one full press.
 */
using UnityEngine;
using Xunit;

public class ControllerTests
{
	private static DeviceManager Device { get { return DeviceManager.Instance; } }

	private static Rigidbody Race(int inIntensity)
	{
		World.Start();
		Device.SetConnected(true);
		Device.SetIntensity(inIntensity);
		World.Press(KeyCode.Return);
		// The test fails here if the countdown has not handed the rider control within RunUntil's
		// limit of 4.
		Assert.True(World.RunUntil(() => World.User.State == Biker.eState.Normal, 4));
		return World.User.rigidbody;
	}

	private static void Button(int inButton)
	{
		Device.SetButton(inButton, true);
		World.Steps(1);
		Device.SetButton(inButton, false);
		World.Steps(1);
	}

	[Fact]
	public void HintsAndHudIconsFollowTheController()
	{
		World.Start();
		PlatformVis	vis = FormStart.mInstance.GetComponentInChildren<PlatformVis>();
		Assert.Equal("ControllerHint", vis.GojiRoot.name);
		Assert.Equal("KeyboardHint", vis.OtherRoot.name);
		Assert.False(vis.GojiRoot.active);
		Assert.True(vis.OtherRoot.active);

		// The version is set before connecting, so the hint texture is chosen from it when the
		// controller appears.
		Device.SetVersion(2);
		Device.SetConnected(true);
		Assert.True(vis.GojiRoot.active);
		Assert.False(vis.OtherRoot.active);
		Assert.Equal("ControllerHintV2", vis.GojiRoot.renderer.material.mainTexture.name);

		Device.SetConnected(false);
		Assert.False(vis.GojiRoot.active);
		Assert.True(vis.OtherRoot.active);

		Device.SetVersion(1);
		Device.SetConnected(true);
		Assert.Equal("ControllerHintV1", vis.GojiRoot.renderer.material.mainTexture.name);

		World.Press(KeyCode.Return);
		PlatformVisList	list = FormGameHud.mInstance.GetComponentInChildren<PlatformVisList>();
		Assert.Equal("ControllerIcon", list.BGObj[0].name);
		Assert.Equal("KeyboardIcon", list.NonBGObj[0].name);
		Assert.True(list.BGObj[0].active);
		Assert.False(list.NonBGObj[0].active);

		Assert.True(World.RunUntil(() => FormGameHud.mInstance.FinishText.text != "", 40));
		// After R retries the race, the keyboard icon must stay hidden while the controller is
		// still connected.
		World.Press(KeyCode.R);
		Assert.False(list.NonBGObj[0].active);
	}

	[Fact]
	public void IntensitySetsTheTopSpeed()
	{
		// Indexed by intensity, so entry 0 is never read. For intensity 3 the speed must lie in
		// 22.2..22.55, a range that allows approaching the top speed from below but barely passing
		// it.
		float[]	top = { 0, 17.5f, 20, 22.5f, 25 };
		for (int i = 1; i <= 4; i++)
		{
			// Each pass starts a new race, so no speed carries over between intensities.
			Rigidbody	body = Race(i);
			World.Steps(250);
			Assert.InRange(body.velocity.magnitude, top[i] - 0.3f, top[i] + 0.05f);
		}
	}

	[Fact]
	public void IntensityZeroDragsWithoutAcceleration()
	{
		Rigidbody	body = Race(2);
		World.Steps(150);
		Device.SetIntensity(0);
		// One step is enough for the new intensity to set drag to 1. Setting intensity back to 2
		// must return drag to 0.
		World.Steps(1);
		Assert.Equal(1, body.drag);
		World.Steps(100);
		Assert.True(body.velocity.magnitude < 4);

		Device.SetIntensity(2);
		World.Steps(1);
		Assert.Equal(0, body.drag);
	}

	[Fact]
	public void Button3BoostsOnlyAtFullEnergy()
	{
		Rigidbody	body = Race(2);
		Assert.Equal(1, World.User.Energy);
		float	speed = body.velocity.x;
		Button(3);
		Assert.True(body.velocity.x >= speed + 5);
		// The third argument is a precision of one decimal place, so the boost must leave the
		// energy near empty.
		Assert.Equal(0, World.User.Energy, 1);

		speed = body.velocity.x;
		Button(3);
		// With the energy spent, a second press must give no gain.
		Assert.True(body.velocity.x <= speed);
	}
}
