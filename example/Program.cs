// Builds the game's scene, loads the plug-in, answers its prompt (Nie with the argument "no"), shows the night
using System;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;

// Drives one session of the game with the plug-in. It builds the scene and runs ten frames, then
// creates the SceneLoader so the prompt opens, and prints the prompt's title and the first line of
// its notice. After answering, it runs sixty frames, prints every light, camera and mesh and the
// version label, and presses G twice.
Game.Build();
Game.Run(10);
var night = Game.Open();
// The copied Content holds the rules list, two buttons and the title, so child 3 is the title.
Console.WriteLine("Prompt: " + night.offOnlyGO.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<Text>().text);
Console.WriteLine("Notice: " + GameObject.Find("Main Menu/Rules(Clone)/Window/Content/Rules/List/Content/Text").GetComponent<Text>().text.Split('\n')[0]);
// Click's 1 or 2 are the first or second button under Content.
Game.Click(night, args.Contains("no") ? 2 : 1);
Console.WriteLine($"Prompt open: {night.offOnlyGO.activeSelf}; Multiplayer interactable: {GameObject.Find("Main Menu/Mode/Layout/Multiplayer").GetComponent<Button>().interactable}");

Game.Run(60);
// Inactive lights are listed too, and a light at the root prints a blank parent.
foreach (Light light in Resources.FindObjectsOfTypeAll<Light>())
	Console.WriteLine($"Light {light.transform.parent?.name}/{light.name}: {light.type}, intensity {light.intensity}, shadows {light.shadows}");
// The cast uses Object's implicit bool, so a Sun that Find can't reach prints False.
Console.WriteLine($"Sun active: {(bool)GameObject.Find("Sun")}; ambient {RenderSettings.ambientSkyColor}; fog {RenderSettings.fogColor}");
foreach (Camera cam in Resources.FindObjectsOfTypeAll<Camera>())
	Console.WriteLine($"Camera {cam.name}: {cam.clearFlags}, {cam.backgroundColor}");
foreach (MeshRenderer mesh in Resources.FindObjectsOfTypeAll<MeshRenderer>())
	Console.WriteLine($"Mesh {mesh.name} shown: {mesh.enabled}");
Console.WriteLine("Version label: " + GameObject.Find("Main Menu/Version/Text").GetComponent<Text>().text);

// G held one frame, released
for (int i = 0; i < 2; i++)
{
	// Each pass holds G one frame and releases it one. The light is looked up again each time,
	// since it may not exist.
	Game.Press("g", 1);
	Light lighter = GameObject.Find("FirstPersonCharacter").GetComponent<Light>();
	Console.WriteLine("Flashlight on: " + (lighter ? lighter.enabled.ToString() : "none"));
}
