// Stand-in for the BepInEx plug-in loader, which can't be had here: the plug-in attribute, the
// plug-in base and its logger. The example adds the plug-in to a GameObject as the loader does.
using System;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		public string Name { get; }

		public BepInPlugin (string GUID, string Name, string Version) => this.Name = Name;
	}

	public class BaseUnityPlugin : MonoBehaviour
	{
		// Logs under the plug-in's name
		protected ManualLogSource Logger { get; }

		protected BaseUnityPlugin () => Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
	}
}

namespace BepInEx.Configuration
{
	// Plugin.cs imports this namespace and uses nothing in it
	public class ConfigFile
	{
	}
}

namespace BepInEx.Logging
{
	public class ManualLogSource
	{
		readonly string sourceName;

		public ManualLogSource (string sourceName) => this.sourceName = sourceName;

		public void LogInfo (object data) => Console.WriteLine($"[Info   :{sourceName}] {data}");
	}
}
