/*
 * Runs one bike in a lane-based side-scrolling race, where x is the direction of travel, y is
 * height and z selects one of the level's lanes. Each frame, Update takes input from the user
 * (keyboard or device), from chase logic or from the AI, refills boost energy, places the hover
 * marker and then runs the handler for the current eState. FixedUpdate moves the camera and clears
 * bOnGround; OnCollisionStay sets it again on ground contact, so the flag is true only when ground
 * was touched since the last physics step. Named triggers (Wrap, Finish, Jump, Bounce, Slow,
 * Speed), bike contacts and hard collisions change velocity, drag and state, or start the
 * explode-and-respawn coroutine. Awake must cache the components before Start and the other
 * methods use them, and Start reads the lanes of Level.mInstance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Biker : MonoBehaviour
{
   	/// <summary>
   	/// Play-mode camera offset from the bike, used in FixedUpdate; CAM_ROT_X is the pitch in
   	/// degrees that the camera rotation is slerped toward.
   	/// </summary>
   	private const float CAM_OFFSET_X 		= 6.0f;
	private const float CAM_OFFSET_Y 		= 6.5f;
	private const float CAM_OFFSET_Z 		= -10.0f;
	private const float CAM_ROT_X 			= 22.0f;
	
	/// <summary>
	/// Edit-mode offset, higher and further back than the play offset and with no sideways shift.
	/// </summary>
	private const float CAM_OFFSET_X_EDIT = 0.0f;
	private const float CAM_OFFSET_Y_EDIT = 21.0f;
	private const float CAM_OFFSET_Z_EDIT = -30.0f;	
	
	/// <summary>
	/// Multiplied by Time.deltaTime in FixedUpdate, so the camera closes that fraction of its gap
	/// each step; at a 0.02 s step it moves 10 * 0.02 = 0.2 of the way.
	/// </summary>
	private const float CAM_SPEED 		= 10.0f;
	
	/// <summary>
	/// Slerp rates for the sprite, multiplied by deltaTime: the fast rate aligns it to ground
	/// contacts, the slow rate turns it gently while airborne.
	/// </summary>
	private const float BIKE_SLERP_SPEED		= 20.0f;
	private const float BIKE_SLERP_SPEED_AIR	= 5.0f;
		
	/// <summary>
	/// Drive force is this factor times (target speed - current speed), so the push fades to zero
	/// as the bike reaches its target speed.
	/// </summary>
	private const float BIKE_ACCELERATION = 1.12f;
	
	/// <summary>
	/// Duration in seconds of the iTween that moves the bike's z to the new lane.
	/// </summary>
	private const float LANE_CHANGE_TIME = 0.15f;
	
	private const float SLOPE_FALL_VEL_X = 4.0f;
	
	private const float SLOPE_THRESHOLD_X  	= 0.03f;
	
	/// <summary>
	/// Energy runs from 0 to 1 and a boost needs it full. The refill per second is
	/// ENERGY_SPEED_REFILL * nIntensity * ENERGY_SPEED_REFILL_INTENSITY. At the default intensity
	/// of 2 this is 0.3/s, so the bar fills from the 0.25 start in 2.5 s and from 0 after a boost
	/// in about 3.3 s.
	/// </summary>
	private const float ENERGY_START				= 0.25f;
	private const float ENERGY_SPEED_REFILL		= 0.15f;
	private const float ENERGY_SPEED_REFILL_INTENSITY	= 1.0f;
	
	/// <summary>
	/// Rigidbody drag values: none while riding, 5 inside Slow triggers, 0.5 once stopped and 1
	/// when the user's device intensity drops to zero.
	/// </summary>
	private const float DRAG_NORMAL = 0.0f;
	private const float DRAG_SLOW = 5.0f;
	private const float DRAG_STOP = 0.5f;
	private const float DRAG_ZERO_INTENSITY = 1.0f;
	
	private const float FORCE_INFLUENCE_AIR = 0.5f;
	
	private const float HURDLE_SPEED_TO_FALL = 10.0f;
	
	/// <summary>
	/// Applied as force times deltaTime each frame in the air: downward while gravity is held and
	/// upward otherwise, so releasing gravity lengthens the flight.
	/// </summary>
	private const float TINY_WINGS_GRAVITY_FORCE = 400.0f;

	/// <summary>
	/// Thresholds on the collision's relative velocity. A y component above 12 gives sparks and
	/// sound. For a contact whose normal points almost fully along -x, an x component below -18
	/// explodes the bike and one below -10 only gives sparks.
	/// </summary>
	private const float VEL_Y_FOR_HARD_HIT = 12.0f;
	private const float VEL_X_FOR_HARD_HIT = 18.0f;
	private const float VEL_X_FOR_SOFT_HIT = 10.0f;

	/// <summary>
	/// Default intensity level. For user driving, a level above 2 raises the target speed by
	/// INTENSITY_SPEED_SHIFT (by 5 from level 4 up), and a level below 2 lowers it by
	/// INTENSITY_SPEED_SHIFT.
	/// </summary>
	private const int INTENSITY_DEFAULT = 2;
	private const float INTENSITY_SPEED_SHIFT = 2.5f;

 	/// <summary>
 	/// Minimum extra x speed over the current speed that boosts, Speed pads and Bounce pads give,
 	/// so repeated pushes keep adding speed.
 	/// </summary>
 	private const float BOOST_ACCUMULATE_X = 5.0f; 

    /// <summary>
    /// Layer given to the bike's collider each time it enters the Normal state.
    /// </summary>
    public const int LAYER_BIKER = 9;
    public const int LAYER_UNTOUCHABLE = 10;
	
	/// <summary>
	/// The numeric value of the color is appended to the FxBoostTrail and FxCollideSparks prefab
	/// names, so each color loads its own effect prefab.
	/// </summary>
	public enum eColor 		{ Red = 0, Green, Blue, Yellow, Purple, Black, MAX }
	/// <summary>
	/// Explode is set only while DoExplode runs. The state switch in Update has no case for it, so
	/// no state handler runs during the explosion.
	/// </summary>
	public enum eState 		{ PreRace = 0, Normal, Finished, Stop, Explode, Editor }
	public enum eInput 		{ User = 0, AI }	
	public enum eControls 	{ Buttons = 0, Touch }

	public Camera	MainCamera;
	public Transform Sprite;
	
	public Animation LaneAnim;
	
	public Renderer HoverRayRenderer;
	public Renderer HoverSpotRenderer;
	public Transform	HoverSpot;
	
	public eColor BikeColor = eColor.Blue;

	public eInput BikerInput	= eInput.User;
		
	public float NormalMaxSpeed 	= 20.0f;
	public float BoostMaxSpeed 		= 24.0f;
	public float BrakeSpeed			= 5.0f;
	
	public const bool USE_RUBBERBANDING = true;
	/// <summary>
	/// AI bikes with RacePlace &gt;= 0 aim for x = user x + RUBBERBAND_OFFSET +
	/// RUBBERBAND_OFFSET_PER_LEVEL * (nLevel + RacePlace), so later places trail further ahead of
	/// the user.
	/// </summary>
	public const float RUBBERBAND_OFFSET = 15.0f;
	public const float RUBBERBAND_OFFSET_PER_LEVEL = 17.0f;
	
	/// <summary>
	/// A value of -1 means no rubberbanding and lets PickBoost fire random boosts. Any value of 0
	/// or more turns on rubberbanding in UpdateInputAI and turns off PickBoost.
	/// </summary>
	[HideInInspector]
	public int RacePlace = -1;
	
	public GameObject FxAccel;
	public ParticleSystem FxBoost;
	public ParticleSystem FxExplode;
	public ParticleSystem FxIntensity2;
	public ParticleSystem FxIntensity3;
	
	[HideInInspector]
	public eControls mControls = eControls.Buttons;
	
	/// <summary>
	/// Gates nearly every behaviour. Outside code changes it through ChangeState or Reset, and
	/// DoExplode overwrites it directly and then restores it.
	/// </summary>
	private eState mState		= eState.PreRace;
	
	private float fEnergy  	= ENERGY_START;
	
	/// <summary>
	/// Current intensity level. The device sets it for the user; AI bikes keep the default unless
	/// Reset changes it.
	/// </summary>
	int nIntensity = INTENSITY_DEFAULT;
	
	Transform mTransform;
	Rigidbody mRigidbody;
    Collider mCollider;
	
	Transform mCameraTransform;
	/// <summary>
	/// Start position taken in Start. PreRace pins the bike here every frame, and Reset returns it
	/// here.
	/// </summary>
	Vector3 mInitPos;
    int nInitLaneIndex = 0;
    int nLaneIndex = 0;
	
	/// <summary>
	/// Set in OnCollisionStay. The forward vector is cross(normal, Vector3.forward), which runs
	/// along the slope toward +x: a flat normal (0,1,0) gives (1,0,0).
	/// </summary>
	Vector3 mGroundNormal;
	Vector3 mGroundForward;
	
	/// <summary>
	/// Smoothed ground normal for the hover marker; each frame it moves 25% of the way toward the
	/// new raycast normal.
	/// </summary>
	Vector3 vHoverNormalLerp 	= Vector3.up;
	
	bool bOnGround 		= false;
	bool bIsAccel = false;
	bool bIsGravity = false;
	
	/// <summary>
	/// Counts passes through the Finish trigger: pass 0 starts lap timing, pass 1 ends the race,
	/// and later passes do nothing.
	/// </summary>
	int nLaps = 0;
	
	[HideInInspector]
	public float fFinishTime;
	
	[HideInInspector]	
	public bool bFinishFlag = false;
	
	TrailRenderer mFxTrail;
	ParticleSystem mFXHitSparks;
	/// <summary>
	/// Counts the Slow triggers the bike overlaps. Other code writes drag only while this is zero,
	/// so normal drag returns only after the last Slow trigger is left.
	/// </summary>
	int nSlowTriggerCount = 0;
	/// <summary>
	/// Cooldown in seconds that limits boost-trail spawns from pads to one per 0.5 s;
	/// UpdateStateNormal counts it down.
	/// </summary>
	float fBoostTrailDelay;

	/// <summary>
	/// Base speeds taken in Start. Chase and rubberband scaling always multiply these, so repeated
	/// scaling does not compound.
	/// </summary>
	float fSavedNormalMaxSpeed;
	float fSavedBoostMaxSpeed;
	
	/// <summary>
	/// nPickLane counts PickLane calls; a stalled AI bike tries PickLaneImmediate only after at
	/// least one PickLane has run. nPickBoost counts PickBoost calls.
	/// </summary>
	int nPickLane = 0;
	int nPickBoost = 0;

    public AudioSource SoundIdle;

    /// <summary>
    /// Time in the air during Normal, reset by any ground contact; it raises the idle sound pitch.
    /// </summary>
    float fAirtime = 0;

	public Vector3 Pos 
	{ 
		get { return mTransform.position; }
	}
		
	public float Energy
	{
		get { return fEnergy; }
	}
	
	public eState State
	{
		get { return mState; }
	}

	public bool IsAccel
	{
		get { return bIsAccel; }
		set { bIsAccel = value; }
	}

	public bool IsGravity
	{
		get { return bIsGravity; }
		set { bIsGravity = value; }
	}
	
	void Awake()
	{
		mTransform = transform;
		mRigidbody = rigidbody;
        // The collider can be on a child object; DoExplode, Reset and ChangeState rely on it being
        // found.
        mCollider = mTransform.GetComponentInChildren<Collider>();
		
		// Spawns the hit-spark effect as a child so it follows the bike; SetColor tints it and
		// collisions play it.
		GameObject goFXHitSparks = (GameObject)Instantiate(Resources.Load("Prefabs/Game/FxHitSparks"), mTransform.position, Quaternion.identity);
		goFXHitSparks.transform.parent = mTransform;
		mFXHitSparks = goFXHitSparks.GetComponentInChildren<ParticleSystem>();
		
		// FxAccel is used here without a null check, so it must be assigned before Awake runs.
		FxAccel.SetActiveRecursively(false);		
	}
	
	// Use this for initialization
	void Start ()
	{
		mInitPos = mRigidbody.position;
		
		mRigidbody.drag = DRAG_NORMAL;

		// Picks the lane whose z is nearest the spawn point. For a bike at z 2.1 with lanes at z
		// 0, 2 and 4, lane 1 wins. Because the test is strict <, the lower index wins a tie.
		float fMinDist = float.PositiveInfinity;
		for (int i = 0; i < Level.mInstance.Lanes.Length; i++)
		{
			float fDist = Mathf.Abs(mTransform.position.z - Level.mInstance.Lanes[i].position.z);
			if (fDist < fMinDist)
			{
                nLaneIndex = i;
				fMinDist = fDist;
			}
		}

        nInitLaneIndex = nLaneIndex;
		
		if (MainCamera)
		{
			mCameraTransform = MainCamera.transform;
			MainCamera.transparencySortMode = TransparencySortMode.Orthographic;
		}
		
		// A random first delay of 4 to 10 s spreads out the decisions of different bikes. After
		// that PickLane runs every 3 s and PickBoost every 1.5 s; both return at once for user
		// bikes.
		InvokeRepeating("PickLane", Random.Range(4.0f, 10.0f), 3.0f);
		InvokeRepeating("PickBoost", Random.Range(4.0f, 10.0f), 1.5f);
		
		fSavedNormalMaxSpeed = NormalMaxSpeed;
		fSavedBoostMaxSpeed = BoostMaxSpeed;
	}
	
	/// <summary>
	/// Blue maps to cyan (0,1,1), and Black and MAX fall through to white.
	/// </summary>
	public static Color GetColor(eColor inColor)
	{
		Color	theResult = Color.white;
		
		switch(inColor)
		{
			case(eColor.Red): 		theResult = new Color(1.0f, 0.0f, 0.0f); break;
			case(eColor.Green): 	theResult = new Color(0.0f, 1.0f, 0.0f); break;
			case(eColor.Blue): 		theResult = new Color(0.0f, 1.0f, 1.0f); break;
			case(eColor.Yellow): 	theResult = new Color(1.0f, 1.0f, 0.0f); break;
			case(eColor.Purple): 	theResult = new Color(1.0f, 0.0f, 1.0f); break;			
			default:				theResult = new Color(1.0f, 1.0f, 1.0f); break;			
		}
		
		return theResult;
	}
	
	/// <summary>
	/// Tints each assigned particle system; unassigned effects are skipped.
	/// </summary>
	public void SetColor(eColor inColor)
	{
		BikeColor = inColor;

		Color theColor = GetColor(inColor);
		
		if (FxBoost)
		{
			FxBoost.startColor = theColor;
		}
		
		if (FxIntensity2)
		{
			FxIntensity2.startColor = theColor;
		}

		if (FxIntensity3)
		{
			FxIntensity3.startColor = theColor;
		}
		
		if (mFXHitSparks)
		{
			mFXHitSparks.startColor = theColor;
		}
		
		if (FxExplode)
		{
			FxExplode.startColor = theColor;
		}
	}
		
	// Update is called once per frame
	void Update ()
	{
		if (Level.mInstance.Mode == Level.eMode.Play)
		{
			// The user branch stops once the bike finishes. The Finish trigger also switches the
			// user bike to AI, so it keeps riding on its own.
			if ((BikerInput == eInput.User) && mState != eState.Finished)
			{
				UpdateInputUser();				
			}
			else if (mChaseBiker)
			{
				UpdateInputChase();
			}
			else 
			{
				UpdateInputAI();
			}
		}
		
		// Refill scales with intensity, so intensity 0 stops it. Energy is clamped to [0, 1].
		if (mState == eState.Normal || mState == eState.PreRace)
		{
			float fIntensityFactor = nIntensity * ENERGY_SPEED_REFILL_INTENSITY;
			fEnergy = Mathf.Clamp(fEnergy + (Time.deltaTime * ENERGY_SPEED_REFILL * fIntensityFactor), 0.0f, 1.0f);
		}
		
		if (HoverSpot)
		{
			RaycastHit	theRaycastHit;
			// Casts 50 units straight down from 0.35 units ahead on x, against layer mask 1 (the
			// Default layer only), and places the marker 0.27 units above the hit point.
			Vector3 theStartPos = mRigidbody.position + (Vector3.right * 0.35f);
			Vector3 theEndPos = theStartPos + (Vector3.down * 50.0f);
			if (Physics.Linecast(theStartPos, theEndPos, out theRaycastHit, 1))
			{
				vHoverNormalLerp = Vector3.Lerp(vHoverNormalLerp, theRaycastHit.normal, 0.25f);
				HoverSpot.position = theRaycastHit.point + (Vector3.up * 0.27f);
				HoverSpot.LookAt(HoverSpot.position + Vector3.forward, vHoverNormalLerp);
			}			
		}
		
		if (IsGravity)
		{
			// The ray takes the spot renderer's color, with alpha 1 while gravity is held and 0.3
			// otherwise.
			Color theColor = HoverSpotRenderer.material.color;
			theColor.a = 1.0f;
			HoverRayRenderer.material.color = theColor;
		}
		else
		{
			Color theColor = HoverSpotRenderer.material.color;
			theColor.a = 0.3f;
			HoverRayRenderer.material.color = theColor;
		}
		
		switch (mState)
		{
			case (eState.PreRace): 		UpdateStatePreRace(); break;
			case (eState.Normal): 		UpdateStateNormal(); break;
			case (eState.Finished): 	UpdateStateFinishing(); break;
			case (eState.Stop): 		UpdateStateStop(); break;
			case (eState.Editor): 		UpdateStateEditor(); break;
		}

        if (!bOnGround && mState == eState.Normal)
        {
            fAirtime += Time.deltaTime;
        }

        if (SoundIdle)
        {
            // Pitch rises with speed and airtime: at speed 20 after 1 s in the air, 1 + 0.8 + 0.3
            // = 2.1.
            SoundIdle.pitch = 1.0f + (mRigidbody.velocity.magnitude * 0.04f) + (fAirtime * 0.3f);
        }
	}
	
	/// <summary>
	/// Set through Chase. When it is not null, a non-user bike takes chase input, Wrap does
	/// nothing, and the slow-respawn timer does not run.
	/// </summary>
	Biker mChaseBiker;
	float fChaseLaneDelay;
	float fSlowRespawnTimer;
	
	public void Chase(Biker inBikeToChase)
	{
		mChaseBiker = inBikeToChase;
	}
	
	void UpdateInputUser()
	{
		// A paused game (timeScale 0) reads no input and applies no forces.
		if (Time.timeScale <= 0.0f)
		{
			return;
		}
		
		int theOldIntensity = nIntensity;
		
		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			bIsGravity = true;
			
			mControls = eControls.Buttons;
		}
		else if (Input.GetKeyUp(KeyCode.DownArrow))
		{
			bIsGravity = false;	
		}
		
		// The device is polled after the keyboard, so when a device is connected its gravity
		// button and intensity overwrite the keyboard state every frame.
		bool bHasButtons = DeviceManager.Instance.Connected();
		if (bHasButtons)
		{
			bIsGravity = DeviceManager.Instance.GetKey(4);
			nIntensity = DeviceManager.Instance.GetIntensity();		
			mControls = eControls.Buttons;
			
			// Outside Normal the intensity is forced back to the default, so a device setting
			// chosen before the race does not change speed or effects.
			if (mState != eState.Normal)
			{
				nIntensity = INTENSITY_DEFAULT;
			}
		}
		
		if (mState == eState.Normal)
		{
			if (Input.GetKeyDown(KeyCode.UpArrow) && fEnergy >= 1.0f)
			{
				DoSpeedBoost();
				mControls = eControls.Buttons;
			}
			
			// A moves to the next higher lane index and Z to the next lower; DoChangeLane ignores
			// moves past either end.
			if (Input.GetKeyDown(KeyCode.A))
			{
				DoChangeLane(+1);
				mControls = eControls.Buttons;
			}
			else if (Input.GetKeyDown(KeyCode.Z))
			{
				DoChangeLane(-1);
				mControls = eControls.Buttons;
			}
			
			if (bHasButtons)
			{
				if (DeviceManager.Instance.GetKeyState(3) == DeviceManager.eButtonState.KeyDownFrame)
				{	
					DoSpeedBoost();
					mControls = eControls.Buttons;
				}
				
				if (DeviceManager.Instance.GetKeyState(1) == DeviceManager.eButtonState.KeyDownFrame)
				{
					DoChangeLane(+1);
					mControls = eControls.Buttons;
				}
				else if (DeviceManager.Instance.GetKeyState(2) == DeviceManager.eButtonState.KeyDownFrame)
				{
					DoChangeLane(-1);
					mControls = eControls.Buttons;
				}

				// With a device, the bike drives only while intensity is above 0. Keyboard-only
				// play always drives.
				bIsAccel = (nIntensity > 0);
			}
			else
			{
				bIsAccel = true;
			}
			
			if (bIsAccel && bOnGround && Time.timeScale > 0.0f)
			{
				float fInfluence = bOnGround ? 1.0f : FORCE_INFLUENCE_AIR;
				
				// With NormalMaxSpeed 20, the target speed is 22.5 at intensity 3, 25 at 4 or
				// more, 20 at 2, and 17.5 at 1 or 0.
				float fAdaptMaxSpeed = NormalMaxSpeed;
				
				
				if (nIntensity > 3)
				{
					fAdaptMaxSpeed += 5.0f;
				}
				else if (nIntensity > 2)
				{
					fAdaptMaxSpeed += INTENSITY_SPEED_SHIFT;
				}
				else if (nIntensity < 2)
				{
					fAdaptMaxSpeed -= INTENSITY_SPEED_SHIFT;
				}
				
				// For speed 15 and target 20 the force is 1.12 * 5 = 5.6 along the ground. Above
				// the target the force is negative and is skipped, so the user path never brakes
				// here.
				float fForceMag = BIKE_ACCELERATION * fInfluence * (fAdaptMaxSpeed - mRigidbody.velocity.magnitude); 
				
				if (fForceMag > 0.0f)
				{
					Vector3 theForceVector = bOnGround ? mGroundForward : Vector3.right;
					mRigidbody.AddForce(theForceVector * fForceMag);
				}
			}
		
			if (!bOnGround)
			{
                if (bIsGravity)
                {
                    mRigidbody.AddForce(Vector3.down * TINY_WINGS_GRAVITY_FORCE * Time.deltaTime);
                }
                else
                {
                    mRigidbody.AddForce(Vector3.up * TINY_WINGS_GRAVITY_FORCE * Time.deltaTime);
                }
			}
		}
		
		// Effects and drag change only when the intensity changes. Drag switches between
		// DRAG_ZERO_INTENSITY and DRAG_NORMAL when the intensity crosses zero, and only while
		// riding outside Slow triggers.
		if (nIntensity != theOldIntensity)
		{
			if (nIntensity == 2)
			{
				FxIntensity2.Play();
			}
			else
			{
				FxIntensity2.Stop();
			}
				
			if (nIntensity == 3)
			{
				FxIntensity3.Play();
			}
			else
			{
				FxIntensity3.Stop();
			}
			
			
			if (mState == eState.Normal && nSlowTriggerCount == 0)
			{
				if (nIntensity == 0 && theOldIntensity != 0)
				{
					mRigidbody.drag = DRAG_ZERO_INTENSITY;
				}
				else if (nIntensity != 0 && theOldIntensity == 0)
				{
					mRigidbody.drag = DRAG_NORMAL;
				}
			}
		}
		
		
		if (FxAccel)
		{
			if (mState == eState.Normal && bIsAccel)
			{
				if (!FxAccel.active)
				{
					FxAccel.SetActiveRecursively(true);
				}
			}
			else
			{
				if (FxAccel.active)
				{
					FxAccel.SetActiveRecursively(false);
				}
			}
		}
	}
	
	void UpdateInputChase()
	{
		// The chaser stays in PreRace until its target passes it, then starts racing.
		if (mState == eState.PreRace)
		{
			if (mTransform.position.x < mChaseBiker.mTransform.position.x)
			{
				ChangeState(eState.Normal);				
			}
		}

		UpdateInputAI();

		// Catch-up factor: 1 + 0.05 per unit behind the point 1 unit short of the target, capped
		// at 2. At 10 units behind that point, the speeds become 1.5 times the base. More than 3
		// units ahead of the target, the speeds return to base and drag grows 0.2 per extra unit,
		// so 5 units past that point gives drag 1.
		if (mState == eState.Normal)
		{		
			float fOpponentPosX = mChaseBiker.mTransform.position.x;
			
			float fOpponentPosX1 = fOpponentPosX - 1.0f;
			float fOpponentPosX2 = fOpponentPosX + 3.0f;
			
			if (mTransform.position.x < fOpponentPosX1)
			{				
				float fSpeedup = Mathf.Min(1.0f + ((fOpponentPosX1 - mTransform.position.x) * 0.05f), 2.0f);
				
				NormalMaxSpeed = fSavedNormalMaxSpeed * fSpeedup;
				BoostMaxSpeed = fSavedBoostMaxSpeed * fSpeedup;
				
				if (nSlowTriggerCount == 0)
				{
					mRigidbody.drag = DRAG_NORMAL;
				}
			}
			else if (mTransform.position.x > fOpponentPosX2)
			{
				NormalMaxSpeed = fSavedNormalMaxSpeed;
				BoostMaxSpeed = fSavedBoostMaxSpeed;

				if (nSlowTriggerCount == 0)
				{
					mRigidbody.drag = (mTransform.position.x - fOpponentPosX2) * 0.2f;
				}
			}
			
			// Once more than 2 units ahead, the chaser steps one lane toward the target's lane,
			// then waits a random 0.2 to 1.2 s before the next step.
			if ((mTransform.position.x > mChaseBiker.mTransform.position.x + 2.0f) && (fChaseLaneDelay <= 0.0f))
			{
				if (nLaneIndex > mChaseBiker.nLaneIndex)
				{
					DoChangeLane(-1);
				}
				else if (nLaneIndex < mChaseBiker.nLaneIndex)
				{
					DoChangeLane(+1);
				}
				
				fChaseLaneDelay = Random.Range(0.2f, 1.2f);
			}
			
			if (fChaseLaneDelay > 0.0f)
			{
				fChaseLaneDelay -= Time.deltaTime;
			}
			
			// Falling below y = -10, or trailing the target by 50 units, removes the chaser and
			// loads a new police bike.
			if (mTransform.position.y < -10.0f || mTransform.position.x < fOpponentPosX - 50.0f)
			{
				Destroy(gameObject);
				Level.mInstance.LoadPolice();
			}
		}
		else if (mState == eState.Stop)
		{
			// While stopped, the chaser slides toward the target and keeps 3.5 units of x gap,
			// closing a share of the difference in proportion to deltaTime.
			if (mChaseBiker.mRigidbody.position.x > (mRigidbody.position.x + 3.5f))
			{
				mRigidbody.position += (mChaseBiker.mRigidbody.position - (mRigidbody.position + (Vector3.right * 3.5f))) * Time.deltaTime;
			}
			else if (mChaseBiker.mRigidbody.position.x < (mRigidbody.position.x - 3.5f))
			{
				mRigidbody.position += (mChaseBiker.mRigidbody.position - (mRigidbody.position + (Vector3.left * 3.5f))) * Time.deltaTime;				
			}			
		}
	}
	
	void UpdateInputAI()
	{
		if (mState == eState.Normal || mState == eState.Finished)
		{
			bIsAccel = true;

			// While airborne and not rising faster than 1 unit/s, the AI probes a segment (2, -3)
			// ahead of where it will be in 0.1 s. If the segment hits a surface whose normal
			// points up and toward +x, the AI holds gravity to drop onto it; it releases gravity
			// on landing.
			if (!bOnGround && !bIsGravity)
			{
				Vector3 theVelocity = mRigidbody.velocity;
				
				Vector3 theRaycastPos = mRigidbody.position + (theVelocity * 0.1f);

				Vector3 theRaycastLinecast = theRaycastPos + new Vector3(2.0f, -3.0f, 0.0f);

				RaycastHit	theRaycastHit;
				if (theVelocity.y <= 1.0f && Physics.Linecast(theRaycastPos, theRaycastLinecast, out theRaycastHit, 1))
				{
					// only when bouncing UP
					if (theRaycastHit.normal.y > 0.0f)
					{
						// only when bouncing right
						if (theRaycastHit.normal.x > 0.0f)
						{
							bIsGravity = true;
						}
					}				
				}
			}
			else if (bOnGround)
			{
				bIsGravity = false;
			}
			
			if (bIsAccel && bOnGround && Time.timeScale > 0.0f)
			{
				float fInfluence = bOnGround ? 1.0f : FORCE_INFLUENCE_AIR;
							
				// Unlike the user path, there is no positive check here, so above NormalMaxSpeed
				// the force is negative and slows the bike along the slope.
				float fForceMag = BIKE_ACCELERATION * fInfluence * (NormalMaxSpeed - mRigidbody.velocity.magnitude); 
				
				Vector3 theForceVector = bOnGround ? mGroundForward : Vector3.right;
				
				mRigidbody.AddForce(theForceVector * fForceMag);
			}
			
			if (!bOnGround)
			{
                if (bIsGravity)
                {
                    mRigidbody.AddForce(Vector3.down * TINY_WINGS_GRAVITY_FORCE * Time.deltaTime);
                }
                else
                {
                    mRigidbody.AddForce(Vector3.up * TINY_WINGS_GRAVITY_FORCE * Time.deltaTime);
                }
			}
						
			// A stalled AI bike (x speed of 0.01 or less) tries a random lane 0.2 s later, but
			// only after PickLane has run at least once and when no such call is already pending.
			if (mRigidbody.velocity.x <= 0.01f && nPickLane > 0 && !IsInvoking("PickLaneImmediate"))
			{
				Invoke("PickLaneImmediate", 0.2f);				
			}
			
			// After 3 s in a row spent below 1 unit/s on x, the AI is exploded and respawned 12
			// units ahead.
			if (mRigidbody.velocity.x < 1.0f && mChaseBiker == null)
			{
				fSlowRespawnTimer += Time.deltaTime;
				
				if (fSlowRespawnTimer >= 3.0f)
				{
					Debug.Log("Warning - Respwning AI because immobile!!!");
					StartCoroutine(DoExplode(12.0f));
					fSlowRespawnTimer = 0.0f;
				}
			}
			else
			{
				fSlowRespawnTimer = 0.0f;
			}
			
			// Falling below y -5 respawns the bike in place; DoExplode raises it back to y 0.
			if (mRigidbody.position.y < -5.0f)
			{
				Debug.Log("Warning - Respwning AI because below ground!");
				StartCoroutine(DoExplode(0.0f));
			}
		}

		if (mState == eState.Normal && RacePlace >= 0)	
		{
			float fSpeedup = 1.0f;
			
			// Example: nLevel 0, RacePlace 1 and user x 100 give an expected x of 100 + 15 + 17 =
			// 132. An AI at x 112 gets 1 + 20 * 0.01 = 1.2, clamped to [0.75, 1.75]. Once either
			// bike has finished, the factor stays 1.
			if (bFinishFlag == false && Level.mInstance.UserBiker.bFinishFlag == false)
			{
				float fExpectedOwnPosX = Level.mInstance.UserBiker.transform.position.x + RUBBERBAND_OFFSET + (RUBBERBAND_OFFSET_PER_LEVEL * (Level.mInstance.nLevel + RacePlace));

				fSpeedup = Mathf.Clamp(1.0f + ((fExpectedOwnPosX - mTransform.position.x) * 0.01f), 0.75f, 1.75f);
			}
					
			NormalMaxSpeed = fSavedNormalMaxSpeed * fSpeedup;
			BoostMaxSpeed = fSavedBoostMaxSpeed * fSpeedup;
						
			if (nSlowTriggerCount == 0)
			{
				mRigidbody.drag = DRAG_NORMAL;
			}
		}
		
		
		
		if (FxAccel)
		{
			if (bIsAccel && (mState == eState.Normal || mState == eState.Finished))
			{
				if (!FxAccel.active)
				{
					FxAccel.SetActiveRecursively(true);
				}
			}
			else
			{
				if (FxAccel.active)
				{
					FxAccel.SetActiveRecursively(false);
				}
			}
		}
	}
	
	void UpdateStatePreRace()
	{
		// PreRace pins the bike to its start position every frame until the state changes.
		mRigidbody.position = mInitPos;
		mRigidbody.velocity = Vector3.zero;
	}
	
	void UpdateStateNormal()
	{
		// Counts down the pad trail cooldown. The rest of the method only tilts the sprite while
		// airborne.
		if (fBoostTrailDelay > 0.0f)
		{
			fBoostTrailDelay -= Time.deltaTime;
		}
		
		
		if (!bOnGround)
		{
			Vector3 theVelocity = mRigidbody.velocity;
			if (theVelocity.x >= 1.0f)
			{
				RaycastHit	theRaycastHit;
				// Looks 0.25 s ahead along the velocity. Before landing on an upward-facing
				// surface, the sprite turns toward that surface's angle (normal angle - 90°, so a
				// flat normal gives 0°); otherwise it follows the direction of flight. Below 1
				// unit/s on x, it levels out.
				if (Physics.Linecast(mRigidbody.position, mRigidbody.position + theVelocity * 0.25f, out theRaycastHit, 1))
				{
					if (theRaycastHit.normal.y >= 0.1f)
					{				
						float	theAngle = Mathf.Atan2(theRaycastHit.normal.y, theRaycastHit.normal.x);
						Sprite.rotation = Quaternion.Slerp(Sprite.rotation, Quaternion.Euler(0.0f, 0.0f, theAngle * Mathf.Rad2Deg) * Quaternion.Euler(0.0f, 0.0f, -90.0f), Time.deltaTime * BIKE_SLERP_SPEED_AIR);						
					}
					else
					{
						float	theAngle = Mathf.Atan2(theVelocity.y, theVelocity.x);
						Sprite.rotation = Quaternion.Slerp(Sprite.rotation, Quaternion.Euler(0.0f, 0.0f, theAngle * Mathf.Rad2Deg), Time.deltaTime * BIKE_SLERP_SPEED_AIR);
					}
				}
				else
				{
					float	theAngle = Mathf.Atan2(theVelocity.y, theVelocity.x);
					Sprite.rotation = Quaternion.Slerp(Sprite.rotation, Quaternion.Euler(0.0f, 0.0f, theAngle * Mathf.Rad2Deg), Time.deltaTime * BIKE_SLERP_SPEED_AIR);
				}
			}
			else
			{  
				Sprite.rotation = Quaternion.Slerp(Sprite.rotation, Quaternion.identity, Time.deltaTime * BIKE_SLERP_SPEED_AIR);
			}
		}
	}
	
	void UpdateStateFinishing()
	{
		// Keeps a finished bike rolling at no less than half NormalMaxSpeed: with 20 the floor is
		// 10, and at speed 6 it pushes 1.12 * 4 = 4.48 along +x.
		float fFinishVelocityThreshold = NormalMaxSpeed * 0.5f;
		if (mRigidbody.velocity.sqrMagnitude < fFinishVelocityThreshold * fFinishVelocityThreshold)
		{
			float fForceMag = BIKE_ACCELERATION * (fFinishVelocityThreshold - mRigidbody.velocity.magnitude);
			mRigidbody.AddForce(fForceMag, 0.0f, 0.0f);
		}
	
		UpdateStateNormal();
	}

	void UpdateStateStop()
	{
		UpdateStateNormal();		
	}
	
	void UpdateStateEditor()
	{
		// Zeroes the velocity every frame so the bike stays put while the level is edited.
		mRigidbody.velocity = Vector3.zero;
	}
	
	
	/// <summary>
	/// Setting the current state again does nothing. Normal restores the collider layer. Stop
	/// clears drive and gravity, sets DRAG_STOP and hides FxAccel. Other states only change mState.
	/// </summary>
	public void ChangeState(eState inState)
	{
		if (mState != inState)
		{
			mState = inState;

			switch (mState)
			{
				case (eState.Normal):
				{
                    if (mCollider)
                    {
                        mCollider.gameObject.layer = LAYER_BIKER;
                    }
				} break;
				case (eState.Stop):
				{
					bIsAccel = false;
					bIsGravity = false;
					mRigidbody.drag = DRAG_STOP;
					FxAccel.SetActiveRecursively(false);
				} break;
			}

		}
	}
	
	void FixedUpdate ()
	{
		if (MainCamera && mCameraTransform)
		{
			if (Level.mInstance.Mode == Level.eMode.Play)
			{
				// camera movement:
				float fLookForwardFactor = mRigidbody.position.y * 0.55f;
				float fLookAheadFactor = mRigidbody.position.y * -0.6f;
				
				Vector3 theCameraOffset = new Vector3(	CAM_OFFSET_X, 
													CAM_OFFSET_Y - (mRigidbody.position.y * 1.0f) + fLookForwardFactor, 
													CAM_OFFSET_Z - (mRigidbody.position.z * 1.00f) + fLookAheadFactor );
				
				Vector3 theCamFinalPos = mCameraTransform.position + ((mRigidbody.position - mCameraTransform.position + theCameraOffset) * Time.deltaTime * CAM_SPEED);
				Quaternion theCamFinalRot = Quaternion.Slerp(mCameraTransform.rotation, Quaternion.Euler(CAM_ROT_X, 0.0f, 0.0f), 0.2f);
				
				mCameraTransform.position = theCamFinalPos;
				mCameraTransform.rotation = theCamFinalRot;
			}
			else
			{
				Vector3 theCameraOffset = new Vector3(	CAM_OFFSET_X_EDIT, 
													CAM_OFFSET_Y_EDIT,
													CAM_OFFSET_Z_EDIT);
				
				mCameraTransform.position +=  (mRigidbody.position - mCameraTransform.position + theCameraOffset) * Time.deltaTime * CAM_SPEED;
				mCameraTransform.rotation = Quaternion.Slerp(mCameraTransform.rotation, Quaternion.Euler(CAM_ROT_X, 0.0f, 0.0f), 0.2f);
			}
			
		}
		
		// Runs before this step's collision callbacks, so the flag is true only if OnCollisionStay
		// sees ground again.
		bOnGround = false;
	}
	
	void OnCollisionEnter(Collision inCollisionInfo)
	{
		// When two bikes touch, the one behind slows down and tries a random lane 0.2 s later
		// (PickLaneImmediate does nothing for user bikes), and the one in front is pushed ahead.
		if (inCollisionInfo.gameObject.tag == "Biker")
		{
            if (mTransform.position.x < inCollisionInfo.transform.position.x)
            {
			    DoBikerHit(false, inCollisionInfo.gameObject);

                if (!IsInvoking("PickLaneImmediate"))
                {
    				Invoke("PickLaneImmediate", 0.2f);				
                }
            }
            else
            {
                DoBikerHit(true, inCollisionInfo.gameObject);
            }
		}
		
		
		if (inCollisionInfo.relativeVelocity.y > VEL_Y_FOR_HARD_HIT)
		{
			mFXHitSparks.Play();
			Sound.PlayParentedSoundAtLocation(Sound.eSoundID.ground_hit_01, mTransform.position, mTransform);
		}
		
		// A contact normal with x below -0.95 means the bike ran into a nearly vertical face
		// head-on; the x relative velocity then picks between exploding and sparks.
		if (inCollisionInfo.contacts[0].normal.x < -0.95f)
		{
			if (inCollisionInfo.relativeVelocity.x < -VEL_X_FOR_HARD_HIT)
			{
				StartCoroutine(DoExplode(12.0f));				
				Sound.PlayParentedSoundAtLocation(Sound.eSoundID.ground_hit_01, mTransform.position, mTransform);
			}
			else if (inCollisionInfo.relativeVelocity.x < -VEL_X_FOR_SOFT_HIT)
			{
				mFXHitSparks.Play();
				Sound.PlayParentedSoundAtLocation(Sound.eSoundID.ground_hit_01, mTransform.position, mTransform);
			}
		}
	}
	
	/// <summary>
	/// Hides the bike for 1 s with collider and physics off, then respawns it inDistForward units
	/// ahead along x. Callers pass 12, or 0 for an in-place respawn.
	/// </summary>
	IEnumerator DoExplode(float inDistForward)
	{
		if (FxExplode)
		{
			FxExplode.Play();
		}
		
		// The renderers are collected once, so the same set is hidden and shown again throughout
		// the coroutine.
		MeshRenderer[] theVisiblePart = Sprite.GetComponentsInChildren<MeshRenderer>();
		
		Vector3 thePosition = mRigidbody.position;
		// The state is saved and replaced with Explode so input and state handlers skip the bike;
		// with the collider off and the body asleep, it is inert for the 1 s wait.
		eState theSavedState = mState;
		mCollider.enabled = false;
		mRigidbody.velocity = Vector3.zero;
		mRigidbody.Sleep();		
		mState = eState.Explode;
		
		foreach (MeshRenderer r in theVisiblePart)
		{
			r.enabled = false;
		}
		
		yield return new WaitForSeconds(1.0f);
		
		// Respawn height is at least 0: a bike that fell to y -5.2 comes back at y 0, moved
		// inDistForward along x.
		thePosition.y = Mathf.Max(thePosition.y, 0.0f); 

		mCollider.enabled = true;
		mRigidbody.position = thePosition + (Vector3.right * inDistForward);
		mRigidbody.velocity = Vector3.zero;
		mRigidbody.WakeUp();
		mState = theSavedState;

		// Runs 10 blink cycles of 0.2 s each, so renderers flicker for about 2 s after the respawn.
		for (int i=0; i<10; ++i)
		{
			foreach (MeshRenderer r in theVisiblePart)
			{
				r.enabled = false;
			}
			
			yield return new WaitForSeconds(0.1f);		
			
			foreach (MeshRenderer r in theVisiblePart)
			{
				r.enabled = true;
			}

			yield return new WaitForSeconds(0.1f);		
		}
	}
	
	void OnCollisionStay(Collision inCollisionInfo)
	{
		// Only contacts with layer 0 whose normal has y of at least 0.1 count as ground, so walls
		// and bikes on layer 9 are ignored.
		if (inCollisionInfo.contacts.Length > 0 && inCollisionInfo.gameObject.layer == 0)
		{
			Vector3 theGroundNormal = inCollisionInfo.contacts[0].normal; 
			if (theGroundNormal.y >= 0.1f)
			{	
				if (mState == eState.Normal || mState == eState.Finished || mState == eState.Stop)			
				{
					// The sprite tilts only when the new normal is within about 53° of the
					// previous one (dot above 0.6). The first ground contact compares against a
					// zero vector, so the tilt starts one contact later. A 30° upslope normal
					// (-0.5, 0.866) gives atan2 120°, minus 90 = 30° nose up.
					float fDot = Vector3.Dot(theGroundNormal, mGroundNormal);
					if (fDot > 0.6f) 
					{
						float	theAngle = Mathf.Atan2(theGroundNormal.y, theGroundNormal.x);
						Sprite.rotation = Quaternion.Slerp(Sprite.rotation, Quaternion.Euler(0.0f, 0.0f, theAngle * Mathf.Rad2Deg) * Quaternion.Euler(0.0f, 0.0f, -90.0f), Time.deltaTime * BIKE_SLERP_SPEED);
					}			
				}
				
				
				mGroundNormal = theGroundNormal;
				mGroundForward = Vector3.Cross(mGroundNormal, Vector3.forward);
				
				bOnGround = true;

                fAirtime = 0;
			}		
		}
	}
	
	void OnTriggerEnter(Collider inCollider)
	{
		// Triggers are matched by object name, and other bikes by tag.
		if (inCollider.name == "Wrap")
		{
			Wrap();
		}
		else if (inCollider.name == "Finish")
		{
			if (nLaps == 0 && BikerInput == eInput.User)
			{
				FormGameHud.mInstance.ShowLapTime();
			}

			// On the second Finish pass the race ends. A user bike is handed to the AI, the finish
			// camera starts, and the time is uploaded: on success the leaderboard graph shows, and
			// a failure is ignored.
			if (nLaps == 1)
			{
				ChangeState(eState.Finished);
				
				fFinishTime = FormGameHud.mInstance.GetTime();
				bFinishFlag = true;
				
				if (BikerInput == eInput.User)
				{
					BikerInput = eInput.AI;
	
					FormGameHud.mInstance.ShowFinishTime();
				
					AttractCam.mInstance.Play(AttractCam.eCam.InFront);

					Leaderboard.UploadScore(Leaderboard.sLeaderboardMoto, FormGameHud.mInstance.GetLeaderboardTime(), new Leaderboard.OneStringParameter(CbUploadPassed), new Leaderboard.OneStringParameter(CbUploadFailed));
				}
			}	
			
			nLaps++;
				
		}
		else if (inCollider.name == "Jump")
		{
			Vector3 theVel = mRigidbody.velocity;
			// Jump pads raise both x and y velocity to at least 15. Faster bikes keep their speed,
			// and slower ones are lifted to 15.
			theVel.x = Mathf.Max(theVel.x, 15.0f);
			theVel.y = Mathf.Max(theVel.y, 15.0f);

			mRigidbody.velocity = theVel;
			Sprite.rotation = Quaternion.Euler(0.0f, 0.0f, 45.0f);
		}
		else if (inCollider.name == "Bounce")
		{
			Vector3 theVel = mRigidbody.velocity;
			// Bounce pads act only on a falling bike. They add BOOST_ACCUMULATE_X to x, set y to
			// 10 and spawn a trail if the 0.5 s cooldown has passed; only the user bike plays the
			// sound.
			if (theVel.y < 0.0f)
			{
				theVel.x += BOOST_ACCUMULATE_X;
				theVel.y = 10.0f;

				mRigidbody.velocity = theVel;
				Sprite.rotation = Quaternion.Euler(0.0f, 0.0f, 45.0f);
				
				if (fBoostTrailDelay <= 0.0f)
				{
					GameObject goFxTrail = (GameObject)Instantiate(Resources.Load("Prefabs/Game/FxBoostTrail" + (int)BikeColor), Sprite.position, Sprite.rotation * Quaternion.Euler(90.0f, 0.0f, 0.0f));
					goFxTrail.transform.parent = Sprite;
					
					fBoostTrailDelay = 0.5f;
				}
				
				if (BikerInput == eInput.User)
				{
					Sound.PlayParentedSoundAtLocation(Sound.eSoundID.tramp_hit_01, mTransform.position, mTransform);
				}
			}
		}
		else if (inCollider.name == "Slow")
		{
			// Entering any Slow trigger sets slow drag. The count lets overlapping Slow zones
			// nest.
			nSlowTriggerCount++;

			if (nSlowTriggerCount > 0)
			{
				mRigidbody.drag = DRAG_SLOW;
			}
		}
		else if (inCollider.name == "Speed")
		{
			// The velocity becomes pure +x at max(BoostMaxSpeed, x + 5), and any vertical speed is
			// dropped: with BoostMaxSpeed 24 and x 22, it becomes 27.
			Vector3 theVel = new Vector3(BoostMaxSpeed, 0.0f, 0.0f); 
			theVel.x = Mathf.Max(theVel.x, mRigidbody.velocity.x + BOOST_ACCUMULATE_X);
			mRigidbody.velocity = theVel;
			
			if (fBoostTrailDelay <= 0.0f)
			{
				GameObject goFxTrail = (GameObject)Instantiate(Resources.Load("Prefabs/Game/FxBoostTrail" + (int)BikeColor), Sprite.position, Sprite.rotation * Quaternion.Euler(90.0f, 0.0f, 0.0f));
				goFxTrail.transform.parent = Sprite;
				
				fBoostTrailDelay = 0.5f;
				
				Sound.PlayParentedSoundAtLocation(Sound.eSoundID.boost_01, mTransform.position, mTransform);
			}
		}
		else if (inCollider.tag == "Biker")
		{
			// Trigger contact between bikes counts only while riding or finished.
			if (mState == eState.Normal || mState == eState.Finished)
			{
				if (mTransform.position.x < inCollider.transform.position.x)
				{
					DoBikerHit(false, inCollider.gameObject);				
				}
				else
				{
					DoBikerHit(true, inCollider.gameObject);
				}
			}
		}
	}
	
	void Wrap()
	{
		// A chaser never wraps by itself; in Outrun the user's wrap moves the police bike by the
		// same distance.
		if (mChaseBiker)
		{
			return;
		}

		// Moving left by x + 100 always lands the bike at x = -100. The camera moves by the same
		// amount, so the jump is not visible.
		float fWrapDistance = mTransform.position.x + 100.0f;
		
		mRigidbody.position += Vector3.left * fWrapDistance;
		mTransform.position += Vector3.left * fWrapDistance;
		
		if (mCameraTransform)
		{
			mCameraTransform.position += Vector3.left * fWrapDistance;
		}
		
		// In Outrun, each user wrap loads the next segment, and the police bike is shifted so the
		// gap between the bikes stays the same.
		if (Level.mInstance.mGameMode == eGameMode.Outrun && BikerInput == eInput.User)
		{
			Level.mInstance.nLevel++;
			Level.mInstance.LoadSegment(Level.mInstance.nLevel, false);
			
			if (Level.mInstance.PoliceBiker)
			{
				Level.mInstance.PoliceBiker.mRigidbody.position += Vector3.left * fWrapDistance;
				Level.mInstance.PoliceBiker.mTransform.position += Vector3.left * fWrapDistance;
			}
		}
	}

	void OnTriggerExit(Collider inCollider)
	{
		if (inCollider.name == "Slow")
		{
			nSlowTriggerCount--;

			if (nSlowTriggerCount <= 0)
			{
				// Drag is restored only in Normal or Finished, so a stopped bike keeps DRAG_STOP.
				if (mState == eState.Normal || mState == eState.Finished)
				{
					mRigidbody.drag = DRAG_NORMAL;
				}
			}
		}
	}

	void CbUploadPassed(string inResponse)
	{	
		Graph.Show(Leaderboard.sLeaderboardMoto);
	}
	
	void CbUploadFailed(string inResponse)
	{}

	public void DoSpeedBoost()
	{
		if (mState != eState.Normal || fEnergy < 1.0f)
		{
			return;
		}
		
		// The boost keeps the current direction when moving forward, otherwise it points along +x.
		// The speed becomes BoostMaxSpeed, with x at least the old x + 5: from (20,0,0), 24 on x
		// is raised to 25.
		Vector3 theVel = mRigidbody.velocity.x > 0.1f ? mRigidbody.velocity.normalized : Vector3.right;
		theVel *= BoostMaxSpeed;
		theVel.x = Mathf.Max(theVel.x, mRigidbody.velocity.x + BOOST_ACCUMULATE_X);

		mRigidbody.velocity = theVel;
		// Using the boost empties the energy bar; at the default intensity it refills in about 3.3
		// s.
		fEnergy = 0.0f;
		
		GameObject goFxTrail = (GameObject)Instantiate(Resources.Load("Prefabs/Game/FxBoostTrail" + (int)BikeColor), Sprite.position, Sprite.rotation * Quaternion.Euler(90.0f, 0.0f, 0.0f));
		goFxTrail.transform.parent = Sprite;
		
		FxBoost.Play();		
		
		Sound.PlayParentedSoundAtLocation(Sound.eSoundID.boost_01, mTransform.position, mTransform);				
	}
	
	void DoBikerHit(bool inFront, GameObject inOtherBikerGO)
	{
		// A chaser touching its own target in Outrun ends the run: both bikes stop and the
		// post-game form shows. The visibility check keeps this from running more than once.
		if (mChaseBiker && mChaseBiker == inOtherBikerGO.GetComponent<Biker>() && Level.mInstance.mGameMode == eGameMode.Outrun && !FormPostgameOutrun.GetVisible())
		{
			FormGameHud.Hide();
			FormPostgameOutrun.Show();
				
			mChaseBiker.ChangeState(eState.Stop);
			ChangeState(eState.Stop);
		}
		
		// Stopped bikes take no push or slowdown from hits.
		if (mState == eState.Stop)
		{
			return;
		}
		
		
		if (inFront)
		{		
			Vector3 theForce = mRigidbody.velocity;
            // The biker in front is pushed ahead by 2.5 units/s on x. The one behind keeps half its
            // x speed.
            theForce.x += 2.5f; 
            mRigidbody.velocity = theForce;
		}
		else
		{
            Vector3 theForce = mRigidbody.velocity;
            // The bike behind loses half its x speed and spawns sparks colored to match it.
            theForce.x *= 0.5f;

			mRigidbody.velocity = theForce;	
			
			GameObject goFxCollide = (GameObject)Instantiate(Resources.Load("Prefabs/Game/FxCollideSparks" + (int)BikeColor), mTransform.position, Quaternion.Euler(90.0f, 0.0f, 0.0f));
			goFxCollide.transform.parent = mTransform;
			
			Sound.PlayParentedSoundAtLocation(Sound.eSoundID.bike_hit_01, mTransform.position, mTransform);											
		}
	}

	/// <summary>
	/// Returns the bike to its start lane, position and default values, and clears effects parented
	/// to Sprite that carry DestroyMe. The user input mode is restored, so a bike that finished as
	/// AI is user-driven again. Edit mode freezes it without gravity or collider; otherwise it
	/// waits in PreRace.
	/// </summary>
	public void Reset(Level.eMode inMode)
	{
        BikerInput = eInput.User;
		mRigidbody.position = mInitPos;
		mTransform.position = mInitPos;
        nLaneIndex = nInitLaneIndex;
		
		bIsAccel = false;
		bIsGravity = false;
		bFinishFlag = false;
		
		mRigidbody.velocity = Vector3.zero;
		mRigidbody.drag = DRAG_NORMAL;
		
		Sprite.localRotation = Quaternion.identity;
		
		fEnergy = ENERGY_START;
		
		nLaps = 0;
		
		nIntensity = INTENSITY_DEFAULT;
		nSlowTriggerCount = 0;

		nPickLane = 0;
		nPickBoost = 0;
		
		if (FxIntensity2)
		{
			FxIntensity2.Stop();
		}
		
		if (FxIntensity3)
		{
			FxIntensity3.Stop();
		}
		
		DestroyMe[] theFxToClean = Sprite.GetComponentsInChildren<DestroyMe>();		
		
		foreach (DestroyMe r in theFxToClean)
		{
			Destroy(r.gameObject);
		}
		
		if (inMode == Level.eMode.Edit)
		{
			ChangeState(eState.Editor);
			mRigidbody.useGravity = false;
			mCollider.enabled = false;
			mFXHitSparks.Stop();
		}
		else
		{
			ChangeState(eState.PreRace);
			mRigidbody.useGravity = true;
			mCollider.enabled = true;
		}
	}
	
	public void DoChangeLane(int inDir)
	{
		if (mState != eState.Normal && mState != eState.Finished)
		{
			return;
		}
		
		// The lane index changes at once, and the tween starts from the current z, which may be
		// partway through a previous lane move.
		if (inDir > 0 && nLaneIndex < Level.mInstance.Lanes.Length - 1)
		{
			nLaneIndex++;
			
			Vector3 theStartPos = mRigidbody.position;
							
			iTween.ValueTo(gameObject, iTween.Hash(	"from", theStartPos.z, 
													"to", Level.mInstance.Lanes[nLaneIndex].position.z, 
													"time", LANE_CHANGE_TIME, 
													"onupdate", "CbLaneChange"));

			if (LaneAnim)
			{
				LaneAnim.Play("LaneLeft");
			}
			
			Sound.PlayParentedSoundAtLocation(Sound.eSoundID.lane_change_01, mTransform.position, mTransform);						
		}
		else if (inDir < 0 && nLaneIndex > 0)
		{
			nLaneIndex--;
			
			Vector3 theStartPos = mRigidbody.position;

			iTween.ValueTo(gameObject, iTween.Hash(	"from", theStartPos.z,							
													"to", Level.mInstance.Lanes[nLaneIndex].position.z, 
													"time", LANE_CHANGE_TIME, 
													"onupdate", "CbLaneChange"));
													
			if (LaneAnim)
			{
				LaneAnim.Play("LaneRight");
			}

			Sound.PlayParentedSoundAtLocation(Sound.eSoundID.lane_change_01, mTransform.position, mTransform);						
		}
	}
	
	void CbLaneChange(float inValue)
	{
		// Only z is overwritten, so x and y keep following the physics during the lane tween.
		Vector3 theBikerPos = mRigidbody.position;
		theBikerPos.z = inValue;
		mRigidbody.position = theBikerPos;
	}
	
	void PickLane()
	{
		if (BikerInput != eInput.AI)
		{
			return;
		}
		
		// Random.Range with ints excludes the upper bound, so the draw is 0 to 4: one chance in
		// five to move down, one in five to move up, three in five to stay.
		int theRnd = Random.Range(0, 5);
		if (theRnd == 0)
		{
			DoChangeLane(-1);
		}
		else if (theRnd == 1)
		{
			DoChangeLane(+1);
		}
		
		nPickLane++;
	}
	
	void PickLaneImmediate()
	{
		if (BikerInput != eInput.AI)
		{
			return;
		}
		
		// The draw is 0 or 1, so this always tries to move one lane, and it fails only at the edge
		// of the lanes.
		int theRnd = Random.Range(0, 2);
		if (theRnd == 0)
		{
			DoChangeLane(-1);
		}
		else if (theRnd == 1)
		{
			DoChangeLane(+1);
		}
	}

	void PickBoost()
	{
		if (BikerInput != eInput.AI || RacePlace >= 0)
		{
			return;
		}
		
		// There is a one-in-two chance of trying; DoSpeedBoost still needs full energy and the
		// Normal state.
		int theRnd = Random.Range(0, 2);
		if (theRnd == 0)
		{
			DoSpeedBoost();
		}
		
		nPickBoost++;
	}			
}
