using UnityEngine;

public class PlatformHelper : MonoBehaviour 
{
	[System.Serializable]
	public struct ControlMap
	{
		public string MaterialName;
		public Texture V1Texture;
		public Texture V2Texture;
	}

	//Expose the map for us to populate in the inspector
	public ControlMap[] PlatformVersionControlMap;
	
	public static PlatformHelper m_Instance = null;
	
	/// <summary>
	/// The first instance seen in Awake, OnEnable or Start becomes the shared instance. Later
	/// instances never replace it.
	/// </summary>
	private void Start ()
	{
		if(null == m_Instance)
		{
			Debug.Log ("Create On Start");
			m_Instance = this;
		}
	}
	
	private void Awake()
	{

		if(null == m_Instance)
		{
			Debug.Log ("Create On Awake");
			m_Instance = this;
		}
	}
	
	private void OnEnable()
	{
		if(null == m_Instance)
		{
			Debug.Log ("Create On Enable");
			m_Instance = this;
		}		
	}
	
	/// <summary>
	/// Unity appends " (Instance)" to names of per-renderer material copies. Both spaces and that
	/// suffix are stripped before comparing. Nothing changes when no controller is connected or no
	/// entry matches. Any version other than 2 gets the V1 texture.
	/// </summary>
	public void GetTextureFromMaterialName(string sName, Renderer rRenderer)
	{
		//Remove any cruft that can get prefixed or suffixed to our name
		sName = sName.Replace(" ", string.Empty);
		sName = sName.Replace("(Instance)", string.Empty);
		
		//Search for a texture to use for the given name and our device version
		for(int index=0; index < PlatformVersionControlMap.Length; index++)
		{		
			if(sName == PlatformVersionControlMap[index].MaterialName &&
				DeviceManager.Instance.Connected())
			{			
				if(2 == DeviceManager.Instance.ControllerVersion())
				{
					rRenderer.material.mainTexture = PlatformVersionControlMap[index].V2Texture;
					break;
				}
				else
				{
					rRenderer.material.mainTexture = PlatformVersionControlMap[index].V1Texture;
					break;
				}
			}
		}
	}
}
