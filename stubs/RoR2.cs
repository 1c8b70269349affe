// Stand-in for the game (RoR2, RoR2.Skills, RoR2.Projectile, EntityStates, KinematicCharacterController,
// HG): the bodies, skills, state machines, searches, effects and projectiles that the plug-in calls,
// doing their work plainly on the stand-in engine. No networking, physics or rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    public class CharacterBody : MonoBehaviour
    {
        [Flags]
        public enum BodyFlags
        {
            ImmuneToExecutes = 1 << 4
        }

        private readonly Dictionary<BuffDef, int> buffCounts = new Dictionary<BuffDef, int>();
        private readonly List<KeyValuePair<BuffDef, float>> timedBuffs = new List<KeyValuePair<BuffDef, float>>();

        public string baseNameToken;
        public string subtitleNameToken;
        public BodyFlags bodyFlags;
        public bool rootMotionInMainState;
        public float mainRootSpeed;
        public float baseMaxHealth;
        public float levelMaxHealth;
        public float baseRegen;
        public float levelRegen;
        public float baseMaxShield;
        public float levelMaxShield;
        public float baseMoveSpeed;
        public float levelMoveSpeed;
        public float baseAcceleration;
        public float baseJumpPower;
        public float levelJumpPower;
        public float baseDamage;
        public float levelDamage;
        public float baseAttackSpeed;
        public float levelAttackSpeed;
        public float baseCrit;
        public float levelCrit;
        public float baseArmor;
        public float levelArmor;
        public int baseJumpCount;
        public float sprintingSpeedMultiplier;
        public bool wasLucky;
        public bool hideCrosshair;
        public HullClassification hullClassification;
        public Texture portraitIcon;
        public bool isChampion;
        public VehicleSeat currentVehicle;
        public uint skinIndex;
        public Color bodyColor;
        public Transform aimOriginTransform;
        public CharacterMaster master;
        public bool isBoss;

        /// <summary>Level 1: the level stats add nothing yet.</summary>
        public float damage => baseDamage;

        public float crit => baseCrit;

        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();

        public ModelLocator modelLocator => GetComponent<ModelLocator>();

        public Vector3 corePosition => transform.position;

        public void AddBuff(BuffDef buffDef)
        {
            buffCounts[buffDef] = GetBuffCount(buffDef) + 1;
        }

        public void RemoveBuff(BuffDef buffDef)
        {
            buffCounts[buffDef] = Math.Max(0, GetBuffCount(buffDef) - 1);
        }

        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            AddBuff(buffDef);
            timedBuffs.Add(new KeyValuePair<BuffDef, float>(buffDef, duration));
        }

        public int GetBuffCount(BuffDef buffDef)
        {
            return buffCounts.TryGetValue(buffDef, out int count) ? count : 0;
        }

        private void FixedUpdate()
        {
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                float left = timedBuffs[i].Value - Time.fixedDeltaTime;
                if (left > 0f)
                {
                    timedBuffs[i] = new KeyValuePair<BuffDef, float>(timedBuffs[i].Key, left);
                    continue;
                }
                RemoveBuff(timedBuffs[i].Key);
                timedBuffs.RemoveAt(i);
            }
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health;

        public CharacterBody body => GetComponent<CharacterBody>();

        public void TakeDamage(DamageInfo damageInfo)
        {
            // This only subtracts the damage. The game's TakeDamage also applies armor, crits,
            // procs and death.
            health -= damageInfo.damage;
        }
    }

    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
    }

    public enum TeamIndex
    {
        None = -1,
        Neutral,
        Player,
        Monster
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex;
    }

    public struct TeamMask
    {
        private int mask;

        public bool HasTeam(TeamIndex teamIndex)
        {
            return teamIndex >= 0 && (mask & 1 << (int)teamIndex) != 0;
        }

        /// <summary>Every team but the given one and Neutral.</summary>
        public static TeamMask GetEnemyTeams(TeamIndex teamIndex)
        {
            int teams = 1 << (int)TeamIndex.Player | 1 << (int)TeamIndex.Monster;
            return new TeamMask { mask = teams & ~(teamIndex >= 0 ? 1 << (int)teamIndex : 0) };
        }
    }

    public class SetStateOnHurt : MonoBehaviour
    {
        /// <summary>The last stun put on this object (stand-in only: the host reads it).</summary>
        public float stunDuration;

        public static void SetStunOnObject(GameObject target, float duration)
        {
            SetStateOnHurt setStateOnHurt = target.GetComponent<SetStateOnHurt>();
            if (setStateOnHurt)
            {
                // Only the duration is recorded. The game puts the target into a stun state.
                setStateOnHurt.stunDuration = duration;
            }
        }
    }

    [RequireComponent(typeof(KinematicCharacterMotor))]
    public class CharacterMotor : MonoBehaviour
    {
        public KinematicCharacterMotor Motor => GetComponent<KinematicCharacterMotor>();
    }

    public class RigidbodyMotor : MonoBehaviour
    {
        public Rigidbody rigid => GetComponent<Rigidbody>();
    }

    /// <summary>Finds the live hurt boxes within a radius of a point.</summary>
    public class SphereSearch
    {
        private List<HurtBox> candidates = new List<HurtBox>();

        public float radius;
        public LayerMask mask;
        public Vector3 origin;

        public SphereSearch RefreshCandidates()
        {
            // The mask is ignored, and every live hurt box is measured by its transform position.
            // The game searches physics colliders on the mask's layers.
            candidates = UnityEngine.Object.FindObjectsOfType<HurtBox>().Where(hurtBox => Vector3.Distance(hurtBox.transform.position, origin) <= radius).ToList();
            return this;
        }

        public SphereSearch FilterCandidatesByHurtBoxTeam(TeamMask mask)
        {
            candidates = candidates.Where(hurtBox => mask.HasTeam(TeamOf(hurtBox))).ToList();
            return this;
        }

        public SphereSearch OrderCandidatesByDistance()
        {
            candidates = candidates.OrderBy(hurtBox => Vector3.Distance(hurtBox.transform.position, origin)).ToList();
            return this;
        }

        public SphereSearch FilterCandidatesByDistinctHurtBoxEntities()
        {
            candidates = candidates.GroupBy(hurtBox => hurtBox.healthComponent).Select(group => group.First()).ToList();
            return this;
        }

        public HurtBox[] GetHurtBoxes()
        {
            return candidates.ToArray();
        }

        internal static TeamIndex TeamOf(HurtBox hurtBox)
        {
            TeamComponent team = hurtBox.healthComponent ? hurtBox.healthComponent.GetComponent<TeamComponent>() : null;
            return team ? team.teamIndex : TeamIndex.None;
        }
    }

    public struct LayerIndex
    {
        public LayerMask mask;

        public static readonly LayerIndex entityPrecise = new LayerIndex { mask = new LayerMask { value = 1 << 14 } };
    }

    public enum DamageType
    {
        Generic = 0
    }

    public enum DamageColorIndex
    {
        Default,
        Count
    }

    public class DamageInfo
    {
        public GameObject attacker;
        public GameObject inflictor;
        public float damage;
        public float procCoefficient;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
        public Vector3 position;
        public bool rejected;
    }

    public class BuffDef : ScriptableObject
    {
    }

    public static class RoR2Content
    {
        public static class Buffs
        {
            public static readonly BuffDef Weak = new BuffDef { name = "bdWeak" };
        }
    }

    public static class Util
    {
        private static readonly System.Random random = new System.Random();

        public static Vector2 Vector3XZToVector2XY(Vector3 vector)
        {
            return new Vector2(vector.x, vector.z);
        }

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward)
        {
            return forward.magnitude > 1E-05f ? Quaternion.LookRotation(forward) : Quaternion.identity;
        }

        /// <summary>True with the given percent chance.</summary>
        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster = null)
        {
            // The master argument is ignored, so luck never changes the roll. In the game, the
            // master's luck applies.
            return percentChance > 0f && random.NextDouble() * 100.0 < percentChance;
        }
    }

    public class Xoroshiro128Plus
    {
        private readonly System.Random random = new System.Random();

        public int RangeInt(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }
    }

    public static class RoR2Application
    {
        public static readonly Xoroshiro128Plus rng = new Xoroshiro128Plus();
    }

    public class EffectComponent : MonoBehaviour
    {
        public string soundName;
    }

    public static class EffectManager
    {
        /// <summary>Spawns the effect at the named child of the object's model.</summary>
        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
            ModelLocator modelLocator = obj.GetComponent<ModelLocator>();
            ChildLocator childLocator = modelLocator && modelLocator.modelTransform ? modelLocator.modelTransform.GetComponent<ChildLocator>() : null;
            Transform muzzle = childLocator ? childLocator.FindChild(muzzleName) : null;
            if (muzzle)
            {
                SimpleEffect(effectPrefab, muzzle.position, muzzle.rotation, transmit);
            }
        }

        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit)
        {
            UnityEngine.Object.Instantiate(effectPrefab, position, rotation);
        }
    }

    public class SurvivorDef : ScriptableObject
    {
        public GameObject bodyPrefab;
        public string cachedName;
        public Color primaryColor;
        public float desiredSortPosition;
        public bool hidden;
    }

    public class CharacterCameraParams : ScriptableObject
    {
    }

    public class CameraTargetParams : MonoBehaviour
    {
        public enum AimType
        {
            Standard,
            Aura
        }

        /// <summary>An aim type held until disposed.</summary>
        public class AimRequest : IDisposable
        {
            public readonly AimType aimType;
            private readonly List<AimRequest> owner;

            internal AimRequest(AimType aimType, List<AimRequest> owner)
            {
                this.aimType = aimType;
                this.owner = owner;
                owner.Add(this);
            }

            public void Dispose()
            {
                owner.Remove(this);
            }
        }

        public CharacterCameraParams cameraParams;

        /// <summary>The requests not yet disposed (stand-in only: the host reads them).</summary>
        public readonly List<AimRequest> aimRequests = new List<AimRequest>();

        public AimRequest RequestAimType(AimType aimType)
        {
            return new AimRequest(aimType, aimRequests);
        }
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            public bool down;
            private bool wasDown;

            public bool justReleased => wasDown && !down;

            public void PushState(bool newState)
            {
                wasDown = down;
                down = newState;
            }
        }

        public Vector3 aimDirection = Vector3.forward;
        public ButtonState skill1;
        public ButtonState skill2;
        public ButtonState skill3;
        public ButtonState skill4;

        public Vector3 aimOrigin
        {
            get
            {
                CharacterBody body = GetComponent<CharacterBody>();
                return body && body.aimOriginTransform ? body.aimOriginTransform.position : transform.position;
            }
        }
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
        public Transform modelBaseTransform;
    }

    public class ChildLocator : MonoBehaviour
    {
        /// <summary>The descendant of that name.</summary>
        public Transform FindChild(string childName)
        {
            return Find(transform, childName);
        }

        private static Transform Find(Transform parent, string childName)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                Transform found = child.name == childName ? child : Find(child, childName);
                if (found)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class CharacterDeathBehavior : MonoBehaviour
    {
        public SerializableEntityStateType deathState;
    }

    public enum HullClassification
    {
        Human
    }

    public class VehicleSeat : MonoBehaviour
    {
    }

    public class CharacterMaster : MonoBehaviour
    {
    }

    public class HitBox : MonoBehaviour
    {
    }

    public class HitBoxGroup : MonoBehaviour
    {
        public string groupName;
        public HitBox[] hitBoxes;
    }

    public class SkillLocator : MonoBehaviour
    {
        [Serializable]
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken;
            public string skillDescriptionToken;
            public Sprite icon;
        }

        public GenericSkill primary;
        public GenericSkill secondary;
        public GenericSkill utility;
        public GenericSkill special;
        public PassiveSkill passiveSkill;
    }

    public class GenericSkill : MonoBehaviour
    {
        private SkillFamily _skillFamily;

        public SkillFamily skillFamily => _skillFamily;

        /// <summary>
        /// This is always the family's first variant, whereas the game uses the slot's current def.
        /// </summary>
        public SkillDef skillDef => _skillFamily.variants[0].skillDef;

        /// <summary>
        /// When the def is ready, hands a new instance of its activation state to the body's state
        /// machine of that name, at the def's interrupt priority.
        /// </summary>
        public bool ExecuteIfReady()
        {
            SkillDef def = skillDef;
            if (!def.IsReady(this))
            {
                return false;
            }
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(gameObject, def.activationStateMachineName);
            // No stock is consumed and no cooldown starts here, unlike the game's skill slot.
            return machine && machine.SetInterruptState(def.activationState.Instantiate(), def.interruptPriority);
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        private EntityState nextState;

        public string customName;
        public SerializableEntityStateType initialStateType;
        public SerializableEntityStateType mainStateType;

        public EntityState state { get; private set; }

        public void SetNextState(EntityState newNextState)
        {
            newNextState.outer = this;
            nextState = newNextState;
        }

        public void SetNextStateToMain()
        {
            SetNextState(mainStateType.Instantiate());
        }

        /// <summary>Refused while the current state's minimum interrupt priority is higher.</summary>
        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            EntityState current = nextState ?? state;
            if (current != null && current.GetMinimumInterruptPriority() > interruptPriority)
            {
                return false;
            }
            SetNextState(newNextState);
            return true;
        }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            return gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(machine => machine.customName == customName);
        }

        private void FixedUpdate()
        {
            if (state == null && nextState == null)
            {
                SetNextState((initialStateType.stateType != null ? initialStateType : mainStateType).Instantiate());
            }
            if (nextState != null)
            {
                EntityState entering = nextState;
                nextState = null;
                state?.OnExit();
                state = entering;
                state.OnEnter();
            }
            state.FixedUpdate();
        }

        private void Update()
        {
            state?.Update();
        }
    }

    public static class DummyEnemy
    {
        /// <summary>
        /// Host helper: a plain monster body at the position, with health, a hurt box, a stun
        /// receiver, and a character motor or a rigidbody.
        /// </summary>
        public static CharacterBody Spawn(Vector3 position, bool isBoss = false, bool rigid = false)
        {
            GameObject enemy = new GameObject("DummyEnemy");
            enemy.transform.position = position;
            CharacterBody body = enemy.AddComponent<CharacterBody>();
            body.isBoss = isBoss;
            HealthComponent health = enemy.AddComponent<HealthComponent>();
            health.health = 100f;
            enemy.AddComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
            enemy.AddComponent<SetStateOnHurt>();
            if (rigid)
            {
                enemy.AddComponent<Rigidbody>();
                enemy.AddComponent<RigidbodyMotor>();
            }
            else
            {
                enemy.AddComponent<CharacterMotor>();
            }
            GameObject hurtBox = new GameObject("HurtBox");
            hurtBox.transform.SetParent(enemy.transform);
            hurtBox.AddComponent<HurtBox>().healthComponent = health;
            return body;
        }
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public string activationStateMachineName;
        public SerializableEntityStateType activationState;
        public int baseMaxStock;
        public float baseRechargeInterval;
        public bool beginSkillCooldownOnSkillEnd;
        public bool canceledFromSprinting;
        public bool fullRestockOnAssign;
        public InterruptPriority interruptPriority;
        public bool isCombatSkill;
        public bool mustKeyPress;
        public bool cancelSprintingOnActivation;
        public int rechargeStock;
        public int requiredStock;
        public int stockToConsume;
        public Sprite icon;
        public string skillDescriptionToken;
        public string skillName;
        public string skillNameToken;
        public string[] keywordTokens;

        /// <summary>The stand-in keeps no stock or cooldown, so a plain skill is always ready.</summary>
        public virtual bool IsReady(GenericSkill skillSlot)
        {
            return true;
        }
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
            public ViewablesCatalog.Node viewableNode;
        }

        public Variant[] variants;
    }
}

namespace RoR2.Projectile
{
    public class ProjectileController : MonoBehaviour
    {
        public string startSound;
        public GameObject owner;

        public GameObject Networkowner => owner;
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
    }

    public class ProjectileSingleTargetImpact : MonoBehaviour
    {
        public GameObject impactEffect;
    }

    public class ProjectileTargetComponent : MonoBehaviour
    {
        public Transform target;
    }

    public class ProjectileSteerTowardTarget : MonoBehaviour
    {
        public float rotationSpeed = 90f;
    }

    public class MissileController : MonoBehaviour
    {
        public float maxVelocity = 25f;
    }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        /// <summary>
        /// Instantiates the prefab there, gives it its owner, damage and target, and posts its
        /// start sound.
        /// </summary>
        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit, DamageColorIndex damageColorIndex = DamageColorIndex.Default, GameObject target = null)
        {
            GameObject projectile = UnityEngine.Object.Instantiate(prefab, position, rotation);
            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            controller.owner = owner;
            ProjectileDamage projectileDamage = projectile.GetComponent<ProjectileDamage>();
            projectileDamage.damage = damage;
            projectileDamage.force = force;
            projectileDamage.crit = crit;
            projectileDamage.damageColorIndex = damageColorIndex;
            ProjectileTargetComponent targetComponent = projectile.GetComponent<ProjectileTargetComponent>();
            if (targetComponent && target)
            {
                targetComponent.target = target.transform;
            }
            if (!string.IsNullOrEmpty(controller.startSound))
            {
                AkSoundEngine.PostEvent(controller.startSound, projectile);
            }
        }
    }
}

namespace RoR2.UI
{
    public class HUD
    {
    }
}

namespace RoR2.Orbs
{
    public class OrbManager
    {
    }
}

namespace RoR2.Networking
{
    public class NetworkManagerSystem
    {
    }
}

namespace HG
{
    public static class ArrayUtils
    {
    }
}

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            transform.position = position;
        }
    }
}

namespace RoR2
{
    public static class ViewablesCatalog
    {
        public class Node
        {
            public Node(string name, bool isFolder, Node parent = null)
            {
            }
        }
    }
}

namespace EntityStates
{
    public enum InterruptPriority
    {
        Any,
        Skill
    }

    public struct SerializableEntityStateType
    {
        public SerializableEntityStateType(Type stateType)
        {
            this.stateType = stateType;
        }

        public Type stateType { get; }

        internal EntityState Instantiate()
        {
            return (EntityState)Activator.CreateInstance(stateType, true);
        }
    }

    public class EntityState
    {
        public RoR2.EntityStateMachine outer;

        protected float fixedAge;
        protected float age;

        protected GameObject gameObject => outer.gameObject;
        /// <summary>
        /// This is always true in the stub. In the game it holds only where the object has
        /// authority.
        /// </summary>
        protected bool isAuthority => true;
        protected RoR2.CharacterBody characterBody => GetComponent<RoR2.CharacterBody>();
        protected RoR2.InputBankTest inputBank => GetComponent<RoR2.InputBankTest>();
        protected RoR2.CharacterDirection characterDirection => GetComponent<RoR2.CharacterDirection>();
        protected RoR2.CameraTargetParams cameraTargetParams => GetComponent<RoR2.CameraTargetParams>();
        protected RoR2.TeamComponent teamComponent => GetComponent<RoR2.TeamComponent>();

        protected T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public virtual void OnEnter()
        {
        }

        public virtual void FixedUpdate()
        {
            fixedAge += Time.fixedDeltaTime;
        }

        public virtual void Update()
        {
            age += Time.deltaTime;
        }

        public virtual void OnExit()
        {
        }

        public virtual InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }

        protected Transform GetModelTransform()
        {
            RoR2.ModelLocator modelLocator = GetComponent<RoR2.ModelLocator>();
            return modelLocator ? modelLocator.modelTransform : null;
        }

        protected Animator GetModelAnimator()
        {
            Transform model = GetModelTransform();
            return model ? model.GetComponent<Animator>() : null;
        }

        protected Transform FindModelChild(string childName)
        {
            Transform model = GetModelTransform();
            RoR2.ChildLocator childLocator = model ? model.GetComponent<RoR2.ChildLocator>() : null;
            return childLocator ? childLocator.FindChild(childName) : null;
        }

        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
            // The layer, playback-rate parameter and duration are ignored. The game plays the
            // state on the named layer and sets the rate from the duration.
            Animator animator = GetModelAnimator();
            if (animator)
            {
                animator.Play(animationStateName);
            }
        }

        protected Ray GetAimRay()
        {
            return new Ray(inputBank.aimOrigin, inputBank.aimDirection);
        }

        protected static void Destroy(UnityEngine.Object obj)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    public class BaseState : EntityState
    {
        protected float damageStat;

        public override void OnEnter()
        {
            base.OnEnter();
            if (characterBody)
            {
                damageStat = characterBody.damage;
            }
        }
    }

    public class BaseSkillState : BaseState
    {
    }

    public class Idle : EntityState
    {
    }
}

namespace EntityStates.Commando
{
    public class DeathState : EntityState
    {
    }
}
