/*
 * Plays one whole race through the menus. Return starts the countdown with three rivals in places
 * 0 to 2, colored Red, Green and Yellow by place, and waits for lap and finish texts. After the
 * finish the attract camera plays and the user is driven by AI. R retries level 0 under user
 * control. Return after a finish must load level 1 with its skybox and a track whose farthest
 * hurdle is at 180.
 */
using UnityEngine;
using Xunit;

public class RaceTests
{
	[Fact]
	public void RaceFromStartScreenToFinishThenRetryAndNextLevel()
	{
		World.Start();
		World.Press(KeyCode.Return);

		Biker[]		rivals = World.Rivals();
		Assert.Equal(new[] { 0, 1, 2 }, rivals.Select(r => r.RacePlace).OrderBy(p => p));
		Assert.Equal(new[] { Biker.eColor.Red, Biker.eColor.Green, Biker.eColor.Yellow }, rivals.OrderBy(r => r.RacePlace).Select(r => r.BikeColor));
		Assert.Equal("3", FormGame321.mInstance.CountText.text);
		Assert.True(World.RunUntil(() => World.User.State == Biker.eState.Normal, 3.5f));

		Assert.True(World.RunUntil(() => FormGameHud.mInstance.LapText.text != "", 30));
		Assert.True(World.RunUntil(() => FormGameHud.mInstance.FinishText.text != "", 30));
		Assert.True(FormGameHud.mInstance.GetTime() > 0);
		Assert.True(AttractCam.mInstance.IsPlaying);
		Assert.Equal(Biker.eInput.AI, World.User.BikerInput);

		World.Press(KeyCode.R);
		Assert.False(AttractCam.mInstance.IsPlaying);
		Assert.Equal(Biker.eInput.User, World.User.BikerInput);
		Assert.Equal(0, Level.mInstance.nLevel);
		Assert.True(World.RunUntil(() => FormGameHud.mInstance.FinishText.text != "", 40));

		World.Press(KeyCode.Return);
		Assert.Equal(1, Level.mInstance.nLevel);
		Assert.Same(Level.mInstance.Skyboxes[1], RenderSettings.skybox);
		Assert.Equal(180, Level.mInstance.HurdlesRoot.GetComponentsInChildren<Hurdle>().Max(h => h.transform.position.x));
	}
}
