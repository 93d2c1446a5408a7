using UnityEngine;

public class DestroyIntoPieces : MonoBehaviour {
	public GameObject debrisPrefab;
	public float force = 500.0f;
	public float radius = 15.0f;
	bool isHit;

	// Use this for initialization
	void Start () {
		isHit = false;
	}

	/// <summary>
	/// Every collision spawns another debris copy, scattered outward from the first contact point.
	/// </summary>
	void OnCollisionEnter(Collision col) {
		GameObject explosionGO = Instantiate(debrisPrefab, transform.position, transform.rotation) as GameObject;
	    
	    Vector3 position = col.contacts[0].point;
	    Component[] rbs = explosionGO.GetComponentsInChildren<Rigidbody>();
	    foreach (Rigidbody rb in rbs ) {
	      rb.AddExplosionForce(force, position, radius);
	    }
        isHit = true;
	}

	// Update is called once per frame
	void Update () {
		// Called every frame, but once hit the first call already fixes removal about one second later.
		if (isHit)
			Destroy(gameObject, 1.0f);
	}
}
