// Replacement for the launcher of an outside weapon-system package that no registry serves, written
// from its callers: Shoot() spawns the projectile prefab at the launcher, facing and pushed along
// the launcher's forward direction.
using UnityEngine;

public class WeaponLauncher : MonoBehaviour
{
	public GameObject Missile;

	public void Shoot()
	{
		GameObject missile = (GameObject)Instantiate(Missile, transform.position, transform.rotation);
		Rigidbody body = missile.GetComponent<Rigidbody>();
		if (body)
			body.AddForce(transform.forward * 1000);
	}
}
