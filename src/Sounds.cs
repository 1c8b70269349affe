/*
 * Collects the numeric Wwise event IDs that the skill states pass to AkSoundEngine.PostEvent, each
 * under a readable field name.
 */
using UnityEngine;
using UnityEngine.Networking;
using RoR2.Networking;
using KinematicCharacterController;
using RoR2;

namespace Piccolo
{
    /// <summary>
    /// Prefabs sets the hellzone projectile and impact sounds by string event name, not through the
    /// matching fields here, so renaming one of those events means changing both places.
    /// </summary>
    internal class Sounds
    {
        /// <summary>
        /// These are static readonly rather than const, so callers read the values at run time
        /// instead of having them inlined at compile time.
        /// </summary>
        public static readonly uint Play_DBZ_Piccolo_BeamCannonVO = 65436214;
        public static readonly uint Play_DBZ_Piccolo_Powerup = 176317935;
        public static readonly uint Play_DBZ_Piccolo_Intro = 202401577;
        public static readonly uint Play_DBZ_Piccolo_Hellzone_Activate = 539292730;
        public static readonly uint Play_DBZ_Piccolo_Hellzone_Fire = 650652933;
        public static readonly uint Play_DBZ_Piccolo_Kill = 994773653;
        public static readonly uint Play_DBZ_Piccolo_EnergyWave_Fire = 1278032169;
        public static readonly uint Play_DBZ_Piccolo_BeamCannon_Charge = 1507920746;
        public static readonly uint Play_DBZ_Piccolo_Hellzone_Projectile = 1613332272;
        public static readonly uint Play_DBZ_Piccolo_HeavyDMG = 1804405834;
        public static readonly uint Play_DBZ_Piccolo_Attack = 1833864941;
        public static readonly uint Play_DBZ_Piccolo_Hellzone_Charge = 1883616241;
        public static readonly uint Play_DBZ_Piccolo_LightDMG = 2631489273;
        public static readonly uint Play_DBZ_Piccolo_BeamCannon_Fire = 2775130486;
        public static readonly uint Play_DBZ_Piccolo_Hellzone_Impact = 2984433491;
        public static readonly uint Play_DBZ_Piccolo_Skill = 3238033180;
        public static readonly uint Play_DBZ_Piccolo_BossKill = 3432347502;
        public static readonly uint Play_DBZ_Piccolo_FinalBossEncounter = 3592626027;
        public static readonly uint Play_DBZ_Piccolo_Death = 4151146161;
    }
}
