/*
 * Each test points the engine at a builder that makes the Level 1 objects for any build index and
 * loads one index. It then drives frames of 1/60 s with taps, touches, key presses and GUI clicks,
 * and checks the game's static flags, the live objects, what GUI drew and what was logged. The
 * helpers lean on the engine's shared state. Input is cleared after every frame, and GUI.drawn
 * holds only the last frame's draws, so Click needs a preceding frame in which its button was
 * drawn. Static flags, PlayerPrefs and the redirected error stream outlive a test, so a test that
 * depends on a value sets it first.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The scripts share static flags, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the example's Level 1 objects, loaded under the build index it needs, through
/// one thing the game does and the rules it rests on, related cases together.
/// </summary>
public class GameTests
{
	/// <summary>
	/// These read through Level1 on each use, because every Load builds new objects and a kept
	/// reference would point at removed ones.
	/// </summary>
	static WeaponController weapons => Level1.weapons;
	static Transform vehicle => Level1.vehicle.transform;

	static void Load(int index)
	{
		Engine.scenes = Level1.Scenes;
		// Unlike the example's builder, this one builds for every index. That way index 4 ("Level
		// 3") or 5 ("Level 4") gets the Level 1 objects with only the loaded index changed.
		Engine.buildScene = i => Level1.Build();
		Engine.Load(index);
	}

	static void Frames(float seconds)
	{
		// This runs 60 frames per simulated second, so Frames(0.5f) runs 30 and Frames(1) runs 60.
		for (int i = 0; i < seconds * 60; i++)
			Engine.Frame();
	}

	static void Tap()
	{
		// The point (1,1) lies inside any button covering the whole screen, such as the start
		// screen's, and the frame runs at once.
		Input.click = new Vector2(1, 1);
		Engine.Frame();
	}

	static void Touch(TouchPhase phase)
	{
		Input.touches.Add(new Touch { position = new Vector2(Screen.width * 0.9f, Screen.height * 0.1f), phase = phase });
		Engine.Frame();
	}

	static void Click(object item)
	{
		// This reads the last frame's draws. First throws if the item was not drawn, and the click
		// lands one pixel inside the button's top-left corner.
		Rect button = GUI.drawn.First(d => d.item == item).rect;
		Input.click = new Vector2(button.x + 1, button.y + 1);
		Engine.Frame();
	}

	static void AimAt(GameObject target)
	{
		Transform aim = weapons.bulletPos.transform;
		aim.rotation = Quaternion.LookRotation(target.transform.position + Vector3.up * 0.5f - aim.position);
	}

	static bool Shows(object item) => GUI.drawn.Any(d => d.item == item);
	static GUIStyle Style(int index) => weapons.mySkin.customStyles[index];
	static int Count(string name) => Engine.objects.Count(g => g.name == name);
	/// <summary>
	/// Split gives one more piece than there are matches: two shows give three pieces and a count
	/// of 2.
	/// </summary>
	static int Ads(StringWriter log) => log.ToString().Split("interstitial ad shown").Length - 1;

	static StringWriter Log()
	{
		StringWriter log = new StringWriter();
		// Debug.Log writes to Console.Error, so this catches the stubs' log lines. The stream is
		// not restored, and the next Log call replaces it.
		Console.SetError(log);
		return log;
	}

	[Fact]
	public void NothingMovesBeforeTheTapAndAClickStartsPlayWithTheHud()
	{
		Load(2);
		Frames(0.5f);
		Assert.False(WeaponController.isTap);
		Assert.Equal(0, vehicle.position.z);
		Assert.Equal(-15, Level1.enemies[0].transform.position.x);
		Assert.True(Shows(weapons.touchPlayBg));
		Assert.Contains(GUI.drawn, d => d.item == null && d.rect.width == Screen.width && d.rect.height == Screen.height);
		Tap();
		// Tap's own frame takes the click, so motion is checked after one more frame.
		Engine.Frame();
		Assert.True(WeaponController.isTap);
		Assert.True(vehicle.position.z < 0);
		Assert.False(Shows(weapons.touchPlayBg));
		Assert.True(Shows(weapons.fire) && Shows(Style(1)) && Shows(weapons.aim) && Shows(weapons.skull) && Shows(weapons.decoration));
		// With a 720-pixel screen: 720 × 0.332 = 239.04, divided by 1.23 gives 194.34, and times
		// 100/22 gives about 883.37.
		Assert.Equal(100f / 22 * Screen.height * 0.332f / 1.23f, GUI.drawn.First(d => d.item == weapons.clockFG).rect.width, 3);
	}

	[Fact]
	public void VehicleWalksToFirstPointThenDrivesAlongMinusZUntilPathEnd()
	{
		Load(2);
		Tap();
		Engine.Frame();
		// One frame toward FirstPoint at z = -10 moves 10/60 units, which is a walk of 10 units a
		// second.
		Assert.Equal(-10 / 60f, vehicle.position.z, 4);
		Frames(1);
		Assert.True(Control.startMove);
		float z = vehicle.position.z;
		Engine.Frame();
		// Past the first point, each frame moves 3/60 along -z, matching the speed of 3 set in
		// Build.
		Assert.Equal(z - 3 / 60f, vehicle.position.z, 4);
		// A box of that name placed on the vehicle is touched at once, instead of driving 500
		// units to the wall.
		Level1.Box("PathEnd", "Untagged", vehicle.position, new Vector3(1, 1, 1), false);
		Engine.Frame();
		Assert.True(WeaponController.isgameOver);
	}

	[Fact]
	public void EnemyWalksToItsSpotThenFiresAtThePlayerEveryOneAndAHalfSeconds()
	{
		Load(2);
		Tap();
		GameObject enemy = Level1.enemies[0];
		Frames(1);
		Assert.True(enemy.animation.IsPlaying("Walk"));
		// This waits at most 300 frames (5 s) for the first enemy bullet.
		for (int i = 0; i < 300 && Count("EnemyBullet(Clone)") == 0; i++)
			Engine.Frame();
		GameObject bullet = Engine.objects.First(g => g.name == "EnemyBullet(Clone)");
		Vector3 push = bullet.GetComponent<Rigidbody>().velocity, toPlayer = vehicle.position - bullet.transform.position;
		// A positive dot product over x and z means the push points toward the player.
		Assert.True(push.x * toPlayer.x + push.z * toPlayer.z > 0);
		Frames(0.15f);
		Assert.False(bullet);
		Frames(3.5f);
		// The spot's box and the enemy's box are each 1 wide, so they touch once the enemy's x
		// passes -11, and the enemy stops short of -10.8.
		Assert.InRange(enemy.transform.position.x, -11, -10.8f);
		Assert.True(enemy.animation.IsPlaying("Fire_standing"));
		int hits = Level1.enemies.Sum(e => e.GetComponent<AudioSource>().played.Count);
		Assert.InRange(hits, 2, 6);
		// Each hit heard lowers health by 0.16, so 2 to 6 hits leave between 99.68 and 99.04.
		Assert.Equal(100 - 0.16f * hits, WeaponController.playerHealth, 3);
		Assert.True(enemy.GetComponent<EnemyAI>().bloodEffect.activeSelf);
		// Forcing the dying clip checks that nothing plays over it during the next 2 s.
		enemy.animation.Play("Daying_on_back");
		Frames(2);
		Assert.True(enemy.animation.IsPlaying("Daying_on_back"));
	}

	[Fact]
	public void Level1DamageStopsBelowZeroWhileOtherLevelsGoOn()
	{
		foreach (int level in new[] { 2, 4 })
		{
			Load(level);
			Level1.Box("Tank", "prop", new Vector3(50, 0, 0), new Vector3(1, 1, 1), false);
			Engine.Frame();
			// Disabling the controller stops its Update and OnGUI, so only the enemies act on the
			// flags set below.
			weapons.enabled = false;
			WeaponController.isTap = true;
			WeaponController.playerHealth = -1;
			Frames(5);
			Assert.NotEmpty(Level1.enemies[0].GetComponent<AudioSource>().played);
			// On index 2 health stays at -1, while on index 4 it keeps falling.
			Assert.Equal(level == 2, WeaponController.playerHealth == -1);
		}
	}

	[Fact]
	public void StaticEnemyFiresWithoutWalking()
	{
		Load(2);
		GameObject enemy = Level1.enemies[0];
		enemy.GetComponent<EnemyAI>().isStaticEnemy = true;
		Tap();
		Frames(1.5f);
		// x is still -15, its start, so the static enemy never walked.
		Assert.Equal(-15, enemy.transform.position.x);
		Assert.True(enemy.animation.IsPlaying("Fire_standing"));
	}

	[Fact]
	public void TouchingTheFireAreaShootsTheEnemyInSight()
	{
		Load(2);
		Tap();
		Frames(2);
		GameObject enemy = Level1.enemies[0];
		AimAt(enemy);
		Touch(TouchPhase.Began);
		Assert.Equal("Untagged", enemy.tag);
		Assert.True(enemy.animation.IsPlaying("Die_knocked_forward") || enemy.animation.IsPlaying("Daying_on_back"));
		Assert.Equal(0.5f, enemy.animation["Daying_on_back"].speed);
		Assert.Contains(weapons.die, AudioSource.playedAtPoint);
		Assert.Equal(1, Count("BulletEffect(Clone)"));
		Assert.Equal(1, weapons.hitSpark.emitted);
		Assert.NotEqual(0, Count("Missile(Clone)"));
		Frames(0.5f);
		Assert.Equal(1, weapons.sparkParticles.emitted);
		Frames(0.6f);
		Assert.False(enemy);
		int missiles = Count("Missile(Clone)");
		// A held touch starts the repeating Shoot invoke, and one more missile exists after that
		// frame; Ended cancels the invoke.
		Touch(TouchPhase.Stationary);
		Assert.True(weapons.IsInvoking("Shoot"));
		Assert.Equal(missiles + 1, Count("Missile(Clone)"));
		Touch(TouchPhase.Ended);
		Assert.False(weapons.IsInvoking("Shoot"));
	}

	[Fact]
	public void BulletEffectSpawnsAtMostOnceASecond()
	{
		Load(2);
		Tap();
		Frames(1);
		AimAt(Level1.enemies[0]);
		Touch(TouchPhase.Began);
		AimAt(Level1.enemies[1]);
		// The second enemy falls, but no second effect spawns within the same second.
		Touch(TouchPhase.Began);
		Assert.Equal("Untagged", Level1.enemies[1].tag);
		Assert.Equal(1, Count("BulletEffect(Clone)"));
	}

	[Fact]
	public void EnemyCarFiresItsLauncherEvery3Point5Seconds()
	{
		Load(2);
		GameObject gun = new GameObject("Gun");
		gun.AddComponent<WeaponLauncher>().Missile = new GameObject("Shell");
		// A bare controller with a launcher and no camera plays the enemy car's part.
		new GameObject("EnemyCar").AddComponent<WeaponController>().WeaponLists = new[] { gun };
		Tap();
		Frames(8);
		// Three shells in 8 s means the first shot plus two full 3.5 s gaps.
		Assert.Equal(3, Count("Shell(Clone)"));
	}

	[Fact]
	public void ClearingTheEnemiesLetsThePlayerJumpAndClearsTheLevel()
	{
		// PlayerPrefs is static and outlives a test, so the key is emptied first.
		PlayerPrefs.SetString("Level1Clear", "");
		Load(2);
		Tap();
		// Untagging both enemies counts as clearing them.
		foreach (GameObject enemy in Level1.enemies)
			enemy.tag = "Untagged";
		Engine.Frame();
		Assert.False(weapons.Canvas.activeSelf);
		Assert.True(WeaponController.isJump);
		Frames(4);
		Assert.True(Control.doJump);
		Assert.True(weapons.JumpCanvas.activeSelf);
		// Style 7 is the jump button.
		Click(Style(7));
		Assert.False(weapons.GetComponent<Camera>().enabled);
		Assert.True(weapons.player.activeSelf);
		Frames(2.1f);
		Assert.True(WeaponController.isLevelClear);
		Assert.Equal("True", PlayerPrefs.GetString("Level1Clear"));
	}

	[Fact]
	public void NoJumpWithinFiveSecondsIsGameOver()
	{
		Load(2);
		Tap();
		foreach (GameObject enemy in Level1.enemies)
			enemy.tag = "Untagged";
		// The jump prompt comes about 4 s after the tap, so the five-second limit runs out between
		// 7 and 9 s.
		Frames(7);
		Assert.False(WeaponController.isgameOver);
		Frames(2);
		Assert.True(WeaponController.isgameOver);
		Assert.False(weapons.JumpCanvas.activeSelf);
	}

	[Fact]
	public void Level3ClearsTwoSecondsAfterItsLastPropIsShotDown()
	{
		Load(4);
		GameObject prop = Level1.Box("Tank", "prop", new Vector3(0, 2.5f, -30), new Vector3(4, 4, 4), false);
		prop.AddComponent<TankHealth>().health = 20;
		Tap();
		AimAt(prop);
		Touch(TouchPhase.Began);
		// One touched frame takes 10 off. The next frame of the ray brings it to 0, and TankHealth
		// destroys the prop at that frame's end.
		Assert.Equal(10, prop.GetComponent<TankHealth>().health);
		Assert.NotEqual(0, weapons.sparkParticles.emitted);
		Engine.Frame();
		Assert.False(prop);
		Frames(1.9f);
		Assert.False(WeaponController.isLevelClear);
		// Clear comes between 1.9 and 2.1 s after the prop goes.
		Frames(0.2f);
		Assert.True(WeaponController.isLevelClear);
		Assert.Equal("True", PlayerPrefs.GetString("Level3Clear"));
	}

	[Fact]
	public void ReachingTheTerrainEndsTheGameWithRestartAndMenu()
	{
		Load(2);
		Tap();
		// The box sits 4 units below the muzzle, at y = -1, inside the bike's box (y from -6 to
		// 6), so they overlap at once.
		Level1.Box("Terrain", "Untagged", weapons.bulletPos.transform.position + Vector3.down * 4, new Vector3(1, 1, 1), false);
		Frames(0.1f);
		Assert.True(WeaponController.isgameOver);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(0, AudioListener.volume);
		Assert.True(Shows(weapons.gameOverTex));
		WeaponController before = weapons;
		// Style 3 restarts: the same index is loaded and a new controller is built.
		Click(Style(3));
		Assert.Equal(2, Application.loadedLevel);
		Assert.NotSame(before, weapons);
		Engine.Frame();
		// Health 0 is a second route to game over; style 4 then goes to the menu at index 1.
		WeaponController.playerHealth = 0;
		Engine.Frame();
		Click(Style(4));
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void GameOverAdsShowOncePerScene()
	{
		StringWriter log = Log();
		Load(2);
		Tap();
		WeaponController.playerHealth = 0;
		// Sixty frames of game over still show the interstitial only once.
		Frames(1);
		Assert.Equal(1, Ads(log));
	}

	[Fact]
	public void PauseFreezesTheGameUntilResumeMenuOrRestart()
	{
		StringWriter log = Log();
		Load(2);
		Tap();
		// Escape toggles pause. A timeScale of 0 makes deltaTime 0, so nothing moves.
		Input.keysDown.Add(KeyCode.Escape);
		Engine.Frame();
		Assert.True(WeaponController.isPause);
		Assert.Equal(0, Time.timeScale);
		Input.keysDown.Add(KeyCode.Escape);
		Engine.Frame();
		Assert.False(WeaponController.isPause);
		// Style 1 opens the pause menu, which shows an interstitial and a banner.
		Click(Style(1));
		Assert.True(WeaponController.isPause);
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal(1, Ads(log));
		Assert.Contains("banner ad shown", log.ToString());
		float z = vehicle.position.z;
		Frames(1);
		Assert.Equal(z, vehicle.position.z);
		// Style 2 resumes.
		Click(Style(2));
		Assert.False(WeaponController.isPause);
		Assert.Equal(1, Time.timeScale);
		Engine.Frame();
		// From the pause menu, style 3 restarts and style 4 goes to the menu.
		Click(Style(1));
		Click(Style(3));
		Assert.Equal(2, Application.loadedLevel);
		Tap();
		Click(Style(1));
		Click(Style(4));
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void LevelClearMenuLeadsToTheNextLevel()
	{
		StringWriter log = Log();
		Load(2);
		Tap();
		WeaponController.isLevelClear = true;
		Frames(0.5f);
		Assert.Equal(0, AudioListener.volume);
		Assert.True(Shows(weapons.missionClearTex) && Shows(Style(3)) && Shows(Style(4)));
		Assert.Equal(1, Ads(log));
		// Style 5 loads the next index, 3.
		Click(Style(5));
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void NoNextLevelButtonFromBuildIndex5()
	{
		// Index 5 is "Level 4", the last scene, so only restart and menu show.
		Load(5);
		Tap();
		WeaponController.isLevelClear = true;
		Engine.Frame();
		Assert.True(Shows(Style(3)));
		Assert.False(Shows(Style(5)));
	}

	[Fact]
	public void VolumeFollowsTheSoundSetting()
	{
		Load(2);
		Tap();
		// Volume follows SoundOn from one frame to the next.
		PlayerPrefs.SetString("SoundOn", "True");
		Engine.Frame();
		Assert.Equal(1, AudioListener.volume);
		PlayerPrefs.SetString("SoundOn", "False");
		Engine.Frame();
		Assert.Equal(0, AudioListener.volume);
	}

	[Fact]
	public void Level4WeaponChangeSwitchesBetweenWeaponsOneAndFour()
	{
		Load(5);
		GameObject[] guns = Enumerable.Range(0, 5).Select(i => new GameObject("Gun " + i)).ToArray();
		GameObject mesh = new GameObject("Gun 1 mesh");
		mesh.transform.parent = guns[1].transform;
		MeshRenderer one = mesh.AddComponent<MeshRenderer>(), four = guns[4].AddComponent<MeshRenderer>();
		weapons.WeaponLists = guns;
		// This is a trigger at z = -20 that the test expects the vehicle to reach within 1.5 s of
		// the tap.
		Level1.Box("Change zone", "Untagged", new Vector3(0, 0, -20), new Vector3(2, 2, 2), true).AddComponent<SetsActive>();
		Tap();
		Assert.False(SetsActive.doChangeWeapon);
		Frames(1.5f);
		Assert.True(SetsActive.doChangeWeapon);
		Assert.True(weapons.changeWeaponCanvas.activeSelf);
		Frames(4.6f);
		Assert.False(weapons.changeWeaponCanvas.activeSelf);
		// Style 6 switches between weapons 1 and 4. Gun 1's renderer sits on a child, so renderers
		// are found below the gun object too.
		Click(Style(6));
		Engine.Frame();
		Assert.Equal(4, weapons.CurrentWeapon);
		Assert.True(four.enabled && !one.enabled);
		Assert.False(Shows(weapons.aim));
		Click(Style(6));
		Assert.Equal(1, weapons.CurrentWeapon);
		Assert.True(one.enabled && !four.enabled);
	}

	[Fact]
	public void LaunchWeaponKeepsTheIndexAndFiresWhenThereIsALauncher()
	{
		Load(2);
		Engine.Frame();
		// There is no launcher at index 7, so nothing is fired, yet the index is kept.
		weapons.LaunchWeapon(7);
		Assert.Equal(7, weapons.CurrentWeapon);
		Assert.Equal(0, Count("Missile(Clone)"));
		weapons.LaunchWeapon(0);
		weapons.LaunchWeapon();
		// Index 0 and the call with no argument each fire the one launcher, giving two missiles.
		Assert.Equal(2, Count("Missile(Clone)"));
	}

	[Fact]
	public void NewReleaseOpensTheStorePage()
	{
		StringWriter log = Log();
		Load(2);
		weapons.NewRelease();
		// OpenURL only logs here, so the log holds the address.
		Assert.Contains("OpenURL https://", log.ToString());
	}

	[Fact]
	public void CollisionsScatterDebrisAndTheObjectGoesOneSecondAfterTheHit()
	{
		Load(0);
		// The crate sits at x = 100, far from the level objects, so only the rock touches it.
		GameObject crate = Level1.Box("Crate", "Untagged", new Vector3(100, 0, 0), new Vector3(2, 2, 2), false);
		DestroyIntoPieces pieces = crate.AddComponent<DestroyIntoPieces>();
		pieces.debrisPrefab = new GameObject("Debris");
		GameObject piece = new GameObject("Piece");
		piece.transform.parent = pieces.debrisPrefab.transform;
		piece.transform.position = new Vector3(1, 0, 0);
		piece.AddComponent<Rigidbody>();
		Frames(1.5f);
		Assert.True(crate);
		// The centres are 1.5 apart and each half-width is 1, so the boxes overlap.
		Level1.Box("Rock", "Untagged", new Vector3(101.5f, 0, 0), new Vector3(2, 2, 2), false);
		Engine.Frame();
		GameObject debris = Engine.objects.Single(g => g.name == "Debris(Clone)");
		// The debris copy takes the crate's place, and its piece, 1 unit along +x, is pushed
		// outward.
		Assert.Equal(100, debris.transform.position.x);
		Assert.True(debris.GetComponentsInChildren<Rigidbody>().Single().velocity.x > 0);
		Frames(0.9f);
		Assert.True(crate);
		Frames(0.2f);
		// The crate is gone between 0.9 and 1.1 s after the hit.
		Assert.False(crate);
	}

	[Fact]
	public void ImageEffectsDrawEachFrameThroughTheirMaterials()
	{
		Load(0);
		Shader shader = new Shader();
		Camera sepia = new GameObject("Sepia").AddComponent<Camera>(), twirl = new GameObject("Twirl").AddComponent<Camera>(), vortex = new GameObject("Vortex").AddComponent<Camera>();
		sepia.gameObject.AddComponent<SepiaToneEffect>().shader = shader;
		TwirlEffect twirlEffect = twirl.gameObject.AddComponent<TwirlEffect>();
		twirlEffect.shader = shader;
		vortex.gameObject.AddComponent<VortexEffect>().shader = shader;
		Engine.Frame();
		// Each camera's OnRenderImage blits into its target texture, which records the source and
		// material.
		Assert.Same(shader, sepia.targetTexture.material.shader);
		Assert.NotNull(sepia.targetTexture.source);
		twirlEffect.angle = 90;
		Engine.Frame();
		Assert.Equal(90f, twirl.targetTexture.material.values["_Angle"]);
		// The twirl's radius of 0.3, and the vortex's radius of 0.4 with centre x at 0.5, come
		// from the effects themselves, since the test does not set them.
		Assert.Equal(0.3f, ((Vector4)twirl.targetTexture.material.values["_CenterRadius"]).z);
		Assert.Equal(0.4f, ((Vector4)vortex.targetTexture.material.values["_CenterRadius"]).z);
		Assert.Equal(0.5f, ((Vector4)vortex.targetTexture.material.values["_CenterRadius"]).x);
	}
}
