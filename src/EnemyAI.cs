/*
 * Drives an enemy that walks toward its target point until a target trigger, or the static-enemy
 * setting, switches it to firing; it then turns toward the player and shoots at fixed intervals.
 * It acts only while the player has tapped, Control.startMove is set and no pause, level clear or
 * game over is flagged. Each shot spawns a short-lived bullet and, through a forward raycast,
 * lowers the static WeaponController.playerHealth by an amount chosen from the loaded level name.
 */
using UnityEngine;

public class EnemyAI : MonoBehaviour {
	
	public GameObject target;
	public AnimationClip walkAnim;
	public AnimationClip fireAnim;
	public GameObject targetPlayer;
	bool isFire;
	public GameObject bullet;
	public GameObject bulletPos;
	float fireRate;
	private float nextFire;
	public bool isStaticEnemy;
	RaycastHit hit;
	public GameObject bloodEffect;
	Vector3 direction;
	public AudioClip metalSound;

	// Use this for initialization
	void Start () {
		isFire = false;
		fireRate = 1.5f;
		nextFire = 0.0F;
		// Fire and death clips go on layers above the default one, so they take precedence over
		// the walk clip when both play.
		animation["Fire_standing"].layer = 1;
		animation["Die_knocked_forward"].layer = 1;
		animation["Daying_on_back"].layer = 2;
		if(isStaticEnemy){
			isFire = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(WeaponController.isTap && Control.startMove && !WeaponController.isPause && !WeaponController.isLevelClear && !WeaponController.isgameOver){
			if(isFire){
				
				
				 	if(!animation.IsPlaying("Daying_on_back") && !animation.IsPlaying("Die_knocked_forward")){
						animation.CrossFade(fireAnim.name, 0.2f, PlayMode.StopAll);
					}
				
				transform.rotation = Quaternion.Slerp(transform.rotation,Quaternion.LookRotation(targetPlayer.transform.position - transform.position),Time.deltaTime * 6);
            	// Keeps only the yaw, so the enemy stays upright while aiming.
            	transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,0);
				if(Time.time > nextFire){
                	// With fireRate 1.5, a shot at Time.time 10 blocks the next one until after
                	// 11.5.
                	nextFire = Time.time+fireRate;
					GameObject bulletIns = Instantiate(bullet, bulletPos.transform.position, transform.rotation) as GameObject;
					Rigidbody bulletInsRig = bulletIns.GetComponent<Rigidbody>();
					direction = bulletPos.transform.position - targetPlayer.transform.position;
					bulletInsRig.AddForce(-direction * 2000);
					Destroy(bulletInsRig.gameObject, 0.1f);
					// Damage comes from this ray, not the bullet: it starts 5 units above the
					// enemy and reaches 200 units straight ahead.
					if(Physics.Raycast(transform.position + new Vector3(0,5,0), transform.TransformDirection(Vector3.forward), out hit, 200)){
							Debug.DrawLine (transform.position, hit.point, Color.red);
							if(hit.collider.tag == "Player"){
								if(WeaponController.playerHealth >= 0f && Application.loadedLevelName == "Level 1"){
									WeaponController.playerHealth -= 0.16f;
								}
								if(Application.loadedLevelName == "Level 2.5"){
									WeaponController.playerHealth -= 0.25f;
								}
								if(Application.loadedLevelName == "Level 3"){
									WeaponController.playerHealth -= 0.25f;
								}else if(Application.loadedLevelName == "Level 4"){
									WeaponController.playerHealth -= 0.3f;
								}
								
								bloodEffect.SetActive(true);
								audio.PlayOneShot(metalSound);
							}else{
								bloodEffect.SetActive(false);
							}
							
					}else{
							bloodEffect.SetActive(false);
					}
					
				}
				
			}else{
				transform.position = Vector3.MoveTowards(transform.position,target.transform.position, 10*Time.deltaTime);
				if(!animation.IsPlaying(fireAnim.name)){
					animation.CrossFade(walkAnim.name, 0.2f, PlayMode.StopAll);
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider other){
		if(other.gameObject.tag == "target"){
			isFire = true;
		}
	}
}
