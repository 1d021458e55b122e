using UnityEngine;
using Xunit;

public class ScrollbarTests
{
	// Content of the given height in a scroll area with 6 units of travel; a track from y 1 to -1.
	private static UIScrollbar Build(float inHeight)
	{
		Engine.Reset();
		GameObject	content = new GameObject("Content");
		content.transform.parent = new GameObject("List").transform;
		content.AddComponent<BoxCollider>().size = new Vector3(4, inHeight, 1);
		UITouch		touch = content.AddComponent<UITouch>();
		touch.BoundPosMax = new Vector3(0, 6, 0);
		touch.TouchCamera = new GameObject("Camera").AddComponent<Camera>();
		GameObject	thumb = new GameObject("Thumb");
		thumb.AddComponent<MeshRenderer>();
		UIScrollbar	bar = thumb.AddComponent<UIScrollbar>();
		bar.Touch = touch;
		bar.ScrollMaxY = new GameObject("Max").transform;
		bar.ScrollMaxY.position = new Vector3(3, 1, 0);
		bar.ScrollMinY = new GameObject("Min").transform;
		bar.ScrollMinY.position = new Vector3(3, -1, 0);
		return bar;
	}

	// Frames with the mouse at world y (76.8 pixels a unit from the screen centre); the top alpha.
	private static float Mouse(UIScrollbar inBar, float inY, bool inDown, int inFrames = 1)
	{
		float	alpha = 0;
		for (int i = 0; i < inFrames; i++)
		{
			Input.SetMouse(new Vector3(512, 384 + inY * 76.8f, 0), inDown);
			Engine.Step(0.02f);
			alpha = Mathf.Max(alpha, inBar.renderer.material.color.a);
		}
		return alpha;
	}

	[Fact]
	public void DragMovesThumbInProportionAndFadesItInThenOutAfterRelease()
	{
		UIScrollbar	bar = Build(8);
		for (int i = 0; i <= 5; i++)
			Mouse(bar, i * 0.3f, true);
		// The track of 2 shows a quarter of the content of 8; the content is at 1.5 of 6.
		float	offMax = 1 - 0.25f, offMin = -1 + 0.25f, r = 1.5f / 6;
		Assert.Equal(0.5f, bar.transform.localScale.y, 3);
		Assert.Equal(offMax - (offMax - offMin) * r, bar.transform.position.y, 3);

		Mouse(bar, 10, true, 15);
		Assert.Equal(offMin, bar.transform.position.y, 3);
		Assert.Equal(1, bar.renderer.material.color.a);

		Mouse(bar, 10, false, 15);
		Assert.Equal(0, bar.renderer.material.color.a);
		Assert.Equal(offMin, bar.transform.position.y, 3);
	}

	[Fact]
	public void TapWithoutMovementOrContentThatFitsLeavesThumbHidden()
	{
		UIScrollbar	bar = Build(8);
		Assert.Equal(0, Mouse(bar, 0, true, 10) + Mouse(bar, 0, false, 15));

		bar = Build(2);
		Assert.Equal(0, Mouse(bar, 0, true) + Mouse(bar, 2, true, 15) + Mouse(bar, 2, false, 15));
		Assert.Equal(2, bar.Touch.transform.position.y, 3);
	}
}
