using UnityEngine;

/// <summary>
/// Health of a Level 3 prop; WeaponController's hit ray lowers it by 10 a frame.
/// </summary>
public class TankHealth : MonoBehaviour {
	
	public float health = 100;

	// Update is called once per frame
	void Update () {
		// Removing the prop at 0 lets Level 3 count it as cleared.
		if(health <= 0){
			Destroy(gameObject);
		}
	}
}
