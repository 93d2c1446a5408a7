/*
 * Moves this object each frame only while WeaponController reports a tap and no pause, level clear
 * or game over, and shares the static doJump and startMove flags with other scripts. Trigger hits
 * with tagged points set those flags; touching PathEnd ends the game.
 */
using UnityEngine;

public class Control : MonoBehaviour {
	
	public float speed;
	string phase;
	public GameObject target;
	public static bool doJump;
	public static bool startMove;
	public GameObject firstPoint;

	// Use this for initialization
	void Start () {
		doJump = false;
		// Levels with build index below 3 hold still until the firstPoint trigger sets startMove;
		// later levels start moving at once.
		if(Application.loadedLevel < 3){
			startMove = false;
		}else{
			startMove = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(WeaponController.isTap && !WeaponController.isPause && !WeaponController.isLevelClear && !WeaponController.isgameOver){
			if(gameObject.name == "Train" && startMove){
				transform.Translate(speed * Time.deltaTime,0, 0);	
			}else if(WeaponController.isJump){
				transform.position = Vector3.MoveTowards(transform.position,target.transform.position, 20*Time.deltaTime);
			}else{
				
				if(!startMove){
					transform.position = Vector3.MoveTowards(transform.position,firstPoint.transform.position, 10*Time.deltaTime);
				}else{
					transform.Translate(0,0, -speed * Time.deltaTime);
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider other){
		if(other.gameObject.tag == "target"){
			doJump = true;
		}else if(other.gameObject.tag == "firstPoint"){
			startMove = true;
		}
	}
	
	void OnCollisionEnter(	Collision other){
		print("ere"+other.gameObject.name);
		if(other.gameObject.name == "PathEnd"){
			WeaponController.isgameOver = true;
		}
	}
}
