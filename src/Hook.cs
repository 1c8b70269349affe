/*
 * Holds an empty Hooks method, so calling it installs no hooks.
 */
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using DBZUtils;
using R2API;
using MonoMod.Cil;
using Mono.Cecil.Cil;

namespace Piccolo
{
	class Hook
	{
		internal static void Hooks()
		{
		}
	}
}
