using UnityEngine;
using System.Collections;

public class Leaderboard : MonoBehaviour 
{
	private static Leaderboard theInstance;
	
	public const string sAccessFileLocations= "http://minigames.pixodev.com/PHP/";
	public const string sLeaderboardCar		= "leaderboardcar";
	public const string sLeaderboardMoto	= "leaderboardmoto";
	public const string sLeaderboardShooter	= "leaderboardshooter";
	
	public const string sLeaderboardShooterLevel1 = "leaderboardshooterlevel1";
	public const string sLeaderboardShooterLevel2 = "leaderboardshooterlevel2";
	public const string sLeaderboardShooterLevel3 = "leaderboardshooterlevel3";
	public const string sLeaderboardShooterLevel4 = "leaderboardshooterlevel4";
	public const string sLeaderboardShooterLevel5 = "leaderboardshooterlevel5";
	public const string sLeaderboardShooterLevel6 = "leaderboardshooterlevel6";
	
	public const string sLeaderboardTappper = "leaderboardtapper";
	public const string sLeaderboardTennis = "leaderboardtennis";
	
	public void Start()
	{
		DontDestroyOnLoad(this);
		theInstance = this;
		Register(null, null);
	}
	
	/**************************** Invokes ****/
	/**************************** Invokes ****/
    public delegate void OneStringParameter (string sResponse);
	/**************************** Invokes ****/
	/**************************** Invokes ****/
	/**************************** Invokes ****/

	
	/********************** GET GRAPH DATA ***********/
	/********************** GET GRAPH DATA ***********/
	/********************** GET GRAPH DATA ***********/
	public static void GetGraphData(string sTableName, OneStringParameter SuccessCB, OneStringParameter FailureCB)
	{
		string sDeviceID = GetUniqueID();
		theInstance.CoGetGraphData(sDeviceID, sTableName, SuccessCB, FailureCB);
	}
		
	public void CoGetGraphData(string sDeviceID, string sTableName, OneStringParameter SuccessCB, OneStringParameter FailureCB)
	{
		StartCoroutine(IGetGraphData(sDeviceID, sTableName, SuccessCB, FailureCB));	
	}
	
	IEnumerator IGetGraphData(string sDeviceID, string sTableName, OneStringParameter SuccessCB, OneStringParameter FailureCB)
	{	
		string sTotalURL = sAccessFileLocations + "GetMean.php?deviceid=" + sDeviceID + "&table=" + sTableName;
		WWW theData = new WWW(sTotalURL);
		yield return theData;
		
		if(theData.error != null)
		{
			if(null != FailureCB)
			{
				FailureCB(theData.error);
			}
		}
		else 
		{
			if(null != SuccessCB)
			{
				SuccessCB(theData.text);
			}
		}
	}
	/********************** GET GRAPH DATA **********/
	/********************** GET GRAPH DATA **********/
	/********************** GET GRAPH DATA **********/

	
	/********************** UPLOAD SCORE ***********/
	/********************** UPLOAD SCORE ***********/
	/********************** UPLOAD SCORE ***********/
	public static void UploadScore(string sTableName, int nScore, OneStringParameter SuccessCB, OneStringParameter FailureCB)
	{
		string sDeviceID = GetUniqueID();
		theInstance.CoUploadScore(sDeviceID, sTableName, nScore, SuccessCB, FailureCB);
	}
	
	public void CoUploadScore(string sDeviceID, string sTableName, int nScore, OneStringParameter SuccessCB, OneStringParameter FailureCB)
	{
		StartCoroutine(IUploadScore(sDeviceID, sTableName, nScore, SuccessCB, FailureCB));	
	}
	
	IEnumerator IUploadScore(string sDeviceID, string sTableName, int nScore, OneStringParameter SuccessCB, OneStringParameter FailureCB)
	{	
		string sTotalURL = sAccessFileLocations + "UploadScore.php?deviceid=" + sDeviceID + "&table=" + sTableName + "&score=" + nScore;
		WWW theData = new WWW(sTotalURL);
		yield return theData;
		
		if(theData.error != null)
		{
			if(null != FailureCB)
			{
				FailureCB(theData.error);
			}
		}
		else 
		{
			if(null != SuccessCB)
			{
				SuccessCB(theData.text);
			}
		}
	}
	/********************** UPLOAD SCORE **********/
	/********************** UPLOAD SCORE **********/
	/********************** UPLOAD SCORE **********/
		
	
	/********************** REGISTER ***********/
	/********************** REGISTER ***********/
	/********************** REGISTER ***********/
	public static void Register(OneStringParameter SuccessCB, OneStringParameter FailureCB)
	{
		string sDeviceID = GetUniqueID();	
		theInstance.StartingRegister(sDeviceID, SuccessCB, FailureCB);
	}
	
	public void StartingRegister(string sDeviceID, OneStringParameter SuccessCB, OneStringParameter FailureCB)
	{
		StartCoroutine(IRegister(sDeviceID, SuccessCB, FailureCB));	
	}
	
	IEnumerator IRegister(string sDeviceID, OneStringParameter SuccessCB, OneStringParameter FailureCB)
	{	
		string sTotalURL = sAccessFileLocations + "Register.php?deviceid=" + sDeviceID;
		WWW theData = new WWW(sTotalURL);
		yield return theData;
		
		if(theData.error != null)
		{
			if(null != FailureCB)
			{
				FailureCB(theData.error);
			}
		}
		else 
		{
			if(null != SuccessCB)
			{
				SuccessCB(theData.text);
			}
		}
	}
	/********************** REGISTER **********/
	/********************** REGISTER **********/
	/********************** REGISTER **********/
	
	
	
	private static string GetUniqueID()
	{
		string sDeviceID = "TESTTHIS";
#if(UNITY_IOS || UNITY_ANDROID)
		sDeviceID = SystemInfo.deviceUniqueIdentifier;
#endif
		return sDeviceID;
	}

}
