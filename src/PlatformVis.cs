/*
 * Shows GojiRoot and hides OtherRoot while DeviceManager reports a connection, and does the
 * reverse otherwise, re-checking on enable, on resume from pause, on the device's EvtConnection
 * event and through the public DoCheck.
 */
using UnityEngine;

public class PlatformVis : MonoBehaviour{
	
	public GameObject GojiRoot;
	public GameObject OtherRoot;
	
	BGDevice mBGDevice;
	
	// Use this for initialization
	void Start () {
		mBGDevice = DeviceManager.Instance.GetBGDevice();
	}
	
	/// <summary>
	/// OnEnable runs before Start, so the device is also fetched here; otherwise the first
	/// RegisterEvents would find no device and skip subscribing.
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
			DoCheck();
		}
	}		
	
	public void DoCheck(){
		HandleBGBttnVisibility(DeviceManager.Instance.Connected());
	}
	
	void HandleBGBttnVisibility(bool bConnected){
		// Both roots must be assigned, or visibility is left unchanged.
		if (GojiRoot && OtherRoot) {
			if (bConnected) {
				GojiRoot.SetActiveRecursively(true);
				if (bConnected && GojiRoot.renderer) {
					PlatformHelper.m_Instance.GetTextureFromMaterialName(GojiRoot.renderer.material.name, GojiRoot.renderer);
				}
				OtherRoot.SetActiveRecursively(false);
			}
			else {
				GojiRoot.SetActiveRecursively(false);
				OtherRoot.SetActiveRecursively(true);
			}
		}
	}
	
		// which spam to eat
	void RegisterEvents(){
		if(mBGDevice){
			// Removing first keeps a single subscription across repeated enables, since removing a
			// handler that is not attached is a no-op.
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
