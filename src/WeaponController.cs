/*
 * Runs a level's shooting, win and loss checks and its immediate-mode HUD. Each frame, Update
 * handles the Escape pause toggle and fires the selected WeaponLauncher from WeaponLists. The
 * object named "EnemyCar" fires on a timer; other instances end the game when a short downward ray
 * touches "Terrain", and touches inside fireRect fire the current weapon. While isShoot is set, a
 * forward ray kills "Enemy"-tagged targets or damages props. The static flags and playerHealth are
 * shared by every instance and other scripts. OnGUI draws only on "HeadPart", turning those flags
 * into the tap-to-play, pause, game-over and mission-clear screens, while ShowLevelClear stores
 * progress in PlayerPrefs.
 */
using UnityEngine;

public class WeaponController : MonoBehaviour 
{
	public GameObject[] WeaponLists;
	/// <summary>
	/// Index into WeaponLists. Every fire path checks that it is below the length and that the slot
	/// is non-null, but a negative value is not checked.
	/// </summary>
	public int CurrentWeapon;
	/// <summary>
	/// Compared against Touch.position, whose origin is the bottom-left corner, so its y of 5% of
	/// the height is measured from the bottom of the screen, unlike the GUI rects.
	/// </summary>
	private Rect fireRect;
	public GameObject bullet;
	public GameObject bulletPos;
	/// <summary>
	/// Set by touches on fireRect. While true, Update casts a forward ray every frame. Shoot clears
	/// it.
	/// </summary>
	private bool isShoot;
	private RaycastHit hit;
	public GameObject bulletEffect;
	/// <summary>
	/// Random.Range with int arguments excludes the maximum, so this is 0 or 1 and picks one of the
	/// two death clips.
	/// </summary>
	private int RandomNo;
	/// <summary>
	/// Allows at most one bulletEffect spawn until FalseCondition clears it 1 s later.
	/// </summary>
	private bool isSpawn;
	public static bool isDead;
	private GameObject[] gos;
	public static bool isLevelClear;
	public static bool isgameOver;
	public static bool isTap;
	public static bool isPause;
	public static bool isChangeWeapon;
	private bool isShowAd;
	private bool isShowAd1;
	private Rect tapRect;
	private Rect ResumeRect,MenuRect,RestartRect;
	private Rect RestartRectGOver,MenuRectGOver;
	public Texture aim;
	public Texture fire;
	public Texture pauseBg;
	public Texture gameOverBg;
	public Texture missiontBg;
	public Texture touchPlayBg;
	public Texture pauseTex;
	public Texture gameOverTex;
	public Texture missionClearTex;
	/// <summary>
	/// Seconds between timed shots of the "EnemyCar" instance. nextFire holds the Time.time at
	/// which the next one is allowed.
	/// </summary>
	private float fireRate = 3.5f;
	private float nextFire = 0.0f;
	private float rayRate = 4.5f;
	private float nextrayRate = 0.0f;
	/// <summary>
	/// Set to 100 only by the "HeadPart" instance's Start. Zero or less makes Update flag game
	/// over, and OnGUI sizes the health bar from it.
	/// </summary>
	public static float playerHealth;
	private float btnHealthX;
	private float btnHealthY;
	private float btnHealthXsec;
	private float btnHealthYsec;
	private float btnHealthWidth;
	private float btnHealthHeight;
	public Texture clockBG;
	public Texture clockFG;
	private int INITIAL_HEALTH = 1000;
	public static float currentHealth = 1000f;
	public Texture skull;
	public Texture decoration;
	private float newBarWidth;
	public AudioClip die;
	public GUISkin mySkin;
	public GameObject Canvas;
	public GameObject JumpCanvas;
	public GameObject changeWeaponCanvas;
	public GameObject messile;
	private Vector3 direction;
	public static bool isJump;
	/// <summary>
	/// Set by the jump button in OnGUI. It hides both prompts and prevents the jump-timeout game
	/// over.
	/// </summary>
	private bool jumpDone;
	/// <summary>
	/// myTimer counts seconds of the jump prompt and myTimer1 counts seconds of the change-weapon
	/// prompt. Each prompt shows only for its first 5 s.
	/// </summary>
	private float myTimer=0.0f;
	private float myTimer1=0.0f;
	public GameObject player;
	public ParticleEmitter sparkParticles;
	public ParticleEmitter hitSpark;
	public ParticleEmitter tracerParticles;
	public ParticleEmitter slowSmokeParticles;
	public ParticleEmitter muzzleSmokeParticles;
	public ParticleEmitter fastSmokeParticles;
	public ParticleEmitter debrisParticles;

	private Heyzap.HZBannerShowOptions showOptions;

	private bool shootEnemy;

	void Start()
	{
		fireRect = new Rect(Screen.width * 0.85f, Screen.height*0.05f, Screen.width*0.12f, Screen.width*0.12f);
		tapRect = new Rect(0,0,Screen.width,Screen.height);

		// Menu buttons are 40% of the screen width, with height kept at the art's 621:73 ratio. On
		// a 1280-pixel-wide screen that gives 512 by about 60.2 pixels.
		ResumeRect = new Rect(Screen.width * 0.3f, Screen.height * 0.40f, Screen.width * 0.4f, Screen.width * 0.4f * 73f / 621f);
		MenuRect = new Rect(Screen.width * 0.3f, Screen.height * 0.60f, Screen.width * 0.4f, Screen.width * 0.4f * 73f / 621f);
		RestartRect = new Rect(Screen.width * 0.3f, Screen.height * 0.50f, Screen.width * 0.4f, Screen.width * 0.4f * 73f / 621f);

		RestartRectGOver = new Rect(Screen.width * 0.3f, Screen.height * 0.45f, Screen.width * 0.4f, Screen.width * 0.4f * 73f / 621f);
		MenuRectGOver = new Rect(Screen.width * 0.3f, Screen.height * 0.55f, Screen.width * 0.4f, Screen.width * 0.4f * 73f / 621f);

		isShoot = false;
		RandomNo = 0;
		isSpawn = false;
		isDead = false;
		isLevelClear = false;
		isPause = false;
		isgameOver = false;
		shootEnemy = false;

		// Only "HeadPart" resets isTap and playerHealth, whereas every instance's Start resets the
		// other static flags.
		if(gameObject.name == "HeadPart")
		{
			isTap = false;
			playerHealth = 100;
		}
		

		isChangeWeapon = false;

		fireRate = 3.5f;
		rayRate = 4.5f;
		nextFire = 0.0f;
		nextrayRate = 0.0f;

		// Time.timeScale survives scene loads. The game-over restart button does not reset it, so
		// this line is what unfreezes a reloaded level.
		Time.timeScale = 1;

		currentHealth = 0;

		isJump = false;
		jumpDone = false;
		myTimer = 0.0f;
		myTimer1 = 0.0f;
		btnHealthWidth = Screen.height * 0.332f;
		btnHealthHeight = Screen.height * 0.043f;
		btnHealthX = Screen.height * 0.02f;
		btnHealthY = Screen.height * 0.03f;

		isShowAd = true;
		isShowAd1 = true;

		// Ads use a top banner. Any banner left showing from the previous scene is hidden.
		showOptions = new Heyzap.HZBannerShowOptions();
		showOptions.Position = "top";
		Heyzap.HZBannerAd.Hide();
	}
	
	// Update is called once per frame
	void Update () 
	{
		fireRect = new Rect(Screen.width * 0.85f, Screen.height*0.05f, Screen.width*0.12f, Screen.width*0.12f);

		// Escape toggles pause. A time scale of 0 stops Time.deltaTime timers and pending Invoke
		// calls, but OnGUI keeps running.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			isPause = !isPause;
			
			if(isPause)
			{
				Time.timeScale = 0;
				
			}
			else
			{
				Time.timeScale = 1;
			}
		}

		print("shootEnemy "+shootEnemy);
		// Gameplay input runs only after the first tap and while the game is not paused or ended.
		// Volume is re-applied every frame from the "SoundOn" preference.
		if(isTap && !isPause && !isLevelClear && !isgameOver)
		{
			if(PlayerPrefs.GetString("SoundOn") == "True") 
			{
				AudioListener.volume = 1;
			}
			else
			{
				AudioListener.volume = 0;
			}

			if(gameObject.name == "EnemyCar") 
			{
				// With fireRate 3.5, a shot at Time.time 10.2 allows the next one at 13.7.
				if(Time.time > nextFire)
				{
					nextFire = Time.time + fireRate;
					if(CurrentWeapon < WeaponLists.Length && WeaponLists[CurrentWeapon] != null)
					{
						WeaponLists[CurrentWeapon].gameObject.GetComponent<WeaponLauncher>().Shoot();
					}
					
				}
			}
			else
			{
				if(Physics.Raycast(bulletPos.transform.position,bulletPos.transform.TransformDirection(Vector3.down),out hit,5))
				{
					Debug.DrawLine (bulletPos.transform.position, hit.point, Color.red);
					if(hit.collider.gameObject.name == "Terrain")
					{
						isgameOver = true;
					}
				}

			}

			// The change-weapon canvas stays visible while myTimer1 is under 5 s and no jump has
			// happened. After that it is hidden.
			if(SetsActive.doChangeWeapon)
			{
				myTimer1 += Time.deltaTime;
				if(myTimer1 < 5.0f && !jumpDone)
				{
					changeWeaponCanvas.SetActive(true);
				}
				else
				{
					changeWeaponCanvas.SetActive(false);
				}
				
			}

			for(int i = 0;i < Input.touchCount;i++)
			{
				
				Touch t = Input.GetTouch (i);
				
				// On Began, the launcher fires, then Shoot fires it again and clears isShoot.
				// isShoot is then set true again, so the forward ray still runs this frame, and
				// continue skips the checks below.
				if(fireRect.Contains(t.position))
				{
					if(Input.GetTouch (i).phase == TouchPhase.Began)
					{
						if(CurrentWeapon < WeaponLists.Length && WeaponLists[CurrentWeapon] != null)
						{
							WeaponLists[CurrentWeapon].gameObject.GetComponent<WeaponLauncher>().Shoot();
						}
						Shoot();
						isShoot = true;
						continue;
					}
				}
				
				// For other phases with no Shoot pending, the weapon fires at once and Shoot is
				// scheduled 0.2 s later, so a held touch repeats at about that interval. While
				// Shoot is pending, an Ended touch cancels it and clears isShoot.
				if(fireRect.Contains(Input.GetTouch (i).position) && !IsInvoking("Shoot"))
				{
					if(CurrentWeapon < WeaponLists.Length && WeaponLists[CurrentWeapon] != null)
					{
						WeaponLists[CurrentWeapon].gameObject.GetComponent<WeaponLauncher>().Shoot();
					}
					Invoke ("Shoot",0.2f);
					isShoot = true;
					
				}
				else if(fireRect.Contains(t.position))
				{
					if(Input.GetTouch (i).phase == TouchPhase.Ended)
					{
						CancelInvoke ("Shoot");
						isShoot = false;
					}
				}		
			}
		}
		
		
		// Level 3 counts "prop" objects as targets, while other levels count "Enemy" objects. A
		// hit enemy is untagged, so it leaves this count at once.
		if(Application.loadedLevelName == "Level 3")
		{
			gos = GameObject.FindGameObjectsWithTag("prop");
		} 
		else
		{
			gos = GameObject.FindGameObjectsWithTag("Enemy");
		}
		

		// On "Level 4" this branch runs even with targets left. Because it runs every frame, Level
		// 3 queues another ShowLevelClear call on each pass.
		if(gos.Length <= 0 || Application.loadedLevelName == "Level 4")
		{
			if(Application.loadedLevelName == "Level 3")
			{
				Invoke("ShowLevelClear",2);
			}

			Canvas.SetActive(false);
			isJump = true;
			// The jump prompt lasts 5 s. If it times out without jumpDone, the game is lost.
			if(Control.doJump)
			{	
				myTimer += Time.deltaTime;
				if(myTimer < 5.0f && !jumpDone) 
				{
					JumpCanvas.SetActive(true);
				}
				else
				{
					JumpCanvas.SetActive(false);
					if(!jumpDone)
					{
						isgameOver = true;
					}

				}
			}
		}
		
		if(playerHealth <= 0)
		{
			isgameOver = true;
		}
		
		if(isShoot)
		{
			// The 100-unit forward ray from bulletPos is cast every frame for as long as isShoot
			// stays true.
			if(Physics.Raycast(bulletPos.transform.position,bulletPos.transform.TransformDirection(Vector3.forward),out hit,100))
			{
				Debug.DrawLine (bulletPos.transform.position, hit.point, Color.red);
				ImpactEffects(hit);
				if(hit.collider.tag == "Enemy")
				{
					// Set on an enemy hit. ImpactEffects then emits no effects until
					// FalseCondition resets it after 1 s.
					shootEnemy = true;
					RandomNo = Random.Range(0,2);
					// Untagging means later rays see this collider as neither "Enemy" nor "prop"
					// while it plays its death clip.
					hit.collider.tag = "Untagged";
					if(!isSpawn)
					{
						Instantiate(bulletEffect,hit.point,Quaternion.identity);
						Invoke("FalseCondition",1);
						isSpawn = true;
					}
					
					
					// Both death clips run at half speed, and the object is destroyed 1 s later
					// whichever clip plays.
					hit.collider.gameObject.animation["Die_knocked_forward"].speed = 0.5f;
					hit.collider.gameObject.animation["Daying_on_back"].speed = 0.5f;
					if(RandomNo == 0)
					{
						hit.collider.gameObject.animation.Play("Die_knocked_forward");
					}
					else
					{
						hit.collider.gameObject.animation.Play("Daying_on_back");
					}
					AudioSource.PlayClipAtPoint(die,transform.position);
					Destroy(hit.collider.gameObject,1);

					if(hitSpark)
					{
						// The spark is offset 0.075 along the surface normal and its up axis is
						// turned to the normal, so it sits just off the surface.
						hitSpark.transform.position = hit.point + (hit.normal * 0.075f);
						hitSpark.transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
						hitSpark.Emit();
					}

				}
				else if(hit.collider.tag == "prop")
				{
					// A prop loses 10 health on every frame the ray touches it while isShoot
					// holds.
					hit.collider.gameObject.GetComponent<TankHealth>().health -= 10;
					print("here");
				}
			}
		}
		
		
		
	}

	/// <summary>
	/// Emits spark, smoke and debris at the hit point, each turned to the normal. Unassigned
	/// emitters are skipped, and all of them are suppressed while shootEnemy is set.
	/// </summary>
	void ImpactEffects(RaycastHit hit)
	{
		if(!shootEnemy)
		{
			if(sparkParticles)
			{
				sparkParticles.transform.position = hit.point;
				sparkParticles.transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
				sparkParticles.Emit();
			}
			
			if(slowSmokeParticles)
			{
				slowSmokeParticles.transform.position = hit.point;
				slowSmokeParticles.transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
				slowSmokeParticles.Emit();
			}
			
			if(fastSmokeParticles)
			{
				fastSmokeParticles.transform.position = hit.point;
				fastSmokeParticles.transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
				fastSmokeParticles.Emit();
			}
			
			if(debrisParticles)
			{
				debrisParticles.transform.position = hit.point;
				debrisParticles.transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
				debrisParticles.Emit();
			}
		}
	}

	/// <summary>
	/// Scene build indices 2 to 5 map to Level1Clear through Level4Clear. For example, index 3
	/// stores Level2Clear. Any other index only sets isLevelClear.
	/// </summary>
	void ShowLevelClear()
	{
		isLevelClear = true;
		
		if(Application.loadedLevel == 2) 
		{
			PlayerPrefs.SetString("Level1Clear","True");
			PlayerPrefs.Save();
		}
		
		if(Application.loadedLevel == 3) 
		{
			PlayerPrefs.SetString("Level2Clear","True");
			PlayerPrefs.Save();
		}
		
		if(Application.loadedLevel == 4) 
		{
			PlayerPrefs.SetString("Level3Clear","True");
			PlayerPrefs.Save();
		}
		
		if(Application.loadedLevel == 5) 
		{
			PlayerPrefs.SetString("Level4Clear","True");
			PlayerPrefs.Save();
		}
	}

	void OnGUI()
	{
		GUI.skin = mySkin;
		currentHealth = playerHealth;

		// The bar width scales linearly with health. On a 1080-pixel-tall screen btnHealthWidth is
		// 358.56, so a health of 22 gives 358.56 / 1.23 ≈ 291.5 pixels.
		newBarWidth = (currentHealth/22) * btnHealthWidth / 1.23f;

		if(gameObject.name == "HeadPart")
		{		
			if(!isPause && !isLevelClear && !isgameOver)
			{
				// The jump button appears during the 5-second prompt once no targets remain, or on
				// "Level 4" regardless of targets. Pressing it switches off the main camera,
				// activates player and schedules ShowLevelClear.
				if(Control.doJump && myTimer < 5.0f && gos.Length <= 0)
				{
					if(GUI.Button(new Rect(Screen.width * 0.05f, Screen.height*0.4f,  Screen.width * 0.15f, Screen.width * 0.15f * 154 / 226),string.Empty,mySkin.customStyles[7]))
					{
						Camera.main.gameObject.GetComponent<Camera>().enabled = false;
						player.SetActive(true);
						jumpDone = true;
						Invoke("ShowLevelClear",2);
					}
				}
				else if(Application.loadedLevelName == "Level 4" && Control.doJump && myTimer < 5.0f)
				{
					if(GUI.Button(new Rect(Screen.width * 0.05f, Screen.height*0.4f,  Screen.width * 0.15f, Screen.width * 0.15f * 154 / 226),string.Empty,mySkin.customStyles[7]))
					{
						Camera.main.gameObject.GetComponent<Camera>().enabled = false;
						player.SetActive(true);
						jumpDone = true;
						Invoke("ShowLevelClear",2);
					}
				}

				GUI.DrawTexture (new Rect(Screen.width * 0.031f, Screen.height*0.010f,  Screen.width * 0.08f, Screen.width * 0.08f), skull);		
				GUI.DrawTexture (new Rect(Screen.width * 0.82f, 0,  Screen.width * 0.2f, Screen.width * 0.2f * 244f / 301f), decoration);	
				GUI.DrawTexture (new Rect(Screen.width * 0.11f, btnHealthY + btnHealthY * 1.9f, newBarWidth, btnHealthHeight - (btnHealthHeight * 1.6f) ), clockFG);	
				if(!isChangeWeapon)
				{
					GUI.DrawTexture (new Rect(Screen.width * 0.465f, Screen.height*0.48f,  Screen.width * 0.06f, Screen.width * 0.06f), aim);
				}

				// An invisible full-screen button takes the first tap and sets isTap, which
				// enables Update's gameplay block.
				if(!isTap)
				{
					GUI.DrawTexture (new Rect(Screen.width * 0.32f, Screen.height*0.37f,  Screen.width * 0.4f, Screen.width * 0.4f * 346f / 570f), touchPlayBg);
					if(GUI.Button(new Rect(0,0,Screen.width,Screen.height),string.Empty))
					{
						isTap = true;
					}
				}
				
				if(isTap)
				{
					GUI.DrawTexture (new Rect(Screen.width * 0.85f, Screen.height*0.75f,  Screen.width * 0.12f, Screen.width * 0.12f * 171 / 174), fire);
					
					// Pausing from the on-screen button also mutes sound, freezes time and shows a
					// banner and an interstitial ad.
					if(GUI.Button(new Rect(Screen.width * 0.94f, Screen.height*0.02f,  Screen.width * 0.05f, Screen.width * 0.05f),string.Empty,mySkin.customStyles[1]))
					{
						
						isPause = true;
						AudioListener.volume = 0;
						Time.timeScale = 0;
						Heyzap.HZBannerAd.ShowWithOptions(showOptions);
						Heyzap.HZInterstitialAd.Show();
					}
					
					if(Application.loadedLevelName == "Level 4")
					{
						if(SetsActive.doChangeWeapon)
						{
							if(GUI.Button(new Rect(Screen.width * 0.05f, Screen.height*0.75f,  Screen.width * 0.15f, Screen.width * 0.15f * 154 / 226),string.Empty,mySkin.customStyles[6]))
							{
								// Toggles between slots 4 and 1 by swapping which mesh is visible:
								// slot 1's mesh is on its first child and slot 4's is on the
								// object itself. WeaponLists needs at least five entries.
								isChangeWeapon = !isChangeWeapon;
								if(isChangeWeapon)
								{
									CurrentWeapon = 4;
									WeaponLists[1].gameObject.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
									WeaponLists[CurrentWeapon].gameObject.transform.GetComponent<MeshRenderer>().enabled = true;
								}
								else
								{
									CurrentWeapon = 1;
									WeaponLists[CurrentWeapon].gameObject.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
									WeaponLists[4].gameObject.transform.GetComponent<MeshRenderer>().enabled = false;
								}
								
							}
						}
					}
					
					
				}
			}		
			
			if(isPause)
			{
				GUI.DrawTexture (new Rect(Screen.width * 0.2f, Screen.height*0.3f,  Screen.width * 0.6f, Screen.width * 0.6f * 435 / 793), pauseBg);	
				GUI.DrawTexture (new Rect(Screen.width * 0.4f, Screen.height*0.3f,  Screen.width * 0.2f, Screen.width * 0.2f * 86 / 422), pauseTex);
				
				if(GUI.Button(new Rect(ResumeRect),string.Empty, mySkin.customStyles[2]))
				{
					// Volume goes to 1 here whatever the "SoundOn" preference says. Update
					// re-applies the preference on the next gameplay frame.
					isPause = false;
					AudioListener.volume = 1;
					Time.timeScale = 1;
					Heyzap.HZBannerAd.Hide();
				}
				
				if(GUI.Button(new Rect(MenuRect),string.Empty,mySkin.customStyles[4]))
				{
					// Load shows a spinner, and the time scale is restored before the scene loads.
					Load();
					Time.timeScale = 1;
					Application.LoadLevel(1);
					Heyzap.HZBannerAd.Hide();
				}
				
				if(GUI.Button(new Rect(RestartRect),string.Empty,mySkin.customStyles[3]))
				{
					Load();
					Time.timeScale = 1;
					Application.LoadLevel(Application.loadedLevel);
					Heyzap.HZBannerAd.Hide();
				}
				
			}
			
			if(isgameOver)
			{
				// Time and sound are forced off on every OnGUI pass while the game is over.
				Time.timeScale = 0;
				AudioListener.volume = 0;
				GUI.DrawTexture (new Rect(Screen.width * 0.2f, Screen.height*0.3f,  Screen.width * 0.6f, Screen.width * 0.6f * 435 / 793), pauseBg);	
				GUI.DrawTexture (new Rect(Screen.width * 0.4f, Screen.height*0.3f,  Screen.width * 0.2f, Screen.width * 0.2f * 86 / 422), gameOverTex);
				
				if(GUI.Button(new Rect(RestartRectGOver),string.Empty,mySkin.customStyles[3]))
				{
					Load();
					if(PlayerPrefs.GetString("SoundOn") == "True") 
					{
						AudioListener.volume = 1;
					}
					
					isLevelClear = false;
					Application.LoadLevel(Application.loadedLevel);
					Heyzap.HZBannerAd.Hide();
				}
				
				if(GUI.Button(new Rect(MenuRectGOver),string.Empty,mySkin.customStyles[4]))
				{
					Load();
					if(PlayerPrefs.GetString("SoundOn") == "True") 
					{
						AudioListener.volume = 1;
					}
					
					isLevelClear = false;
					Application.LoadLevel(1);
					Heyzap.HZBannerAd.Hide();
				}
				// isShowAd limits the game-over ads to one showing per scene load. isShowAd1 does
				// the same for mission clear.
				if(isShowAd)
				{
					Heyzap.HZBannerAd.ShowWithOptions(showOptions);
					Heyzap.HZInterstitialAd.Show();
					isShowAd = false;
				}
			}
			
			if(isLevelClear)
			{
				
				AudioListener.volume = 0;
				GUI.DrawTexture (new Rect(Screen.width * 0.2f, Screen.height*0.3f,  Screen.width * 0.6f, Screen.width * 0.6f * 435 / 793), pauseBg);	
				GUI.DrawTexture (new Rect(Screen.width * 0.4f, Screen.height*0.3f,  Screen.width * 0.2f, Screen.width * 0.2f * 86 / 422), missionClearTex);
				
				if(GUI.Button(new Rect(RestartRect),string.Empty,mySkin.customStyles[3]))
				{
					Load();

					isLevelClear = false;
					Application.LoadLevel(Application.loadedLevel);
					Heyzap.HZBannerAd.Hide();

				}
				
				if(GUI.Button(new Rect(MenuRect),string.Empty,mySkin.customStyles[4]))
				{
					Load();

					isLevelClear = false;
					Application.LoadLevel(1);
					Heyzap.HZBannerAd.Hide();
				}

				// The next-level button exists only for build indices below 5 and reuses
				// ResumeRect's position.
				if(Application.loadedLevel < 5 && GUI.Button(new Rect(ResumeRect),string.Empty,mySkin.customStyles[5]))
				{
					Load();

					isLevelClear = false;
					Application.LoadLevel(Application.loadedLevel + 1);

				}

				if(isShowAd1)
				{
					Heyzap.HZBannerAd.ShowWithOptions(showOptions);
					Heyzap.HZInterstitialAd.Show();
					isShowAd1 = false;
				}
				
			}
		}
		
	}

	/// <summary>
	/// Fires the current weapon and clears isShoot. When invoked 0.2 s after a touch, this ends
	/// that touch's forward ray until another touch sets the flag again.
	/// </summary>
	void Shoot()
	{
		if(CurrentWeapon < WeaponLists.Length && WeaponLists[CurrentWeapon] != null)
		{
			WeaponLists[CurrentWeapon].gameObject.GetComponent<WeaponLauncher>().Shoot();
		}

		isShoot = false;
		
	}

	/// <summary>
	/// Invoked 1 s after an enemy hit. It allows the next bulletEffect spawn and re-enables impact
	/// effects.
	/// </summary>
	void FalseCondition()
	{
		isSpawn = false;
		shootEnemy = false;
	}

	/// <summary>
	/// Selects the given slot and fires it. The bound check reads CurrentWeapon, which now equals
	/// index.
	/// </summary>
	public void LaunchWeapon(int index)
	{
		CurrentWeapon = index;

		if(CurrentWeapon < WeaponLists.Length && WeaponLists[index] != null)
		{
			WeaponLists[index].gameObject.GetComponent<WeaponLauncher>().Shoot();
		}
	}

	/// <summary>
	/// Fires the current slot without changing the selection.
	/// </summary>
	public void LaunchWeapon()
	{
		if(CurrentWeapon < WeaponLists.Length && WeaponLists[CurrentWeapon] != null)
		{
			WeaponLists[CurrentWeapon].gameObject.GetComponent<WeaponLauncher>().Shoot();
		}
	}

	/// <summary>
	/// Opens the game's store page through the platform's URL handler.
	/// </summary>
	public void NewRelease()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.dorvenor.modern.armored.bike.attack");
	}

	/// <summary>
	/// Starts the large handheld activity indicator. Every menu button calls it right before
	/// loading a scene.
	/// </summary>
	void Load()
	{
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
		Handheld.StartActivityIndicator ();
	}
}
