// The host's part: the engine would load "Level 1" from its scene file and a player would touch the
// screen. Here the level's objects are built in code with the game's own scripts, and a player's
// input is fed to the engine stand-in frame by frame until the level is cleared or lost.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Host must run before Load. Engine.scenes starts empty, so without it Load(2) would fail reading
// scenes[2], and nothing would be built.
Level1.Host();
// Index 2 is "Level 1" in Level1.Scenes. Load first removes every live object and then calls the
// builder.
Engine.Load(2);
// A click at the screen centre falls inside any button drawn over the whole screen. The frame
// clears the click whether or not a button took it.
Input.click = new Vector2(Screen.width / 2, Screen.height / 2);
Engine.Frame();
Console.WriteLine("play started: " + WeaponController.isTap);
// health keeps the last printed value, so each change is reported once. A nextShot of 0 lets the
// first shot go as soon as the walk-in ends.
float health = WeaponController.playerHealth, nextShot = 0;
// Time.time < 60 caps a run at 60 simulated seconds, which is 3600 frames of 1/60 s, in case
// neither flag is ever set.
while (!WeaponController.isLevelClear && !WeaponController.isgameOver && Time.time < 60)
{
	// Once the walk-in is over, aim at the next living enemy and touch the fire area every 2 s.
	GameObject enemy = Level1.enemies.FirstOrDefault(e => e.tag == "Enemy");
	if (Control.startMove && enemy != null && Time.time >= nextShot)
	{
		nextShot = Time.time + 2;
		Transform aim = Level1.weapons.bulletPos.transform;
		// This aims half a unit above the enemy's centre. With the enemy below the muzzle, the
		// direction's y is negative, so LookRotation gives a positive pitch that tilts the aim
		// down.
		aim.rotation = Quaternion.LookRotation(enemy.transform.position + Vector3.up * 0.5f - aim.position);
		// Touches are cleared after each frame, so this is a single Began touch. The point at 90%
		// of the width and 10% of the height is the one the tests also use for the fire area.
		Input.touches.Add(new Touch { position = new Vector2(Screen.width * 0.9f, Screen.height * 0.1f), phase = TouchPhase.Began });
	}
	// GUI.drawn is cleared just before each frame's OnGUI, so after Engine.Frame it still holds
	// the last frame's draws. The jump button is found by style 7; when it is missing, the default
	// tuple has a null item.
	var jump = GUI.drawn.FirstOrDefault(d => d.item == Level1.weapons.mySkin.customStyles[7]);
	// The player object starts hidden, and the clicks stop once it is active.
	if (jump.item != null && !Level1.weapons.player.activeSelf)
	{
		// Clicking the rectangle's centre keeps clear of its half-open edges in Rect.Contains.
		Input.click = new Vector2(jump.rect.x + jump.rect.width / 2, jump.rect.y + jump.rect.height / 2);
		Console.WriteLine("jump at " + Level1.vehicle.transform.position);
	}
	Engine.Frame();
	// An enemy counts as down once its tag is no longer "Enemy"; the same tag check also drops it
	// from the next search.
	if (enemy != null && enemy.tag != "Enemy")
		Console.WriteLine(enemy.name + " down at " + Time.time.ToString("0.00") + " s");
	if (WeaponController.playerHealth != health)
		Console.WriteLine("player hit, health " + (health = WeaponController.playerHealth));
}
// GetString gives an empty string for a key that was never set.
Console.WriteLine(WeaponController.isLevelClear ? "level clear, Level1Clear = " + PlayerPrefs.GetString("Level1Clear") : "game over");

/// <summary>
/// Builds "Level 1" as its scene holds it: the vehicle with its HeadPart camera, two enemies with
/// their spots, and the path's triggers.
/// </summary>
public static class Level1
{
	/// <summary>
	/// The tests reuse these names but build the same objects for any index.
	/// </summary>
	public static readonly string[] Scenes = { "Splash", "Menu", "Level 1", "Level 2.5", "Level 3", "Level 4" };
	public static GameObject vehicle;
	public static WeaponController weapons;
	public static GameObject[] enemies;

	public static void Host()
	{
		Engine.scenes = Scenes;
		// Any index other than 2 loads an empty scene here.
		Engine.buildScene = index => { if (index == 2) Build(); };
	}

	/// <summary>
	/// The vehicle must exist before Enemy runs, since each enemy's targetPlayer is taken from it.
	/// </summary>
	public static void Build()
	{
		// The bike's box is 12 units tall, spanning y from -6 to 6 around the origin.
		vehicle = Box("Bike", "Player", new Vector3(0, 0, 0), new Vector3(2, 12, 2), false);
		Control control = vehicle.AddComponent<Control>();
		control.speed = 3;
		// FirstPoint and JumpTarget are triggers, so reaching them sends OnTriggerEnter rather
		// than OnCollisionEnter.
		control.firstPoint = Box("FirstPoint", "firstPoint", new Vector3(0, 0, -10), new Vector3(2, 2, 2), true);
		control.target = Box("JumpTarget", "target", new Vector3(0, 0, -60), new Vector3(2, 2, 2), true);
		// This is a 50 by 50 wall across the path at z = -500. The tests show that a box of this
		// name touching the vehicle ends the game.
		Box("PathEnd", "Untagged", new Vector3(0, 0, -500), new Vector3(50, 50, 1), false);
		Box("Terrain", "Untagged", new Vector3(0, -100, 0), new Vector3(1000, 1, 1000), false);

		GameObject head = Child("HeadPart", vehicle, new Vector3(0, 3, 0));
		// It is tagged MainCamera and given an enabled Camera so that Camera.main finds it.
		head.tag = "MainCamera";
		head.AddComponent<Camera>();
		weapons = head.AddComponent<WeaponController>();
		weapons.bulletPos = Child("BulletPos", head, new Vector3(0, 0, 0));
		GameObject launcher = Child("Launcher", head, new Vector3(0.5f, -0.5f, 0));
		launcher.AddComponent<WeaponLauncher>().Missile = Prefab("Missile");
		weapons.WeaponLists = new[] { launcher };
		weapons.bulletEffect = Prefab("BulletEffect");
		weapons.Canvas = new GameObject("Canvas");
		weapons.JumpCanvas = Hidden("JumpCanvas");
		weapons.changeWeaponCanvas = Hidden("ChangeWeaponCanvas");
		weapons.player = Hidden("Player");
		// These are eight blank styles, indices 0 to 7. Buttons are told apart by the style they
		// draw with.
		weapons.mySkin = new GUISkin { customStyles = Enumerable.Range(0, 8).Select(i => new GUIStyle()).ToArray() };
		// Every public Texture field gets its own named Texture, so each drawn texture can be
		// matched by reference.
		foreach (FieldInfo texture in typeof(WeaponController).GetFields().Where(f => f.FieldType == typeof(Texture)))
			texture.SetValue(weapons, new Texture { name = texture.Name });
		weapons.die = new AudioClip();
		weapons.hitSpark = new GameObject("HitSpark").AddComponent<ParticleEmitter>();
		weapons.sparkParticles = new GameObject("Sparks").AddComponent<ParticleEmitter>();

		// Each enemy starts 5 units outside its spot along x, moving from -15 to -10 and from 15
		// to 10.
		enemies = new[] { Enemy("Enemy 1", new Vector3(-15, 0, -35), new Vector3(-10, 0, -35)), Enemy("Enemy 2", new Vector3(15, 0, -45), new Vector3(10, 0, -45)) };
	}

	static GameObject Enemy(string name, Vector3 at, Vector3 spot)
	{
		GameObject enemy = Box(name, "Enemy", at, new Vector3(1, 2, 1), false);
		enemy.AddComponent<Animation>();
		enemy.AddComponent<AudioSource>();
		EnemyAI ai = enemy.AddComponent<EnemyAI>();
		ai.target = Box(name + " spot", "target", spot, new Vector3(1, 1, 1), true);
		ai.targetPlayer = vehicle;
		ai.bullet = Prefab("EnemyBullet");
		ai.bulletPos = Child("Muzzle", enemy, new Vector3(0, 1, 0.5f));
		ai.bloodEffect = Hidden("Blood");
		ai.walkAnim = new AnimationClip { name = "Walk" };
		ai.fireAnim = new AnimationClip { name = "Fire_standing" };
		ai.metalSound = new AudioClip();
		return enemy;
	}

	public static GameObject Box(string name, string tag, Vector3 at, Vector3 size, bool trigger)
	{
		GameObject box = new GameObject(name) { tag = tag };
		box.transform.position = at;
		BoxCollider collider = box.AddComponent<BoxCollider>();
		collider.size = size;
		collider.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// The parent is set before localPosition, so the offset is measured from the parent.
	/// </summary>
	static GameObject Child(string name, GameObject parent, Vector3 offset)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = offset;
		return child;
	}

	static GameObject Hidden(string name)
	{
		GameObject hidden = new GameObject(name);
		hidden.SetActive(false);
		return hidden;
	}

	/// <summary>
	/// The Rigidbody lets a launched copy be pushed. The prefab itself is also a live object in the
	/// scene.
	/// </summary>
	static GameObject Prefab(string name)
	{
		GameObject prefab = new GameObject(name);
		prefab.AddComponent<Rigidbody>();
		return prefab;
	}
}
