// Replacement of the outside iTween tweening library, written from the game's callers: only ValueTo,
// FadeTo, Stop and Hash, each tween a linear one run by its own iTween component.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private bool		mFade;
	private bool		mStopped;
	private float		mFrom;
	private float		mTo;
	private float		mTime;
	private float		mElapsed;
	private string		mOnUpdate;
	private Renderer[]	mRenderers;
	private float[]		mStartAlphas;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable	table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	// Sends "onupdate" with the value from "from" to "to" each frame for "time" seconds.
	public static void ValueTo(GameObject inObject, Hashtable inArgs)
	{
		iTween	tween = Add(inObject, Convert.ToSingle(inArgs["time"]));
		tween.mFrom = Convert.ToSingle(inArgs["from"]);
		tween.mTo = Convert.ToSingle(inArgs["to"]);
		tween.mOnUpdate = inArgs["onupdate"] as string;
	}

	// Moves the material alpha of the object's renderers, children included, to inAlpha.
	public static void FadeTo(GameObject inObject, float inAlpha, float inTime)
	{
		iTween	tween = Add(inObject, inTime);
		tween.mFade = true;
		tween.mTo = inAlpha;
	}

	// Ends the object's own tweens (not its children's) at once, where they are.
	public static void Stop(GameObject inObject)
	{
		foreach (iTween tween in inObject.GetComponentsInChildren<iTween>())
		{
			if (tween.gameObject == inObject)
				tween.EndTween();
		}
	}

	private static iTween Add(GameObject inObject, float inTime)
	{
		iTween	tween = inObject.AddComponent<iTween>();
		tween.mTime = inTime;
		return tween;
	}

	private void EndTween()
	{
		mStopped = true;
		Destroy(this);
	}

	void Update()
	{
		if (mStopped)
			return;
		mElapsed += Time.deltaTime;
		float	t = mTime > 0 ? Mathf.Clamp01(mElapsed / mTime) : 1;
		if (mFade)
		{
			if (mRenderers == null)
			{
				mRenderers = GetComponentsInChildren<Renderer>();
				mStartAlphas = new float[mRenderers.Length];
				for (int i = 0; i < mRenderers.Length; i++)
					mStartAlphas[i] = mRenderers[i].material.color.a;
			}
			for (int i = 0; i < mRenderers.Length; i++)
			{
				Color	color = mRenderers[i].material.color;
				color.a = t >= 1 ? mTo : mStartAlphas[i] + (mTo - mStartAlphas[i]) * t;
				mRenderers[i].material.color = color;
			}
		}
		else if (mOnUpdate != null)
			gameObject.SendMessage(mOnUpdate, t >= 1 ? mTo : mFrom + (mTo - mFrom) * t);
		if (t >= 1)
			EndTween();
	}
}
