/*
 * Runs a self-driving camera show around the player's biker. Play hands the biker to AI input and
 * detaches its camera, then FixedUpdate eases the shared Transform toward one of six framings
 * keyed off the biker's x position. Each mode change re-arms a single timed Invoke that picks a
 * random mode 8 to 12 seconds later, so modes keep cycling until Stop cancels the timer and
 * returns camera and input to the user.
 */
using UnityEngine;

public class AttractCam : MonoBehaviour
{
	const float CAM_SPEED_NORMAL	= 3.5f;		// Just move the cameras
	const float CAM_SPEED_ROT		= 0.05f;	// Rotate the cameras - slow
	
	const float START_DELAY			= 5.0f;		// Delay from Start rather than menu
	const float CHANGE_DELAY_MIN	= 8.0f;		// Change to a random cam
	const float CHANGE_DELAY_MAX	= 12.0f;	// Change to a random cam
	
	public enum eCam
	{
		Normal  = 0,
		Side    = 1,
		Further = 2,
		InFront = 3,
		Behind  = 4,
		Busted  = 5,
		MAX     = 6
	};
	
	public static AttractCam mInstance;
	
	public Transform	MainCamera;
	public Biker		PlayerBiker;
	
	bool bIsPlaying;
	
	eCam mCamMode;
	Vector3			mSavedCamPos;
	Quaternion		mSavedCamRot;
	
	public bool IsPlaying { get { return bIsPlaying; } }
	
	void Start()
	{
		mInstance = this;
	}
	
	/// <summary>
	/// Defaults to the InFront framing; the first random switch follows 8 to 12 seconds later.
	/// </summary>
	public void Play( eCam inCamMode = eCam.InFront )
	{
		bIsPlaying = true;
		
		PlayerBiker.MainCamera = null;
		PlayerBiker.BikerInput = Biker.eInput.AI;
		
		ChangeCam(inCamMode);
	}
	
	public void Stop()
	{
		bIsPlaying = false;
		
		PlayerBiker.MainCamera = MainCamera.camera;
		PlayerBiker.BikerInput = Biker.eInput.User;
		
		// Clears the pending random switch so no mode change fires after control returns to the
		// user.
		CancelInvoke( "ChangeCam" );
		CancelInvoke( "Play" );
	}
	
	void ChangeCam()
	{
		// The integer overload of Random.Range excludes its upper bound, so this picks 0 to 5 and
		// never MAX.
		eCam camMode		= (eCam)Random.Range(0, (int)eCam.MAX);
		ChangeCam(camMode);
	} 
	
	void ChangeCam(eCam inCam)
	{
		mCamMode		= inCam;
		
		// Cancelling first keeps only one timer alive, so a manual or random switch restarts the
		// countdown instead of stacking a second one.
		CancelInvoke( "ChangeCam" );
		Invoke( "ChangeCam", Random.Range(CHANGE_DELAY_MIN, CHANGE_DELAY_MAX));
	}
	
	void FixedUpdate()
	{
		if(bIsPlaying == false)		return;
		
		switch(mCamMode)
		{
		case eCam.Normal : 	UpdateCamNormal();		break;
		case eCam.Side   : 	UpdateCamSide();		break;
		case eCam.Further: 	UpdateCamFar();			break;
		case eCam.InFront: 	UpdateCamInFront();		break;
		case eCam.Behind : 	UpdateCamBehind();		break;
		case eCam.Busted : 	UpdateCamBusted();		break;
		// Always add new cams here!
		default          :	UpdateCamNormal();		break;
		}
	}
	
	void Update()
	{
		// Debugging
		if(Input.GetKeyDown(KeyCode.C))
		{
			// Steps to the next mode and wraps from Busted back to Normal.
			eCam newCamMode	= mCamMode + 1;
			if(newCamMode == eCam.MAX)	newCamMode = eCam.Normal;
			this.ChangeCam(newCamMode);
		}
	}
	
	void UpdateCamNormal()
	{
		Vector3 pos		= new Vector3(PlayerBiker.Pos.x + 6.0f, 7.5f, -9);
		// Moves a fixed share of the remaining gap each step: with a 0.02 s step the camera covers
		// 0.02 × 3.5 = 7% of the distance, so it slows as it closes in.
		MainCamera.position	+= (pos - MainCamera.position) * Time.deltaTime * CAM_SPEED_NORMAL;
		// The Slerp factor is not scaled by time, so rotation closes 5% of the remaining angle per
		// physics step.
		MainCamera.rotation	= Quaternion.Slerp (MainCamera.rotation, Quaternion.Euler(30, 0, 0), CAM_SPEED_ROT);
	}
	
	void UpdateCamSide()
	{
		Vector3 pos		= new Vector3(PlayerBiker.Pos.x + 6.0f, 4, -15);
		MainCamera.position	+= (pos - MainCamera.position) * Time.deltaTime * CAM_SPEED_NORMAL;
		MainCamera.rotation	= Quaternion.Slerp (MainCamera.rotation, Quaternion.Euler(0, 0, 0), CAM_SPEED_ROT);
	}
	
	void UpdateCamFar()
	{
		Vector3 pos		= new Vector3(PlayerBiker.Pos.x + 6.0f, 12.5f, -20);
		MainCamera.position	+= (pos - MainCamera.position) * Time.deltaTime * CAM_SPEED_NORMAL;
		MainCamera.rotation	= Quaternion.Slerp (MainCamera.rotation, Quaternion.Euler(15, 0, 0), CAM_SPEED_ROT);
	}
	
	void UpdateCamInFront()
	{
		Vector3 pos		= new Vector3(PlayerBiker.Pos.x, 3.5f, -8);
		MainCamera.position	+= (pos - MainCamera.position) * Time.deltaTime * CAM_SPEED_NORMAL;
		MainCamera.rotation	= Quaternion.Slerp (MainCamera.rotation, Quaternion.Euler(10, 30, 0), CAM_SPEED_ROT);
	}
	
	void UpdateCamBehind()
	{
		Vector3 pos		= new Vector3(PlayerBiker.Pos.x + 10.0f, 3.5f, -8);
		MainCamera.position	+= (pos - MainCamera.position) * Time.deltaTime * CAM_SPEED_NORMAL;
		MainCamera.rotation	= Quaternion.Slerp (MainCamera.rotation, Quaternion.Euler(10, -30, 0), CAM_SPEED_ROT);
	}
	
	void UpdateCamBusted()
	{
		// Same easing as the other modes; only the target differs, here 3 units toward lower x
		// than the biker.
		Vector3 pos		= new Vector3(PlayerBiker.Pos.x - 3.0f, 3.5f, -8);
		MainCamera.position	+= (pos - MainCamera.position) * Time.deltaTime * CAM_SPEED_NORMAL;
		MainCamera.rotation	= Quaternion.Slerp (MainCamera.rotation, Quaternion.Euler(10, 30, 0), CAM_SPEED_ROT);
	}

}
