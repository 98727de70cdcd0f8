/*
 * Turns the game's scenes into a night setting once the player agrees in a prompt. Update drives
 * everything on a timer. Until the player answers, it shows a copied rules window whose two
 * buttons call Activate. After a yes, each period rescans all lights, cameras and mesh renderers
 * and reapplies the night changes, so objects loaded later are converted too. Each pass skips what
 * it already changed, so repeating it is harmless, and separately the G key toggles a spotlight on
 * the first-person camera every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace td2night3d
{
	// Main mod
	public class Night3D : MonoBehaviour
	{
		/// <summary>
		/// Set once the version text has been extended; it stays false, and the text is looked for
		/// again each pass, while the text object is not found.
		/// </summary>
		public bool staticChanged = false;
		/// <summary>
		/// Seconds since the last pass; starting at 3 makes the first pass run about 2 seconds
		/// after start, and later ones about every 5 seconds.
		/// </summary>
		public float updatePeriod = 3f;
		public bool enabled = false;
		/// <summary>
		/// Set once the prompt has been shown, so it is built at most once.
		/// </summary>
		public bool prompt = false;
		public GameObject offOnlyGO = null;

		/// <summary>
		/// Spotlight added to the first-person camera by PrepareLighter and switched on and off in
		/// Update.
		/// </summary>
		private Light lighter = null;
		/// <summary>
		/// G key state from the previous frame, so a press can be told apart from holding the key.
		/// </summary>
		public bool prevG = false;
		public bool lighterOn = false;
		/// <summary>
		/// Last lighter state applied, so the light is touched only when lighterOn changes.
		/// </summary>
		public bool prevlighterOn = false;

		private void PrepareLighter (GameObject character)
		{
			// Skipping objects that already have a Light keeps repeated passes from adding a
			// second one.
			if (!character || character.GetComponent<Light>() != null)
				return;
			
			Debug.Log("[N3D] Preparing lighter for " + character.transform.name);
			lighter = character.AddComponent<Light>();
			lighter.intensity = 20f;
			lighter.range = 20f;
			lighter.type = LightType.Spot;
			lighter.innerSpotAngle = 10f;
			lighter.spotAngle = 35f;
			// Starts off; Update turns it on after G is pressed.
			lighter.enabled = false;
		}

		private void PrepareCam (Camera cam)
		{
			// A solid near-black blue clear replaces the sky background.
			cam.backgroundColor = new Color(0f, 0f, 0.05f, 1f);
			cam.clearFlags = CameraClearFlags.SolidColor;
		}

		private void PrepareLight (Light light)
		{
			string[] keywords = {
				"tylprawy_zal", "tyllewy_zal", "tylgora_zal", "przodprawy_zal", "przodlewy_zal", "przodgora_zal",
				"rearright_zal", "rearleft_zal", "reartop_zal", "frontright_zal", "frontleft_zal", "fronttop_zal"
			}; // keywords for vehicle lamps

			Transform tran = light.gameObject.transform;
			// Only the lamps' original point lights pass this check; the renames below make both
			// the original and its copy fail it, so later passes leave them alone.
			if (tran.name != "Point light")
				return;
			if (tran.parent == null)
				return;
			string parent = tran.parent.name;
			// Keywords are lowercase, so parent names match in any case.
			if (System.Array.IndexOf(keywords, parent.ToLower()) == -1)
				return;

			Debug.Log("[N3D] Preparing night light for " + parent);
			// The copy becomes a hard-shadowed spot at the lamp's pose, while the original stays a
			// point light with raised intensity.
			var nl = Instantiate(light);
			nl.intensity = 50f;
			nl.range = 100f;
			nl.color = new Color(1f, 1f, 0.86f, 1f);
			nl.shadows = LightShadows.Hard;
			nl.type = LightType.Spot;
			nl.gameObject.transform.name = "Night light B";
			Transform ntran = nl.gameObject.transform;
			// The parent is set before the local values are copied, so they are relative to the
			// lamp.
			ntran.parent = tran.parent;
			ntran.localPosition = tran.localPosition;
			ntran.localRotation = tran.localRotation;
			ntran.localScale = tran.localScale;

			light.gameObject.transform.name = "Night light A";
			light.intensity = 50f;
		}

		public void PrepareAllLights ()
		{
			// FindObjectsOfTypeAll also returns inactive objects, so lights that are not yet
			// active are converted as well.
			Object[] lights = Resources.FindObjectsOfTypeAll(typeof(Light)); // all lights
			foreach (Light light in lights)
			{
				PrepareLight(light);
			}
		}

		public void PrepareAllCams ()
		{
			Object[] cams = Resources.FindObjectsOfTypeAll(typeof(Camera)); // all cams
			foreach (Camera cam in cams)
			{
				PrepareCam(cam);
				// Character lighting
				if (cam.gameObject.transform.name == "FirstPersonCharacter" && cam.gameObject.scene.IsValid())
					PrepareLighter(cam.gameObject);
			}
		}

		public void PrepareStatic ()
		{
			// Disable sun and change other settings (only once)
			GameObject sun = GameObject.Find("Sun");
			// An active sun means this scene is not converted yet, so the render colors are set
			// together with hiding it, and not again while it stays hidden.
			if (sun && sun.activeSelf)
			{
				Debug.Log("[N3D] Deactivating sun...");
				sun.SetActive(false);

				Debug.Log("[N3D] Changing RenderSettings...");
				RenderSettings.ambientSkyColor = new Color(0f, 0f, 0.05f, 1f);
				RenderSettings.fogColor = new Color(0f, 0f, 0.05f, 1f);
			}

			// Change version text
			if (!staticChanged)
			{
				Debug.Log("[N3D] Changing version text...");
				GameObject vers = GameObject.Find("Main Menu/Version/Text");
				if (vers != null)
				{
					Text vertext = vers.GetComponent<Text>();
					vertext.text += "\nNight3D Mod v" + PluginInfo.PLUGIN_VERSION;
					staticChanged = true;
				}
			}
		}

		public void HideConifers ()
		{
			Object[] meshes = Resources.FindObjectsOfTypeAll(typeof(MeshRenderer));
			foreach (MeshRenderer mesh in meshes)
			{
				// Renderers that are already hidden are skipped, so each pass only touches new
				// ones.
				if (!mesh.enabled)
					continue;

				Transform tran = mesh.gameObject.transform;
				if (!mesh.gameObject || !tran)
					continue;
					
				// Any object whose name contains conifer, in any case, loses its renderer.
				if (tran.name.ToLower().Contains("conifer"))
					mesh.enabled = false;
			}
		}

		public void ShowPrompt ()
		{
			// Copy rules menu for customization, because why not
			ScrollRect[] allWindows = Resources.FindObjectsOfTypeAll<ScrollRect>();
			foreach (ScrollRect window in allWindows)
			{
				Transform wintran = window.gameObject.transform;
				if (wintran && wintran.name != "Rules") continue;
				
				// The Rules scroll view's third ancestor is taken as the whole rules window to
				// copy.
				GameObject rules = wintran.parent.parent.parent.gameObject;
				// The copy sits beside the original and is shown; the children below are reached
				// by index, so they depend on the window's child order.
				offOnlyGO = Instantiate(rules, rules.transform.parent);
				offOnlyGO.SetActive(true);
				// Background
				offOnlyGO.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 450f);
				offOnlyGO.GetComponent<Image>().color = Color.black;
				// Center area
				Transform o2_center = offOnlyGO.transform.GetChild(1);
				o2_center.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 450f);
				// Window
				Transform o3_window = o2_center.GetChild(0);
				// Playground
				Transform o4_playground = o3_window.GetChild(0);
				o4_playground.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -10f);
				o4_playground.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(-20f, 127.95f);
				// Title
				Text title = o3_window.GetChild(3).gameObject.GetComponent<Text>();
				title.text = "Night3D Mod";
				// Text
				GameObject textGO = GameObject.Find("Main Menu/Rules(Clone)/Window/Content/Rules/List/Content/Text");
				Text text = textGO.GetComponent<Text>();
				text.text = "Dzięki za korzystanie z mojego moda!\n\nPrzed rozpoczęciem gry, musisz zapoznać się z kilkoma ważnymi sprawami:\n\n- z moda można korzystać tylko w trybie singleplayer. Zarząd TD2 uznał, że jazda multiplayer byłaby zbyt niebezpieczna, więc niestety trzeba się dostosować. Jeśli jednak jakimś cudem ominiesz zabezpieczenia moda (do czego nie zachęcam), wiedz, że jedziesz tylko i wyłącznie na własną odpowiedzialność i NIE WOLNO ci się powoływać na używanie modyfikacji w przypadku jakiegoś incydentu!\n\n- niektóre semafory, tarcze, wskaźniki mogą nie być dobrze widoczne w trybie nocnym - zachowaj szczególną ostrożność, a najlepiej włącz Asystenta Prędkości w ustawieniach gry\n\n- w trybie pierwszoosobowym (poza kabiną pojazdu) istnieje możliwość włączenia latarki klawiszem 'G'. Może ci się przydać\n\n- gra nie jest przystosowana do trybu nocnego. Spodziewaj się dziwnych błędów graficznych, świecąch ławek na peronach itp.\n\n- mod jest kompatybilny z wersją symulatora 2022.1.1. Właściwie nie wiem co się stanie, gdy spróbujesz uruchomić go na innych wersjach\n\n- w niedalekiej przyszłości podobno ma się pojawić oficjalny tryb nocny, wtedy moja modyfikacja prawdopodobnie nie będzie już potrzebna, póki co mamy co mamy\n\nCzy mimo to chcesz korzystać z moda w tej sesji (do ponownego uruchomienia gry)? \nWybranie opcji \"Tak\" zablokuje multiplayer i aktywuje moda.\nWybranie opcji \"Nie\" pozostawi grę niezmodyfikowaną\n\npozdrawiamm, galratra ^^";
				// Button1
				Button b1 = o3_window.GetChild(1).gameObject.GetComponent<Button>();
				// Clearing the persistent calls removes the handlers the button brought from the
				// rules window, so pressing it does not run the original rules action.
				b1.onClick.m_PersistentCalls.Clear();
				b1.onClick.AddListener(() => {Activate(true);});
				// The two buttons are placed symmetrically, 99.2 units either side of center.
				b1.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-99.2f, -115f);
				// Button2
				Button b2 = o3_window.GetChild(2).gameObject.GetComponent<Button>();
				b2.onClick.m_PersistentCalls.Clear();
				b2.onClick.AddListener(() => {Activate(false);});
				b2.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(99.2f, -115f);
			}
		}

		public void Activate (bool state)
		{
			enabled = state;
			// Either answer closes the prompt; after false, Update does no more passes, because
			// enabled is false and prompt is already set.
			offOnlyGO.SetActive(false);
			// Lock Multiplayer
			if (state)
			{
				// A yes also makes the main menu Multiplayer button unclickable for the rest of
				// the session.
				GameObject multiplayer = GameObject.Find("Main Menu/Mode/Layout/Multiplayer");
				multiplayer.GetComponent<Button>().interactable = false;
			}
		}

		private void Start ()
		{
			Debug.Log("[N3D] Night3D component initialized and starting!");
		}
		
		private void Update ()
		{
			// Key update
			bool currG = Input.GetKey("g");
			// True only on the first frame the key is down, so holding G toggles once.
			if (currG && !prevG)
			{
				Debug.Log("[N3D] Lighter state changed");
				lighterOn = !lighterOn;
			}
			prevG = currG;

			// The new state is applied only on a change and only when a lighter exists.
			if (prevlighterOn != lighterOn && lighter)
			{
				Debug.Log(lighter);
				lighter.enabled = lighterOn;
			}
			prevlighterOn = lighterOn;

			// For example, from the initial 3 at 60 frames per second, about 120 frames pass
			// before the value exceeds 5 and a pass runs.
			if (updatePeriod > 5f)
			{
				if (enabled)
				{
					PrepareAllLights();
					PrepareAllCams();
					HideConifers();
					PrepareStatic();
				}
				else if (!prompt)
				{
					ShowPrompt();
					prompt = true;
				}
				// The timer is reset in both branches, so after the prompt it keeps cycling
				// without doing work until Activate(true).
				updatePeriod = 0f;
			}
			updatePeriod += Time.deltaTime;
		}
	}
}
