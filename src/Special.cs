/*
 * Charges and fires a beam whose damage grows with hold time. Special is the charge state: it sets
 * the cost, skill index and duration before the base beam state enters. Each tick it writes a
 * damage scale and the aim ray into skillBehaviour. Releasing the skill or reaching 3 s starts a
 * 0.35 s delay, after which the authority moves to SpecialFire, which reads that scale back as its
 * damage coefficient.
 */
using EntityStates;
using UnityEngine;
using RoR2;
using UnityEngine.Networking;
using RoR2.Projectile;
using RoR2.Orbs;

using UnityEngine.AddressableAssets;
using static RoR2.CameraTargetParams;

namespace Piccolo
{
    class Special : DBZUtils.BeamBaseState
    {
        private float stopwatch;
        private bool nextState;

        public override void OnEnter()
        {
            // These values are assigned before base.OnEnter, so they are already set when the base
            // state's entry code runs. The 99 s duration is also what the charge animation
            // receives.
            duration = 99f;
            skillIndex = 3;
            AkSoundEngine.PostEvent(Sounds.Play_DBZ_Piccolo_BeamCannon_Charge, base.gameObject);
            if (skillBehaviour)
            {
                baseKiCost = skillBehaviour.baseSpecialCost;
            }
            GetModelAnimator().SetBool("chargeOver", false);
            base.OnEnter();
        }

        protected override void PlayVO()
        {
            return;
        }

        protected override void PlayAnimation()
        {
            PlayAnimation("FullBody, Override", "Beam", "Special", duration);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.inputBank)
            {
                if (skillBehaviour)
                {
                    // The scale is 0.8 times hold time clamped to 1 to 3 s: 0.8 below one second,
                    // 1.6 at two seconds, and 2.4 from three seconds on.
                    skillBehaviour.float1 = 0.8f * Mathf.Clamp(base.fixedAge, 1f, 3f);
                    skillBehaviour.aimRay = aimRay;
                }
                if (base.inputBank.skill4.justReleased || base.fixedAge >= 3f && !nextState)
                {
                    nextState = true;
                }
                
            }
            if (nextState)
            {
                stopwatch += Time.fixedDeltaTime;
                if (stopwatch >= 0.35f && isAuthority)
                {
                    outer.SetNextState(new SpecialFire());
                }
            }

        }

        public override void OnExit()
        {
            base.OnExit();
            AkSoundEngine.PostEvent(Sounds.Play_DBZ_Piccolo_BeamCannonVO, base.gameObject);
            // chargeOver is set false on entry and true on exit, whichever way the charge ends.
            GetModelAnimator().SetBool("chargeOver", true);
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }

    class SpecialFire : DBZUtils.BeamFire
    {

        protected override void SetBeamVFX()
        {
            beamSFX = Sounds.Play_DBZ_Piccolo_BeamCannon_Fire;
            beamVFX = DBZUtils.Prefabs.beamCannonFX;
            beamRadius = 2f;
            damageCoefficient = skillBehaviour.float1;
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
