//unity
using UnityEngine;
using UnityEngine.Networking;
using RoR2.Projectile;
using RoR2;

using HG;
using R2API.Networking.Interfaces;
using R2API.Networking;

namespace Piccolo
{
    /// <summary>
    /// Holds the hellzone projectile and its impact effect, both built by CreatePrefabs.
    /// BaseSpecialAlt fires Prefabs.hellzoneProjectile, so CreatePrefabs must run before that skill
    /// is used.
    /// </summary>
    class Prefabs
    {
        internal static GameObject hellzoneProjectile;
        internal static GameObject hellzoneProjectileImpactEffect;

        
        internal static void CreatePrefabs()
        {
            // Cloned from the shared yellow ki blast with network registration enabled, then given
            // the hellzone behaviour and its own start sound.
            hellzoneProjectile = R2API.PrefabAPI.InstantiateClone(DBZUtils.Prefabs.kiBlastProjectileYellowNoTarget, "HellzoneGrenadeProjectile", true);
            hellzoneProjectile.AddComponent<HellzoneGrenadeProjectileBehaviour>();
            ProjectileController projectileController = hellzoneProjectile.GetComponent<ProjectileController>();
            projectileController.startSound = "Play_DBZ_Piccolo_Hellzone_Projectile";


            ProjectileSingleTargetImpact projSingleImpact = hellzoneProjectile.GetComponent<ProjectileSingleTargetImpact>();
            // The impact effect is cloned rather than edited, so the source projectile keeps its
            // own impact sound. The clone is registered before it is assigned.
            hellzoneProjectileImpactEffect = R2API.PrefabAPI.InstantiateClone(projSingleImpact.impactEffect, "HellzoneProjectileImpactEffect", false);
            hellzoneProjectileImpactEffect.GetComponent<EffectComponent>().soundName = "Play_DBZ_Piccolo_Hellzone_Impact";
            R2API.ContentAddition.AddEffect(hellzoneProjectileImpactEffect);
            projSingleImpact.impactEffect = hellzoneProjectileImpactEffect;

            R2API.ContentAddition.AddProjectile(hellzoneProjectile);
        }
    }
}
