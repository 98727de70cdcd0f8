// The game's part: the menu and the world that the plug-in acts on, loaded as the loader does
using System;
using td2night3d;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static class Game
	{
		// Set by the rules window's own buttons
		public static bool rulesAccepted;

		// Starts from an empty world with the menu and the world, and loads the plug-in
		public static void Build ()
		{
			Engine.Reset();
			rulesAccepted = false;
			Menu();
			World();
			new GameObject("BepInEx_Manager").AddComponent<Plugin>();
		}

		// Runs frames of 0.1 s
		public static void Run (int frames)
		{
			for (int i = 0; i < frames; i++)
				Engine.Frame(0.1f);
		}

		// Holds the key for the given frames, then releases it for one
		public static void Press (string key, int frames)
		{
			Engine.Hold(key, true);
			Run(frames);
			Engine.Hold(key, false);
			Run(1);
		}

		// Creates the SceneLoader that the plug-in waits for, and runs until the prompt is open
		public static Night3D Open ()
		{
			GameObject loader = new GameObject("SceneLoader");
			Run(25);
			return loader.GetComponent<Night3D>();
		}

		// Clicks the prompt's first button (Tak) or its second (Nie)
		public static void Click (Night3D night, int button) => night.offOnlyGO.transform.GetChild(1).GetChild(0).GetChild(button).GetComponent<Button>().onClick.Invoke();

		static GameObject Add (string name, Transform parent, params Type[] types)
		{
			var go = new GameObject(name, types);
			go.transform.parent = parent;
			return go;
		}

		static void Menu ()
		{
			Transform menu = new GameObject("Main Menu", typeof(RectTransform)).transform;
			Add("Text", Add("Version", menu).transform, typeof(Text)).GetComponent<Text>().text = "2022.1.1";
			GameObject rules = Add("Rules", menu, typeof(RectTransform), typeof(Image));
			rules.SetActive(false);
			Add("Background", rules.transform);
			Transform content = Add("Content", Add("Window", rules.transform, typeof(RectTransform)).transform, typeof(RectTransform)).transform;
			Transform list = Add("List", Add("Rules", content, typeof(RectTransform), typeof(ScrollRect)).transform).transform;
			Add("Text", Add("Content", list).transform, typeof(Text)).GetComponent<Text>().text = "Rules of the game";
			for (int i = 0; i < 2; i++)
				Add("Button", content, typeof(RectTransform), typeof(Button)).GetComponent<Button>().onClick.m_PersistentCalls.Add(() =>
				{
					rulesAccepted = true;
					Debug.Log("[Game] Rules accepted");
				});
			Add("Title", content, typeof(Text)).GetComponent<Text>().text = "Rules";
			Add("Multiplayer", Add("Layout", Add("Mode", menu).transform).transform, typeof(Button));
		}

		static void World ()
		{
			new GameObject("Sun", typeof(Light)).GetComponent<Light>().type = LightType.Directional;
			RenderSettings.ambientSkyColor = RenderSettings.fogColor = new Color(0.5f, 0.7f, 1f, 1f);
			Transform car = new GameObject("Car").transform;
			Lamp(Add("PrzodLewy_zal", car).transform);
			Lamp(Add("RearRight_zal", car).transform);
			Lamp(new GameObject("Street lamp").transform);
			new GameObject("FirstPersonCharacter", typeof(Camera));
			new GameObject("Main Camera", typeof(Camera));
			new GameObject("Conifer_01", typeof(MeshRenderer));
			new GameObject("Bench", typeof(MeshRenderer));
		}

		static void Lamp (Transform parent)
		{
			GameObject lamp = Add("Point light", parent, typeof(Light));
			Light light = lamp.GetComponent<Light>();
			light.type = LightType.Point;
			light.intensity = 2f;
			lamp.transform.localPosition = new Vector3(0.8f, 0.5f, 2f);
			lamp.transform.localRotation = new Quaternion(0f, 0.7f, 0f, 0.7f);
			lamp.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		}
	}
}
