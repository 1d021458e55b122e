/*
 * Activates every object in BGObj and deactivates every object in NonBGObj while DeviceManager
 * reports a connection, and does the reverse otherwise, re-checking on enable, on resume from
 * pause and on the device's EvtConnection event.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformVisList : MonoBehaviour{
	
	public List<GameObject> BGObj = new List<GameObject>();
	public List<GameObject> NonBGObj = new List<GameObject>();
	
	BGDevice mBGDevice;
	
	// Use this for initialization
	void Start () {
		mBGDevice = DeviceManager.Instance.GetBGDevice();
	}
	
	/// <summary>
	/// Start runs after OnEnable, so the device is looked up here for the first subscription.
	/// </summary>
	void OnEnable() {	// workaround for bugfix (editor hotswap)
		// verify pointers
		if (null == mBGDevice) {
			mBGDevice = DeviceManager.Instance.GetBGDevice();
		}
		
		RegisterEvents();
		// handle what we need to do on load
		HandleBGBttnVisibility(DeviceManager.Instance.Connected());
	}

	void OnDisable(){
		UnRegisterEvents();
	}
	
	void OnDestroy() {
		UnRegisterEvents();
	}
	
	void OnApplicationPause(bool inPaused) {
		if (false == inPaused) {
			HandleBGBttnVisibility(DeviceManager.Instance.Connected());
		}
	}		
	
	void HandleBGBttnVisibility(bool bConnected){
		
		foreach(GameObject BG in BGObj){
			BG.SetActiveRecursively(bConnected);
			// PlatformHelper is asked for a texture by material name only when connected, and only
			// for objects that have a renderer.
			if (bConnected && BG.renderer) {
				PlatformHelper.m_Instance.GetTextureFromMaterialName(BG.renderer.material.name, BG.renderer);
			}
		}
		
		foreach(GameObject NonBG in NonBGObj){
			NonBG.SetActiveRecursively(!bConnected);
		}
	}
	
		// which spam to eat
	void RegisterEvents(){
		if(mBGDevice){
			// Remove-then-add leaves one subscription however often OnEnable runs.
			mBGDevice.EvtConnection -= HandleBGBttnVisibility;
			mBGDevice.EvtConnection += HandleBGBttnVisibility;						
		}
	}	
	
	void UnRegisterEvents(){
		if(mBGDevice){
			mBGDevice.EvtConnection -= HandleBGBttnVisibility;						
		}
	}
}
