using UnityEngine;

/// <summary>
/// Scroll area: a press on its collider drags it along y with the mouse, its offset from its
/// parent kept between BoundPosMin.y and BoundPosMax.y.
/// </summary>
public class UITouch : MonoBehaviour
{
	public Vector3		BoundPosMin;
	public Vector3		BoundPosMax;
	public Camera		TouchCamera;

	private bool		mIsTouching;
	private float		mTouchOffsetY;

	/// <summary>
	/// This transform while the mouse button stays held after a press on the collider, else null.
	/// </summary>
	public Transform GetTouchTransform()
	{
		return (mIsTouching && Input.GetMouseButton(0)) ? transform : null;
	}

	private void Update()
	{
		Vector3		mousePos = TouchCamera.ScreenToWorldPoint(Input.mousePosition);
		if (Input.GetMouseButtonDown(0))
		{
			Bounds		bounds = collider.bounds;
			if (mousePos.x >= bounds.min.x && mousePos.x <= bounds.max.x &&
				mousePos.y >= bounds.min.y && mousePos.y <= bounds.max.y)
			{
				mIsTouching = true;
				mTouchOffsetY = transform.position.y - mousePos.y;
			}
		}

		if (mIsTouching && Input.GetMouseButton(0))
		{
			float		parentY = transform.parent ? transform.parent.position.y : 0;
			Vector3		pos = transform.position;
			pos.y = parentY + Mathf.Clamp(mousePos.y + mTouchOffsetY - parentY, BoundPosMin.y, BoundPosMax.y);
			transform.position = pos;
		}
		else
		{
			mIsTouching = false;
		}
	}
}
