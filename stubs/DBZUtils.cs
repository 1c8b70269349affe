// Replacement for DBZUtils, the maker's shared library for these survivors, which can't be had here:
// written from what the plug-in calls. It builds survivor bodies, config files and hit boxes, keeps
// the survivor catalog, and holds the skill parts, prefabs and states the plug-in stands on. The
// states the plug-in only names, whose behaviour is the library's own, are empty.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using EntityStates;
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;

namespace DBZUtils
{
    public static class DBZSurvivors
    {
        public struct TransformMemory
        {
            public Vector3 position;
        }

        /// <summary>Where each model stands in the character-select scene.</summary>
        public static Dictionary<GameObject, TransformMemory> survivorSceneProps = new Dictionary<GameObject, TransformMemory>();

        /// <summary>
        /// Builds the body "name + Body" around the model itself and registers its survivor def.
        /// The "Body" state machine comes first, so it is the one GetComponent returns.
        /// </summary>
        public static CharacterBody SetupNewDBZSurvivor(GameObject model, string name, out SurvivorDef survivorDef)
        {
            GameObject body = new GameObject(name + "Body");
            CharacterBody characterBody = body.AddComponent<CharacterBody>();
            body.AddComponent<HealthComponent>();
            body.AddComponent<TeamComponent>().teamIndex = TeamIndex.Player;
            body.AddComponent<InputBankTest>();
            body.AddComponent<CharacterDirection>();
            body.AddComponent<CharacterMotor>();
            body.AddComponent<CameraTargetParams>();
            body.AddComponent<KiBehaviour>();
            body.AddComponent<SkillLocator>();
            body.AddComponent<CharacterDeathBehavior>();
            foreach (string machineName in new[] { "Body", "Weapon", "Slide", "NoMovement" })
            {
                EntityStateMachine machine = body.AddComponent<EntityStateMachine>();
                machine.customName = machineName;
                machine.mainStateType = new SerializableEntityStateType(machineName == "Body" ? typeof(DBZCharacterMain) : typeof(Idle));
            }

            GameObject modelBase = new GameObject("ModelBase");
            modelBase.transform.SetParent(body.transform);
            model.transform.SetParent(modelBase.transform);
            ModelLocator modelLocator = body.AddComponent<ModelLocator>();
            modelLocator.modelBaseTransform = modelBase.transform;
            modelLocator.modelTransform = model.transform;

            GameObject aimOrigin = new GameObject("AimOrigin");
            aimOrigin.transform.SetParent(body.transform);
            aimOrigin.transform.localPosition = new Vector3(0f, 1f, 0f);
            characterBody.aimOriginTransform = aimOrigin.transform;

            survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.bodyPrefab = body;
            survivorDef.cachedName = name;
            ContentAddition.AddSurvivorDef(survivorDef);
            return characterBody;
        }
    }

    public static class Utils
    {
        /// <summary>The body's own config file, named after the body, in the config folder.</summary>
        public static ConfigFile CreateConfig(CharacterBody body)
        {
            return new ConfigFile(Path.Combine(Paths.ConfigPath, body.name + ".cfg"), true);
        }

        /// <summary>A child holding a hit box scaled to the size, and a hit box group of that name on the parent.</summary>
        public static GameObject CreateHitbox(string name, Transform parent, Vector3 size)
        {
            GameObject hitBoxObject = new GameObject(name);
            hitBoxObject.transform.SetParent(parent);
            hitBoxObject.transform.localScale = size;
            HitBoxGroup group = parent.gameObject.AddComponent<HitBoxGroup>();
            group.groupName = name;
            group.hitBoxes = new[] { hitBoxObject.AddComponent<HitBox>() };
            return hitBoxObject;
        }
    }

    public class DBZSurvivorDef : ScriptableObject
    {
        public enum VFXColor
        {
            Blue,
            Gold,
            Orange
        }

        public class PowerupMemory
        {
            public float spentKiCoefficient;
            public float baseKillCoefficient;
            public float regularKillCoefficient;
            public float eliteKillCoefficient;
            public float bossKillCoefficient;
            public float baseItemCoefficient;
            public float whiteItemCoefficient;
            public float greenItemCoefficient;
            public float bossItemCoefficient;
            public float redItemCoefficient;
            public float lunarItemMaxCoefficient;
            public float moddedTierItemCoefficient;
            public float baseDamageDealtCoefficient;
            public float baseDamageTakenCoefficient;
            public int requiredKillsForBonus;
            public float bonusBasedOnRequiredKills;
        }

        public uint attackVO;
        public uint bossEncounterVO;
        public uint bossKillVO;
        public uint heavyHitVO;
        public uint killVO;
        public uint lightHitVO;
        public uint skillVO;
        public uint deathVO;
        public VFXColor vfxColor;
        public ConfigFile config;
        public List<string> powerupBodyList;
        public PowerupMemory memory;
    }

    public static class DBZSurvivorCatalog
    {
        private static readonly Dictionary<string, DBZSurvivorDef> defs = new Dictionary<string, DBZSurvivorDef>();

        public static void AddDBZSurvivorDef(string token, DBZSurvivorDef def)
        {
            defs[token] = def;
        }

        public static DBZSurvivorDef GetDBZSurvivorDef(string token)
        {
            return defs.TryGetValue(token, out DBZSurvivorDef def) ? def : null;
        }
    }

    public class KiBehaviour : MonoBehaviour
    {
        public bool hasPowerup;
        public float maxKiValue = 1f;
        public float passiveRegenValue = 0.02f;
        public bool passiveRegen;
    }

    public class DBZSkillDef : SkillDef
    {
        public float kiCost;
        public bool isSwitch;
        public bool isAimBased;
        public bool isKiCharge;
        public string[] newKeywordTokens = new string[0];

        /// <summary>An aim-based skill waits for the body's aim indicator to track a target.</summary>
        public override bool IsReady(GenericSkill skillSlot)
        {
            if (isAimBased)
            {
                DBZAimIndicator indicator = skillSlot.GetComponent<DBZAimIndicator>();
                if (!indicator || !indicator.GetTrackingTarget())
                {
                    return false;
                }
            }
            return base.IsReady(skillSlot);
        }
    }

    public class DBZAimIndicator : MonoBehaviour
    {
        private const float maxAngle = 20f;
        private const float maxDistance = 100f;

        /// <summary>The live enemy hurt box nearest the body's aim ray, within a cone ahead.</summary>
        public HurtBox GetTrackingTarget()
        {
            InputBankTest inputBank = GetComponent<InputBankTest>();
            TeamComponent team = GetComponent<TeamComponent>();
            TeamMask enemies = TeamMask.GetEnemyTeams(team ? team.teamIndex : TeamIndex.None);
            return FindObjectsOfType<HurtBox>()
                .Where(hurtBox => enemies.HasTeam(SphereSearch.TeamOf(hurtBox)))
                .Select(hurtBox => new { hurtBox, offset = hurtBox.transform.position - inputBank.aimOrigin })
                .Where(candidate => candidate.offset.magnitude <= maxDistance && Vector3.Angle(inputBank.aimDirection, candidate.offset) <= maxAngle)
                .OrderBy(candidate => Vector3.Angle(inputBank.aimDirection, candidate.offset))
                .Select(candidate => candidate.hurtBox)
                .FirstOrDefault();
        }
    }

    public class SkillSwitchBehaviour : MonoBehaviour
    {
        public List<SkillDef> secondarySkillDefList;
        public List<SkillDef> specialSkillDefList;
        public float baseSpecialCost;
        public float float1;
        public Ray aimRay;

        /// <summary>The slot that may run while a skill state lasts; -1 lets every slot run.</summary>
        public int executableSkill = -1;

        public void SetExecutableSkills(int skillIndex)
        {
            executableSkill = skillIndex;
        }
    }

    /// <summary>On the model; the animation clips' events set it.</summary>
    public class DBZSkillEventHandler : MonoBehaviour
    {
        public int fireCount;
        public string childName;
        public bool hellzoneCharge;
        public bool detonateHellzone;
    }

    public class BaseDBZSkillState : BaseSkillState
    {
        protected SkillSwitchBehaviour skillBehaviour => GetComponent<SkillSwitchBehaviour>();
        protected KiBehaviour kiBehaviour => GetComponent<KiBehaviour>();

        /// <summary>Turns the body to the flat aim direction.</summary>
        protected void AdjustModelForwardAimVector()
        {
            Vector3 aim = inputBank.aimDirection;
            Vector3 flat = new Vector3(aim.x, 0f, aim.z);
            if (flat.magnitude > 1E-05f)
            {
                characterDirection.moveVector = flat.normalized;
            }
        }
    }

    /// <summary>A charging beam: locks the other slots, keeps its aim ray and ends at its duration.</summary>
    public class BeamBaseState : BaseDBZSkillState
    {
        protected float duration;
        protected int skillIndex;
        protected float baseKiCost;
        protected Ray aimRay;

        protected virtual void PlayVO()
        {
        }

        protected virtual void PlayAnimation()
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();
            aimRay = GetAimRay();
            if (skillBehaviour)
            {
                skillBehaviour.SetExecutableSkills(skillIndex);
            }
            PlayAnimation();
            PlayVO();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            aimRay = GetAimRay();
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            if (skillBehaviour)
            {
                skillBehaviour.SetExecutableSkills(-1);
            }
        }
    }

    /// <summary>
    /// A fired beam: hits each enemy whose hurt box lies within the beam's radius of the stored aim
    /// ray, ahead of its origin, once.
    /// </summary>
    public class BeamFire : BaseDBZSkillState
    {
        private const float fireDuration = 0.5f;

        protected uint beamSFX;
        protected GameObject beamVFX;
        protected float beamRadius;
        protected float damageCoefficient;

        protected virtual void SetBeamVFX()
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();
            SetBeamVFX();
            Ray ray = skillBehaviour.aimRay;
            AkSoundEngine.PostEvent(beamSFX, gameObject);
            EffectManager.SimpleEffect(beamVFX, ray.origin, Util.QuaternionSafeLookRotation(ray.direction), true);
            TeamMask enemies = TeamMask.GetEnemyTeams(teamComponent.teamIndex);
            IEnumerable<HurtBox> hits = Object.FindObjectsOfType<HurtBox>()
                .Where(hurtBox => enemies.HasTeam(SphereSearch.TeamOf(hurtBox)))
                .Where(hurtBox =>
                {
                    Vector3 offset = hurtBox.transform.position - ray.origin;
                    float along = Vector3.Dot(offset, ray.direction);
                    return along > 0f && (offset - ray.direction * along).magnitude <= beamRadius;
                })
                .GroupBy(hurtBox => hurtBox.healthComponent)
                .Select(group => group.First());
            foreach (HurtBox hurtBox in hits.ToArray())
            {
                hurtBox.healthComponent.TakeDamage(new DamageInfo
                {
                    attacker = gameObject,
                    inflictor = gameObject,
                    damage = damageStat * damageCoefficient,
                    procCoefficient = 1f,
                    damageType = DamageType.Generic,
                    damageColorIndex = DamageColorIndex.Default,
                    position = hurtBox.transform.position
                });
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= fireDuration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
    }

    /// <summary>Placeholder prefabs, buffs and icons, built once.</summary>
    public static class Prefabs
    {
        public static readonly GameObject KiBlastMuzzleFlashYellow = Effect("KiBlastMuzzleFlashYellow");
        public static readonly GameObject beamCannonMuzzleFlash = Effect("BeamCannonMuzzleFlash");
        public static readonly GameObject punchHitFX = Effect("PunchHitFX");
        public static readonly GameObject beamCannonFX = Effect("BeamCannonFX");
        public static readonly GameObject kiBlastProjectileYellowNoTarget = Projectile("KiBlastProjectileYellowNoTarget");
        public static readonly GameObject kiBlastTrailYellow = Projectile("KiBlastTrailYellow");
        public static readonly BuffDef armorBoost = new BuffDef { name = "bdArmorBoost" };
        public static readonly BuffDef speedDebuff = new BuffDef { name = "bdSpeedDebuff" };
        public static readonly Sprite kamehamehaIconOrange = new Sprite { name = "kamehamehaIconOrange" };
        public static readonly Sprite superExplosiveWaveIcon = new Sprite { name = "superExplosiveWaveIcon" };
        public static readonly Sprite evilExplosionIcon = new Sprite { name = "evilExplosionIcon" };
        public static readonly Sprite lightGrenadeIcon = new Sprite { name = "lightGrenadeIcon" };

        private static GameObject Effect(string name)
        {
            GameObject effect = new GameObject(name);
            effect.AddComponent<EffectComponent>();
            return effect;
        }

        private static GameObject Projectile(string name)
        {
            GameObject projectile = new GameObject(name);
            projectile.AddComponent<Rigidbody>();
            projectile.AddComponent<ProjectileController>();
            projectile.AddComponent<ProjectileDamage>();
            projectile.AddComponent<ProjectileSingleTargetImpact>().impactEffect = Effect(name + "Impact");
            return projectile;
        }
    }

    public static class Sounds
    {
        public static readonly uint Play_DBZ_Common_Swing = 2254343641;
    }

    public class DBZCharacterMain : BaseState
    {
    }

    public class BasePowerupSpawnState : BaseState
    {
    }

    public class BaseKiState : BaseDBZSkillState
    {
    }

    public class DBZMeleeSkillState : BaseDBZSkillState
    {
    }

    public class ChargeMeleeAttack : BaseDBZSkillState
    {
    }

    public class AnimEventBeam : BaseDBZSkillState
    {
    }

    public class BulletEvilExplosionState : BaseDBZSkillState
    {
    }

    public class LightGrenadeState : BaseDBZSkillState
    {
    }

    public class ApocalypticBurst : BaseDBZSkillState
    {
    }

    public class FullPowerEnergyWave : BaseDBZSkillState
    {
    }
}
