// Example of the scrollbar control pair: a scroll area (UITouch) whose content is 8 units tall
// over a track of 2, so the thumb (UIScrollbar) is a quarter of the track long. The stand-in
// mouse drags the content up 3 of its 6 units of travel: the thumb fades in and moves from
// ScrollMaxY halfway toward ScrollMinY; after the release it fades out. A tap without movement
// then leaves it hidden. Each frame prints the thumb's y, its y scale and its alpha.
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Engine.Reset();
		Camera		camera = new GameObject("Camera").AddComponent<Camera>();
		GameObject	list = new GameObject("List");
		GameObject	content = new GameObject("Content");
		content.transform.parent = list.transform;
		content.AddComponent<BoxCollider>().size = new Vector3(4, 8, 1);
		UITouch		touch = content.AddComponent<UITouch>();
		touch.BoundPosMax = new Vector3(0, 6, 0);
		touch.TouchCamera = camera;

		GameObject	thumb = new GameObject("Thumb");
		thumb.AddComponent<MeshRenderer>();
		UIScrollbar	bar = thumb.AddComponent<UIScrollbar>();
		bar.Touch = touch;
		bar.ScrollMaxY = new GameObject("ScrollMaxY").transform;
		bar.ScrollMaxY.position = new Vector3(3, 1, 0);
		bar.ScrollMinY = new GameObject("ScrollMinY").transform;
		bar.ScrollMinY.position = new Vector3(3, -1, 0);

		// Screen centre (512, 384) is the world origin; 76.8 pixels make one unit.
		// Drag for 18 frames (moving in the first 10), release, then tap for 3 frames at frame 32.
		for (int frame = 0; frame < 38; frame++)
		{
			bool	tap = frame >= 32 && frame < 35;
			float	drag = Mathf.Min(frame, 10) * 0.3f * 76.8f;
			Input.SetMouse(new Vector3(512, 384 + drag, 0), frame < 18 || tap);
			Engine.Step(0.02f);
			Console.WriteLine("frame {0,2} {1,-8} content y {2:0.00}  thumb y {3,5:0.00;-0.00;0.00}  scale y {4:0.00}  alpha {5:0.00}",
				frame, frame < 18 ? "drag" : tap ? "tap" : "up", content.transform.position.y, thumb.transform.position.y,
				thumb.transform.localScale.y, thumb.renderer.material.color.a);
		}
	}
}
