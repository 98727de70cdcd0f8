/*
 * Registers the mod with BepInEx and attaches the Night3D component once the game's SceneLoader
 * object exists.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace td2night3d
{
	// Plugin configuration
	public static class PluginInfo
	{
		/// <summary>
		/// Identity constants used by the plugin attribute; the version is also appended to the
		/// menu version text.
		/// </summary>
		public const string PLUGIN_GUID = "pl.bravalix.td2night3d";
		public const string PLUGIN_NAME = "pl.bravalix.td2night3d";
		public const string PLUGIN_VERSION = "1.5.1";
	}
	
	// Start Mod
	[BepInPlugin(PluginInfo.PLUGIN_GUID, PluginInfo.PLUGIN_NAME, PluginInfo.PLUGIN_VERSION)]
	public class Plugin : BaseUnityPlugin
	{
		private bool initialized = false;

		private void Awake ()
		{
			// Plugin startup logic
			Logger.LogInfo($"[N3D] Plugin {PluginInfo.PLUGIN_NAME} is loaded!");
		}

		private void Update ()
		{
			if (initialized)
				return;

			// Polled every frame until SceneLoader appears; after Night3D is added, initialized
			// ends the search.
			GameObject loader = GameObject.Find("SceneLoader");
			if (!loader) return;
			loader.AddComponent<Night3D>();
			initialized = true;
		}
	}
}
