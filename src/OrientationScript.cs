using UnityEngine;

public class OrientationScript : MonoBehaviour {
	private DeviceOrientation orientation;

	// Use this for initialization
	void Start () {
						// Autorotation is turned off before the orientation is adjusted.
						ToggleAutorotate(false);
				AdjustOrientation();
	}
	
	// Update is called once per frame
	void Update () {
	}

	static public void ToggleAutorotate(bool bIsEnabled){

	}

	void AdjustOrientation(){
	}
}
