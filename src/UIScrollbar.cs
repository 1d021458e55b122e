/*
 * Draws a scrollbar thumb that follows the scroll position of the linked UITouch. Update sizes the
 * thumb from the ratio of track length to content height, places it along the track between
 * ScrollMaxY and ScrollMinY, and fades it in with iTween only while a drag is under way.
 */
using UnityEngine;

public class UIScrollbar : MonoBehaviour {
	public UITouch Touch;
	
	public Transform ScrollMaxY;
	public Transform ScrollMinY;

	private Renderer mScrollbar;
	private Transform mTransform;
	private Transform mTouchParent;
	
	private float mMaxY;
	private float mMinY;
	
	private bool mVisible;
	private bool mTouchLast;
	private float mTouchInitPosY;
	private bool mIsDragging;
	
	private Color mScrollColor;
	
	public float GetScrollSizeY(){
		return Mathf.Abs(ScrollMaxY.position.y - ScrollMinY.position.y);
	}
	
	void Start(){
		mScrollbar = renderer;
		mTransform = transform;
		mTouchParent = Touch.transform.parent;
		
		// The track ends are cached once, so moving the marker transforms later does not change
		// the track.
		mMaxY = ScrollMaxY.position.y;
		mMinY = ScrollMinY.position.y;
		
		mScrollColor = mScrollbar.material.color;
		// The cached colour keeps alpha 0, so OnEnable can reset the thumb to invisible.
		mScrollColor.a = 0;
		mScrollbar.material.color = mScrollColor;
	}
	
	void OnEnable(){
		// mScrollbar is set only once Start has run, so the first enable skips this reset.
		if(mScrollbar){
			iTween.Stop(gameObject);
			mScrollbar.material.color = mScrollColor;
		
			mVisible = false;
			mTouchLast = false;
			mIsDragging = false;
		}
	}
	
	void Update(){
		var touchCollideSizeY = Touch.collider.bounds.size.y;
		
		// Zero content height or equal bounds would divide by zero below.
		if(touchCollideSizeY > 0 && Touch.BoundPosMax.y > Touch.BoundPosMin.y){
			if(Touch.GetTouchTransform()){
				if(!mIsDragging){
					// The touch y is recorded on its first frame; any later y change counts as a
					// drag.
					if(!mTouchLast){
						mTouchInitPosY = Touch.GetTouchTransform().position.y;
					}
					else if(Touch.GetTouchTransform().position.y != mTouchInitPosY){
						mIsDragging = true;
					}
				}
			}
			else{
				mIsDragging = false;
			}
		
			var touchScrollOffset = Touch.transform.position.y - mTouchParent.position.y - Touch.BoundPosMin.y;
			var touchScrollRatio = touchScrollOffset / (Touch.BoundPosMax.y - Touch.BoundPosMin.y);
		
			var scrollsliderDistMinMaxY = mMaxY - mMinY;
			// For example, a track of 4 and content of 8 give 0.5, so the thumb's y scale is 2.
			var scrollsliderSizeY = scrollsliderDistMinMaxY / touchCollideSizeY;
			
			var scrollbarScale = mTransform.localScale;
			scrollbarScale.y = scrollsliderSizeY * scrollsliderDistMinMaxY;
			mTransform.localScale = scrollbarScale;
		
			var scrollbarPosY = mTransform.position;
			
			var scrollbarOffsetMax = mMaxY - (scrollsliderDistMinMaxY * scrollsliderSizeY) * 0.5f;
			var scrollbarOffsetMin = mMinY + (scrollsliderDistMinMaxY * scrollsliderSizeY) * 0.5f;
			
			// A ratio of 0 puts the thumb at the top and 1 at the bottom; the half-size offsets
			// keep it within the track.
			scrollbarPosY.y = scrollbarOffsetMax - (scrollbarOffsetMax - scrollbarOffsetMin) * touchScrollRatio;
			mTransform.position = scrollbarPosY;
			
			
			// A size of 1 or more means the content fits, so the thumb stays hidden.
			if(Touch.GetTouchTransform() && mIsDragging && scrollsliderSizeY < 1){
				if(!mVisible){
					iTween.FadeTo(gameObject, 1.0f, 0.25f);
					mVisible = true;
				}
			}
			else if(mVisible){
				iTween.FadeTo(gameObject, 0.0f, 0.25f);
				mVisible = false;
			}
		}
		
		mTouchLast = Touch.GetTouchTransform() ? true : false;
	}
}
