/*
 * Shows where a score sits on a bell curve of leaderboard results. Show activates the graph and
 * requests statistics through Leaderboard.GetGraphData; the success callback parses mean,
 * deviation, min, max and your score from JSON and hands them to CreateBellCurve. That method
 * samples the normal curve at every integer score, thins the samples, draws them and points label
 * lines at the curve. Hide clears the point lists so each showing starts empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Graph : MonoBehaviour {

	private static Graph mInstance;
	public LineRenderer theLineForTheGraph;
	public LineRenderer theLineYou;
	public LineRenderer theLineLow;
	public LineRenderer theLineHigh;
	public LineRenderer theLineAvg;
	public Camera theCamera;
	
	public TextMesh theLow;
	public TextMesh theHigh;
	public TextMesh theMean;
	public TextMesh theYou;
	private List<Vector3> theDataPoints = new List<Vector3>();
	private List<Vector3> theScaledDataPoints = new List<Vector3>();
	/// <summary>
	/// Thinning stride for the curve, set by SmallerNumber as a side effect and then capped in
	/// CreateBellCurve.
	/// </summary>
	private int nSamplingStep;
	
	// Use this for initialization
	public void Start () {
		mInstance = this;
		Hide();
	}
	
	public static void Hide()
	{
		if(null != mInstance)
		{
			// Turns off all children but keeps the root GameObject itself active.
			mInstance.gameObject.SetActiveRecursively(false);
			mInstance.gameObject.active = true;
			// CreateBellCurve only appends, so clearing here keeps points from an earlier showing
			// out of the next curve.
			mInstance.theDataPoints.Clear();
			mInstance.theScaledDataPoints.Clear();
			mInstance.theLineForTheGraph.SetVertexCount(0);
			mInstance.theLineYou.SetVertexCount(0);
		}
	}
	
	public static void Show(string sLeaderboardTableName)
	{
		if(null != mInstance)
		{
			mInstance.gameObject.SetActiveRecursively(true);
			Leaderboard.GetGraphData(sLeaderboardTableName, mInstance.GetLeaderResponseSuccess, mInstance.GetLeaderResponseFailed);
		}
	}
	
	private void CreateBellCurve (float fMean, float fStandardDeviation, float fMin, float fMax, float fYou) {
		double stdDevD = fStandardDeviation;	// Standard deviation - yes, you really do have to recalc in the loop - so just double preccise it so we can do that
		
		theLow.text = "Low\n" + fMin;
		theHigh.text = "High\n" + fMax;
		theMean.text = "Average\n" + fMean;
		theYou.text = "You\n" + fYou;
		
		// Must run before the sampling below, since it also sets nSamplingStep: a max of 500
		// returns 100 here and sets a stride of 30.
		int nSmallerNumber = SmallerNumber(fMax);	// Ex: if a 500 is the max number found.  We want to round by 100 for graph
		float fDiffValue = fMax - fMin;
		// Widens the range by 5% on each side: min 100 and max 500 become 80 to 520, giving 440
		// integer samples.
		int nScaledMin = (int)(fMin - (fDiffValue * 0.05f));
		int nScaledMax = (int)Math.Ceiling(fMax + (fDiffValue * 0.05f));	// Rounded up, so a small range still has a point past fMax
		int nStepSize = (nScaledMax - nScaledMin) / nSmallerNumber;
		
		theLineYou.SetVertexCount(2);
		theLineLow.SetVertexCount(2);
		theLineHigh.SetVertexCount(2);

        Vector2 screenMin = theCamera.ScreenToWorldPoint(new Vector3(0, 0, transform.position.z));
        Vector2 screenMax = theCamera.ScreenToWorldPoint(new Vector3(theCamera.pixelWidth, theCamera.pixelHeight , transform.position.z));
		float fScaleX = (screenMax.x - screenMin.x) / (nScaledMax - nScaledMin);
		float fScaleY = (screenMax.y - screenMin.y) / (fMean);
		
		float fOffsetX = fScaleX;
		theLineForTheGraph.useWorldSpace = true;
		
		if(fMin != fMax )
		{
			for (int i = nScaledMin; i < nScaledMax; i++) 
			{
				// Scale this with graph - display this for debugging purposes
                double factor = 1.0 / (Mathf.Sqrt(2 * Mathf.PI) * stdDevD);
                double power = System.Math.Exp(-(System.Math.Pow(i - fMean, 2.0) / (2 * stdDevD * stdDevD)));

                // Multiplying the density by the deviation cancels it out, so the curve's height
                // never exceeds 1/√(2π) ≈ 0.399 whatever the spread of scores.
                float fFinalValue = (float)(factor * power) * fStandardDeviation;
                Vector3 pt = new Vector3(fOffsetX, fFinalValue, 0);
                fOffsetX += fScaleX;
                theScaledDataPoints.Add(pt);
			}
			
			// Scores are whole numbers, so there are at least two points: a small range takes a smaller step.
			nSamplingStep = Math.Min(nSamplingStep, theScaledDataPoints.Count / 2);
			for (int l = 0; l < theScaledDataPoints.Count; l++) 
			{
                // Due to the massive numbers across the board... we need to shrink this graph down before displaying it.
				if(((l + (nSamplingStep)) % (nSamplingStep)) == 0 && ((l+(nSamplingStep) < theScaledDataPoints.Count)))
				{
                   
					theDataPoints.Add(theScaledDataPoints[l+(nSamplingStep)]);
				}
			}
			
            theLineForTheGraph.SetVertexCount(theDataPoints.Count);
            for (int i = 0; i < theDataPoints.Count; i++) 
			{
                theLineForTheGraph.SetPosition(i, theDataPoints[i]);
            }
			
			// Last - set yours and the graph	-	 Graph should be somewhere near the middle
			int nGraphMiddle = theDataPoints.Count/2;
			theCamera.transform.position = new Vector3(theDataPoints[nGraphMiddle].x, theDataPoints[nGraphMiddle].y - .3f , -2);
			theCamera.transform.parent = theLineForTheGraph.transform;
			
			// Set up the lines from the labels to the curve
			theLineYou.SetPosition(0, theYou.transform.position);
			// Index i of the unthinned list holds score nScaledMin + i, so subtracting nScaledMin
			// maps a score to its point; your score is clamped at index 0.
			theLineYou.SetPosition(1, theScaledDataPoints[(int)Mathf.Max(fYou - nScaledMin, 0)]);
			
			theLineHigh.SetPosition(0,theHigh.transform.position);
			theLineHigh.SetPosition(1, theScaledDataPoints[(int)fMax - nScaledMin]);
			
			theLineLow.SetPosition(0, theLow.transform.position);
			theLineLow.SetPosition(1, theScaledDataPoints[(int)fMin - nScaledMin]);
			
			theLineAvg.SetPosition(0, theMean.transform.position);
			theLineAvg.SetPosition(1, theScaledDataPoints[(int)fMean - nScaledMin]);
		}
		
		// With equal min and max no curve is built, so the label lines are hidden.
		if(fMin == fMax)
		{
			theLineYou.SetVertexCount(0);
			theLineLow.SetVertexCount(0);
			theLineHigh.SetVertexCount(0);
		}
   }


	private int SmallerNumber(float fMaxNumber)
	{
		int nRoundedMax = Mathf.RoundToInt(fMaxNumber);
		
		string sMaxNumber = ""+nRoundedMax;	// Ex "500"
		string sNewNumber = "1";
		
		nSamplingStep = 0;
		// Counts the digits of the rounded max, then pads "1" with zeros to that length: 500 has 3
		// digits, giving 100 and a stride of 30.
		int nLength = sMaxNumber.Length;
		for (int i = 0; i < nLength; i++) {
			nSamplingStep+=1;
		}
		
		sNewNumber = sNewNumber.PadRight(nSamplingStep,'0');
		nSamplingStep = nSamplingStep * 10;
		// Start with like 500, 2 zeros after that we want sNewNumber = 100
		// The higher the number, the fewer points we have
		return int.Parse(sNewNumber);
	}

	private void GetLeaderResponseSuccess(string sJSON)
	{
		double mean = 0;

		double stdDev = 0;

		double mymin = 0;

		double mymax = 0;
		double dScoreData = 0;
		
		// Each record in the array overwrites the previous values, so only the last one is drawn;
		// if nothing parses, every value stays 0 and no curve is built.
		ArrayList parsedResult = (ArrayList)MiniJSON.JsonDecode(sJSON);

	  	if (parsedResult != null) 
		{
		   foreach (Hashtable line in parsedResult) 
		   {
	  			mean = Convert.ToDouble(line["mean"].ToString());

				stdDev = Convert.ToDouble(line["stddev"].ToString());

				mymin = Convert.ToDouble(line["min"].ToString());

				mymax = Convert.ToDouble(line["max"].ToString());
				// A non-numeric "you" value falls back to a score of 0.
				bool bSucceeded = double.TryParse(line["you"].ToString(), out dScoreData);
				if(bSucceeded)
				{
					dScoreData = Convert.ToDouble(line["you"].ToString());
				}
				else
				{
					dScoreData = 0;
				}
		   }
    	}
		CreateBellCurve((float)mean, (float)stdDev, (float)mymin, (float)mymax, (float)dScoreData);
	}
	
	private void GetLeaderResponseFailed(string sJSON)
	{
	}

}
