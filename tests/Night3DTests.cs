/*
 * Tests the plug-in on the stub engine. Each test rebuilds the scene, drives 0.1 s frames through
 * Game and clicks the prompt's buttons. It then reads objects back by path through
 * GameObject.Find, which sees active ones only, or by type through Resources.FindObjectsOfTypeAll,
 * which sees inactive ones too.
 */
using System.Linq;
using Example;
using td2night3d;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The tests share the engine's world
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Night3DTests
{
	/// <summary>
	/// Expected for ambient light, fog and every camera background after the night pass.
	/// </summary>
	static readonly Color nightColor = new Color(0f, 0f, 0.05f, 1f);

	// Each test starts from an empty world with the game's scene and the plug-in loaded
	public Night3DTests () => Game.Build();

	/// <summary>
	/// Find returns null while the label or a parent is inactive, so these then throw.
	/// </summary>
	static Text Label () => GameObject.Find("Main Menu/Version/Text").GetComponent<Text>();
	static Button Multiplayer () => GameObject.Find("Main Menu/Mode/Layout/Multiplayer").GetComponent<Button>();

	// Consents, then runs to the first night pass
	static Night3D Night ()
	{
		Night3D night = Game.Open();
		Game.Click(night, 1);
		// Sixty frames after Tak are what every night test relies on for the first pass.
		Game.Run(60);
		return night;
	}

	[Fact]
	public void AttachesOnceSceneLoaderExists ()
	{
		Game.Run(10);
		Assert.Empty(Resources.FindObjectsOfTypeAll<Night3D>());
		var loader = new GameObject("SceneLoader");
		Game.Run(1);
		// One frame after the SceneLoader appears, exactly one Night3D sits on that object, and
		// fifty more frames add no second.
		Assert.Same(loader, Assert.Single(Resources.FindObjectsOfTypeAll<Night3D>()).gameObject);
		Game.Run(50);
		Assert.Single(Resources.FindObjectsOfTypeAll<Night3D>());
	}

	[Fact]
	public void PromptOpensOnceAboutTwoSecondsAfterAttach ()
	{
		new GameObject("SceneLoader");
		// At 0.1 s a frame, 20 frames (2.0 s) must show no copy and 25 frames (2.5 s) must.
		// Rules(Clone) is the name Instantiate gives the copy.
		Game.Run(20);
		Assert.Null(GameObject.Find("Main Menu/Rules(Clone)"));
		Game.Run(5);
		Transform window = GameObject.Find("Main Menu/Rules(Clone)/Window/Content").transform;
		Assert.Equal("Night3D Mod", window.GetChild(3).GetComponent<Text>().text);
		Assert.StartsWith("Dzięki za korzystanie z mojego moda!", GameObject.Find("Main Menu/Rules(Clone)/Window/Content/Rules/List/Content/Text").GetComponent<Text>().text);
		// The game's own rules window is left as it was
		Assert.Contains(Resources.FindObjectsOfTypeAll<Text>(), text => text.text == "Rules");
		// After 200 more frames there is still one copy, so the prompt opens once.
		Game.Run(200);
		Assert.Single(Resources.FindObjectsOfTypeAll<Image>(), image => image.name == "Rules(Clone)");
	}

	[Fact]
	public void TakTurnsTheModOnAndLocksMultiplayer ()
	{
		Night3D night = Game.Open();
		Game.Click(night, 1);
		Assert.True(night.enabled);
		Assert.False(night.offOnlyGO.activeSelf);
		Assert.False(Multiplayer().interactable);
		// Button.Copy carries the game's persistent calls over, so false here shows the click
		// didn't run them.
		Assert.False(Game.rulesAccepted);
	}

	[Fact]
	public void NieLeavesTheGameAsItIs ()
	{
		Night3D night = Game.Open();
		Game.Click(night, 2);
		// Even 100 frames after Nie give no night pass, and multiplayer and the label stay
		// untouched.
		Game.Run(100);
		Assert.False(night.enabled);
		Assert.False(night.offOnlyGO.activeSelf);
		Assert.True(Multiplayer().interactable);
		Assert.Equal("2022.1.1", Label().text);
	}

	[Fact]
	public void VehicleLampsGetANightSpotBeside ()
	{
		Night();
		// The extra frames check that repeated passes leave exactly two lights under each lamp.
		Game.Run(60);
		foreach (string lamp in new[] { "PrzodLewy_zal", "RearRight_zal" })
		{
			Transform a = GameObject.Find(lamp + "/Night light A").transform;
			Transform b = GameObject.Find(lamp + "/Night light B").transform;
			Assert.Equal(2, Resources.FindObjectsOfTypeAll<Light>().Count(light => light.transform.parent == a.parent));
			Assert.Equal(50f, a.GetComponent<Light>().intensity);
			Light spot = b.GetComponent<Light>();
			Assert.Equal((LightType.Spot, 50f, 100f, LightShadows.Hard), (spot.type, spot.intensity, spot.range, spot.shadows));
			Assert.Equal(new Color(1f, 1f, 0.86f, 1f), spot.color);
			// B takes A's local position, rotation and scale.
			Assert.Equal((a.localPosition, a.localRotation, a.localScale), (b.localPosition, b.localRotation, b.localScale));
		}
		// A light not under a _zal parent keeps its type and intensity.
		Light street = GameObject.Find("Street lamp/Point light").GetComponent<Light>();
		Assert.Equal((LightType.Point, 2f), (street.type, street.intensity));
	}

	[Fact]
	public void NightSkyDarkensEveryCamera ()
	{
		Night();
		Assert.Null(GameObject.Find("Sun"));
		Assert.Equal(nightColor, RenderSettings.ambientSkyColor);
		Assert.Equal(nightColor, RenderSettings.fogColor);
		// FindObjectsOfTypeAll includes inactive cameras.
		Assert.All(Resources.FindObjectsOfTypeAll<Camera>(), cam => Assert.Equal((CameraClearFlags.SolidColor, nightColor), (cam.clearFlags, cam.backgroundColor)));
	}

	[Fact]
	public void ConifersAreHidden ()
	{
		Night();
		Assert.False(GameObject.Find("Conifer_01").GetComponent<MeshRenderer>().enabled);
		// The bench shows that other meshes stay shown.
		Assert.True(GameObject.Find("Bench").GetComponent<MeshRenderer>().enabled);
	}

	[Fact]
	public void VersionLabelGetsTheNoteOnceEvenWhenItAppearsLate ()
	{
		Text label = Label();
		// Hidden through the first pass, the label is shown again later. Then 160 frames must add
		// the note once.
		label.gameObject.SetActive(false);
		Night();
		label.gameObject.SetActive(true);
		Game.Run(160);
		Assert.Equal("2022.1.1\nNight3D Mod v1.5.1", label.text);
	}

	[Fact]
	public void GTogglesTheFirstPersonFlashlight ()
	{
		Night();
		// The flashlight is the one light sharing a GameObject with a camera, and it starts off.
		Light lighter = Assert.Single(Resources.FindObjectsOfTypeAll<Light>(), light => light.GetComponent<Camera>());
		Assert.Equal(("FirstPersonCharacter", LightType.Spot, false), (lighter.name, lighter.type, lighter.enabled));
		// Ten held frames toggle once, so the toggle follows the press, not each held frame.
		Game.Press("g", 10);
		Assert.True(lighter.enabled);
		Game.Press("g", 1);
		Assert.False(lighter.enabled);
	}
}
