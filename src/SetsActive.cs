using UnityEngine;

/// <summary>
/// Marks the spot where the weapon can be changed; WeaponController reads doChangeWeapon.
/// </summary>
public class SetsActive : MonoBehaviour {
	
	public static bool doChangeWeapon;

	// Use this for initialization
	void Start () {
		// Static, so it is cleared at each scene start.
		doChangeWeapon = false;
	}
	
	void OnTriggerEnter(Collider other){
		doChangeWeapon = true;
	}
}
