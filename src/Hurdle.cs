/*
 * Marks a placed track or scenery object with its type and converts it to and from the level file.
 * Save writes the type as an int and the world x as a float; Load reads the same pair in the same
 * order and passes it to Create. Create maps the type to a prefab path under Resources,
 * instantiates it at (x, 0, 0) and parents it under the given root. Only x is stored, so a
 * prefab's root y and z are replaced by zero on load.
 */
using System;
using System.IO;
using UnityEngine;

public class Hurdle : MonoBehaviour
{
	/// <summary>
	/// Stored in level files as its integer value, so inserting or reordering members changes what
	/// existing files load as. Members below HurdleSegmentEnd count as track hurdles in Editor and
	/// Level; the members after it are scenery.
	/// </summary>
	public enum eType
	{
		HurdleA,
		HurdleB,
		HurdleC,
		HurdleD,
		HurdleE,
		HurdleF,
		HurdleG,
		HurdleH,
		HurdleK,
		HurdleL,
		HurdleM,
		HurdleN,
		HurdleO,
		HurdleP,
		HurdleQ,
		HurdleR,
		HurdleS,
		/// <summary>
		/// Finish line. Editor copies the lap when one is placed, and Level takes the largest
		/// finish x as the race end.
		/// </summary>
		HurdleFinish,
		HurdleHb,
		HurdleMb,
		HurdleNb,
		HurdleI,
		HurdleJ,
		HurdleKb,
		HurdleLb,
		HurdleJb,
		HurdleWa,
		HurdleWb,
		HurdleWc,
		HurdleWd,
		/// <summary>
		/// Boundary value. Code compares against it with &lt;, so it is treated as neither track
		/// nor scenery there.
		/// </summary>
		HurdleSegmentEnd,
		AmbWallA,
		AmbWallB,
		AmbWallC,
		AmbWallD,
		AmbWallE,
		/// <summary>
		/// The Unused members have no case in Create, so Create returns null for them.
		/// </summary>
		AmbWallUnused1,
		AmbWallUnused2,
		AmbWallUnused3,
		AmbWallUnused4,
		AmbWallUnused5,
		AmbTunnelA,
		AmbTunnelB,
		AmbTunnelC,
		AmbTunnelUnused1,
		AmbTunnelUnused2,
		AmbTunnelUnused3,
		AmbTunnelUnused4,
		AmbTunnelUnused5,
		AmbBuildingA,
		AmbBuildingB,
		AmbBuildingC,
		AmbBuildingD,
		AmbBuildingE,
		AmbBuildingUnused1,
		AmbBuildingUnused2,
		AmbBuildingUnused3,
		AmbBuildingUnused4,
		AmbBuildingUnused5,
		AmbBillboardA,
		AmbBillboardB,
		AmbBillboardC,
		AmbBillboardUnused1,
		AmbBillboardUnused2,
		AmbBillboardUnused3,
		AmbBillboardUnused4,
		AmbBillboardUnused5
	}
	/// <summary>
	/// Written by Save and compared by Editor and Level to tell track hurdles, finishes and scenery
	/// apart.
	/// </summary>
	public eType			Type;

	public void Save(BinaryWriter inWriter)
	{
		inWriter.Write((int)Type);
		// World x, read back by Load right after the type.
		inWriter.Write(transform.position.x);
	}

	public static void Load(BinaryReader inReader, Transform inParent)
	{
		// Order must match Save: int type first, then float x. An int with no matching member
		// still casts and then matches no case in Create, which returns null.
		eType	type = (eType)inReader.ReadInt32();
		float	posX = inReader.ReadSingle();
		Create(type, posX, inParent);
	}

	/// <summary>
	/// Returns the new Hurdle, or null when the type has no prefab path.
	/// </summary>
	public static Hurdle Create(eType inType, float inPosX, Transform inParent)
	{
		string	hurdleName = string.Empty;
		switch (inType)
		{
		case eType.HurdleA:			hurdleName = "Prefabs/Hurdles/HurdleA";			break;
		case eType.HurdleB:			hurdleName = "Prefabs/Hurdles/HurdleB";			break;
		case eType.HurdleC:			hurdleName = "Prefabs/Hurdles/HurdleC";			break;
		case eType.HurdleD:			hurdleName = "Prefabs/Hurdles/HurdleD";			break;
		case eType.HurdleE:			hurdleName = "Prefabs/Hurdles/HurdleE";			break;
		case eType.HurdleF:			hurdleName = "Prefabs/Hurdles/HurdleF";			break;
		case eType.HurdleG:			hurdleName = "Prefabs/Hurdles/HurdleG";			break;
		case eType.HurdleH:			hurdleName = "Prefabs/Hurdles/HurdleH";			break;
		case eType.HurdleK:			hurdleName = "Prefabs/Hurdles/HurdleK";			break;
		case eType.HurdleL:			hurdleName = "Prefabs/Hurdles/HurdleL";			break;
		case eType.HurdleM:			hurdleName = "Prefabs/Hurdles/HurdleM";			break;
		case eType.HurdleN:			hurdleName = "Prefabs/Hurdles/HurdleN";			break;
		case eType.HurdleO:			hurdleName = "Prefabs/Hurdles/HurdleO";			break;
		case eType.HurdleP:			hurdleName = "Prefabs/Hurdles/HurdleP";			break;
		case eType.HurdleQ:			hurdleName = "Prefabs/Hurdles/HurdleQ";			break;
		case eType.HurdleR:			hurdleName = "Prefabs/Hurdles/HurdleR";			break;
		case eType.HurdleS:			hurdleName = "Prefabs/Hurdles/HurdleS";			break;
		case eType.HurdleFinish:	hurdleName = "Prefabs/Hurdles/HurdleFinish";	break;
		case eType.HurdleHb:		hurdleName = "Prefabs/Hurdles/HurdleHb";		break;
		case eType.HurdleMb:		hurdleName = "Prefabs/Hurdles/HurdleMb";		break;
		case eType.HurdleNb:		hurdleName = "Prefabs/Hurdles/HurdleNb";		break;
		case eType.HurdleI:			hurdleName = "Prefabs/Hurdles/HurdleI";			break;
		case eType.HurdleJ:			hurdleName = "Prefabs/Hurdles/HurdleJ";			break;
		case eType.HurdleKb:		hurdleName = "Prefabs/Hurdles/HurdleKb";		break;
		case eType.HurdleLb:		hurdleName = "Prefabs/Hurdles/HurdleLb";		break;
		case eType.HurdleJb:		hurdleName = "Prefabs/Hurdles/HurdleJb";		break;
		case eType.HurdleWa:		hurdleName = "Prefabs/Hurdles/HurdleWa";		break;
		case eType.HurdleWb:		hurdleName = "Prefabs/Hurdles/HurdleWb";		break;
		case eType.HurdleWc:		hurdleName = "Prefabs/Hurdles/HurdleWc";		break;
		case eType.HurdleWd:		hurdleName = "Prefabs/Hurdles/HurdleWd";		break;
		case eType.HurdleSegmentEnd:hurdleName = "Prefabs/Hurdles/HurdleSegmentEnd";		break;
		case eType.AmbWallA:		hurdleName = "Prefabs/Hurdles/AmbWallA";		break;
		case eType.AmbWallB:		hurdleName = "Prefabs/Hurdles/AmbWallB";		break;
		case eType.AmbWallC:		hurdleName = "Prefabs/Hurdles/AmbWallC";		break;
		case eType.AmbWallD:		hurdleName = "Prefabs/Hurdles/AmbWallD";		break;
		case eType.AmbWallE:		hurdleName = "Prefabs/Hurdles/AmbWallE";		break;
		case eType.AmbTunnelA:		hurdleName = "Prefabs/Hurdles/AmbTunnelA";		break;
		case eType.AmbTunnelB:		hurdleName = "Prefabs/Hurdles/AmbTunnelB";		break;
		case eType.AmbTunnelC:		hurdleName = "Prefabs/Hurdles/AmbTunnelC";		break;
		case eType.AmbBuildingA:	hurdleName = "Prefabs/Hurdles/AmbBuildingA";	break;
		case eType.AmbBuildingB:	hurdleName = "Prefabs/Hurdles/AmbBuildingB";	break;
		case eType.AmbBuildingC:	hurdleName = "Prefabs/Hurdles/AmbBuildingC";	break;
		case eType.AmbBuildingD:	hurdleName = "Prefabs/Hurdles/AmbBuildingD";	break;
		case eType.AmbBuildingE:	hurdleName = "Prefabs/Hurdles/AmbBuildingE";	break;
		case eType.AmbBillboardA:	hurdleName = "Prefabs/Hurdles/AmbBillboardA";	break;
		case eType.AmbBillboardB:	hurdleName = "Prefabs/Hurdles/AmbBillboardB";	break;
		case eType.AmbBillboardC:	hurdleName = "Prefabs/Hurdles/AmbBillboardC";	break;
		}
		if (hurdleName.Length > 0)
		{
			Vector3		pos = Vector3.zero;
			pos.x = inPosX;
			// The path is relative to a Resources folder. Rotation is always identity.
			GameObject	obj = (GameObject)Instantiate(Resources.Load(hurdleName), pos, Quaternion.identity);
			Hurdle		hurdle = obj.GetComponent<Hurdle>();
			// Setting parent keeps the world position, so the saved x stays the same as the placed
			// x.
			obj.transform.parent = inParent;
			return hurdle;
		}
		return null;
	}
}
