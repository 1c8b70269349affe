/*
 * Loads the embedded asset bundle into a shared static field, then reads the embedded sound bank
 * into memory and registers it with R2API.
 */
using BepInEx.Configuration;
using RoR2;
using RoR2.Projectile;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using R2API.SoundAPI;
using R2API;

namespace Piccolo
{
	class Assets
	{
		public static AssetBundle MainAssetBundle = null;

		public static void PopulateAssets()
		{
			// The null check keeps the bundle from loading twice on repeated calls.
			if (MainAssetBundle == null)
			{
				using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Piccolo.piccoloassets"))
				{
					MainAssetBundle = AssetBundle.LoadFromStream(manifestResourceStream);
				}
			}
			using (Stream sbs = Assembly.GetExecutingAssembly().GetManifestResourceStream("Piccolo.Piccolo.bnk"))
			{
				// The buffer is sized to the whole resource.
				byte[] data = new byte[sbs.Length];
				sbs.Read(data, 0, data.Length);
				SoundBanks.Add(data);
			};
		}
	}
}
