/*
 * Runs a six-second barrage that keeps the character facing its entry aim and fires projectiles
 * around the aim indicator's tracked target, passing that target to each projectile. OnEnter adds
 * an armor buff on the server, calls SetExecutableSkills(3), requests the aura camera aim, and
 * caches the target and the aim direction. Each FixedUpdate reads and clears flags on the model's
 * DBZSkillEventHandler: fireCount releases shots, detonateHellzone plays an activation sound once,
 * and hellzoneCharge spawns hand effects. OnExit removes the buff, the camera request, the effects
 * and the skill limit.
 */
using System;

using EntityStates;
using UnityEngine;
using RoR2;
using UnityEngine.Networking;

using RoR2.UI;
using RoR2.Projectile;
using static RoR2.CameraTargetParams;

namespace Piccolo
{
    class BaseSpecialAlt : DBZUtils.BaseDBZSkillState
    {
        /// <summary>
        /// The aura camera aim request is taken in OnEnter and disposed in OnExit, and both steps
        /// use the same cameraTargetParams check.
        /// </summary>
        private CameraTargetParams.AimRequest request;
        private DBZUtils.DBZSkillEventHandler eventComponent;
        private DBZUtils.DBZAimIndicator indicatorComponent;
        private GameObject target;
        /// <summary>
        /// The aim is captured once at entry, so the facing and every projectile spread come from
        /// it and turning the camera mid-skill has no effect.
        /// </summary>
        private Vector3 aimDirection;
        /// <summary>
        /// Latches the activation sound so it plays once, even though detonateHellzone stays true
        /// across ticks.
        /// </summary>
        private bool detonated;
        private GameObject muzzleFlashL;
        private GameObject muzzleFlashR;
        private float duration = 6f;

        public override void OnEnter()
        {
            base.OnEnter();
            // Buff changes happen only on the server, and OnExit uses the same guard so the buff
            // count stays balanced.
            if (NetworkServer.active) characterBody.AddBuff(DBZUtils.Prefabs.armorBoost);
            if (skillBehaviour && kiBehaviour)
            {
                skillBehaviour.SetExecutableSkills(3);
            }

            this.eventComponent = GetModelTransform().GetComponent<DBZUtils.DBZSkillEventHandler>();
            if (eventComponent)
            {
                eventComponent.detonateHellzone = false;
            }
            indicatorComponent = GetComponent<DBZUtils.DBZAimIndicator>();
            target = indicatorComponent.GetTrackingTarget().healthComponent.gameObject;
            if (cameraTargetParams)
            {
                this.request = cameraTargetParams.RequestAimType(AimType.Aura);
            }
            PlayAnimation("FullBody, Override", "HellzoneGrenade", "Special", duration);
            aimDirection = GetAimRay().direction;
            AkSoundEngine.PostEvent(Sounds.Play_DBZ_Piccolo_Skill, gameObject);
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (inputBank && characterDirection)
            {
                // The stored aim is flattened to the ground plane. A straight up or down aim gives
                // a zero vector and leaves the facing unchanged.
                Vector2 vector2 = Util.Vector3XZToVector2XY(this.aimDirection);

                if (vector2 != Vector2.zero)
                {
                    vector2.Normalize();
                    Vector3 forward = new Vector3(vector2.x, 0f, vector2.y).normalized;
                    characterDirection.moveVector = forward;
                }
            }

            if (this.eventComponent && target)
            {
                if (this.eventComponent.fireCount > 0)
                {
                    // One shot goes out per fixed tick, so three queued shots leave on three
                    // consecutive ticks.
                    this.eventComponent.fireCount--;
                    
                    // This is a random integer offset in the aim's local frame, roughly -15 to 15
                    // sideways, 0 to 8 up and 5 to 15 ahead. For example, (0, 4, 10) with a level
                    // aim tilts the launch about 22 degrees upward.
                    Vector3 vect = new Vector3(RoR2Application.rng.RangeInt(-15, 15), RoR2Application.rng.RangeInt(0, 8), RoR2Application.rng.RangeInt(5, 15));
                    Vector3 rot = Quaternion.AngleAxis(RoR2Application.rng.RangeInt(0, 361), aimDirection) * Vector3.one;
                    Vector3 finalVect = Util.QuaternionSafeLookRotation(aimDirection) * vect;
                    EffectManager.SimpleMuzzleFlash(DBZUtils.Prefabs.KiBlastMuzzleFlashYellow, gameObject, eventComponent.childName, false);
                    AkSoundEngine.PostEvent(Sounds.Play_DBZ_Piccolo_Hellzone_Fire, gameObject);
                    // Only the authority spawns the projectile through ProjectileManager, while
                    // the flash and sound above play on every instance running this state.
                    if (isAuthority)
                    {
                        // Deals 6.5 times body damage with force 200, rolls the crit from the
                        // body's crit chance, and hands the cached target to the projectile.
                        ProjectileManager.instance.FireProjectile(Prefabs.hellzoneProjectile, FindModelChild(this.eventComponent.childName).position, Util.QuaternionSafeLookRotation(finalVect), gameObject, characterBody.damage * 6.5f, 200f, Util.CheckRoll(characterBody.crit, characterBody.master), DamageColorIndex.Default, target);
                    }
                }
                if(this.eventComponent.detonateHellzone && !detonated)
                {
                    detonated = true;
                    AkSoundEngine.PostEvent(Sounds.Play_DBZ_Piccolo_Hellzone_Activate, gameObject);
                }
                if (this.eventComponent.hellzoneCharge)
                {
                    // Clearing the flag makes the charge sound and the two hand effects spawn once
                    // each time the flag is raised.
                    this.eventComponent.hellzoneCharge = false;
                    AkSoundEngine.PostEvent(Sounds.Play_DBZ_Piccolo_Hellzone_Charge, gameObject);
                    muzzleFlashL = UnityEngine.Object.Instantiate<GameObject>(DBZUtils.Prefabs.beamCannonMuzzleFlash, FindModelChild("muzzleHandL"));
                    muzzleFlashL.transform.localPosition = Vector3.zero;
                    muzzleFlashR = UnityEngine.Object.Instantiate<GameObject>(DBZUtils.Prefabs.beamCannonMuzzleFlash, FindModelChild("muzzleHandR"));
                    muzzleFlashR.transform.localPosition = Vector3.zero;
                }
            }
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            if (NetworkServer.active) characterBody.RemoveBuff(DBZUtils.Prefabs.armorBoost);
            if (cameraTargetParams)
            {
                this.request.Dispose();
            }
            Destroy(muzzleFlashL);
            Destroy(muzzleFlashR);
            if (skillBehaviour)
            {
                skillBehaviour.SetExecutableSkills(-1);
            }

        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }


    }
}
