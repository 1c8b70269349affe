/*
 * Fires a two-second string of yellow ki blasts along the current aim while the character carries
 * a speed debuff. OnEnter calls SetExecutableSkills(1), requests the aura camera aim and adds the
 * debuff on the server. Each FixedUpdate then spends one queued shot from the model's skill event
 * handler, and the authority spawns the projectile. OnExit reverses the debuff, the camera request
 * and the skill call.
 */
using EntityStates;
using UnityEngine;
using RoR2;
using UnityEngine.Networking;

using RoR2.UI;
using RoR2.Projectile;

namespace Piccolo
{
    class SecondaryAlt : DBZUtils.BaseDBZSkillState
    {
        private DBZUtils.DBZSkillEventHandler eventComponent;
        private float duration = 2f;
        private CameraTargetParams.AimRequest request;

        public override void OnEnter()
        {
            base.OnEnter();
            if (skillBehaviour && kiBehaviour)
            {
                skillBehaviour.SetExecutableSkills(1);
            }

            if (cameraTargetParams)
            {
                this.request = cameraTargetParams.RequestAimType(CameraTargetParams.AimType.Aura);
            }

            // If the model has no DBZSkillEventHandler, this field is null and FixedUpdate fires
            // nothing.
            this.eventComponent = GetModelTransform().GetComponent<DBZUtils.DBZSkillEventHandler>();
            PlayAnimation("FullBody, Override", "EnergyWaveCombo", "M2", duration);
            AkSoundEngine.PostEvent(Sounds.Play_DBZ_Piccolo_Skill, base.gameObject);
            if (NetworkServer.active) characterBody.AddBuff(DBZUtils.Prefabs.speedDebuff);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            base.AdjustModelForwardAimVector();
            // Unlike BaseSpecialAlt, each shot uses the live aim ray, so the player can sweep the
            // barrage. Damage is twice body damage with force 200 and no target passed.
            if (this.eventComponent && this.eventComponent.fireCount > 0)
            {
                this.eventComponent.fireCount--;
                EffectManager.SimpleMuzzleFlash(DBZUtils.Prefabs.KiBlastMuzzleFlashYellow, base.gameObject, this.eventComponent.childName, false);
                AkSoundEngine.PostEvent(Sounds.Play_DBZ_Piccolo_EnergyWave_Fire, base.gameObject);
                if (base.isAuthority)
                {
                    ProjectileManager.instance.FireProjectile(DBZUtils.Prefabs.kiBlastTrailYellow, base.FindModelChild(this.eventComponent.childName).position, Util.QuaternionSafeLookRotation(GetAimRay().direction), base.gameObject, base.characterBody.damage * 2f, 200f, Util.CheckRoll(base.characterBody.crit, base.characterBody.master), DamageColorIndex.Default);
                }
            }
            // Exits 0.2 s early, at 1.8 s of fixed time, while the animation was given 2 s.
            if (base.fixedAge >= this.duration - 0.2f && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            if (NetworkServer.active) characterBody.RemoveBuff(DBZUtils.Prefabs.speedDebuff);
            if (cameraTargetParams)
            {
                this.request.Dispose();
            }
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
