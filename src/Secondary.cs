/*
 * Grabs the nearest non-boss enemy near the character's left hand and drags it to that hand for up
 * to two seconds. While nothing is held, each Update runs a radius-2 sphere search at the hand.
 * The first hit with a CharacterMotor or RigidbodyMotor becomes the held target, and on the server
 * it takes one hit of damage, an 8 second Weak debuff and a 3 second stun. Later Updates move the
 * target to the hand and, through CalcDistance, hand off to SecondaryEnd once it is close to the
 * body.
 */
using System;
using System.Linq;

using EntityStates;
using UnityEngine;
using RoR2;
using UnityEngine.Networking;
using RoR2.Projectile;
using RoR2.Orbs;

using UnityEngine.AddressableAssets;
using KinematicCharacterController;
using RoR2.UI;

namespace Piccolo
{
    class Secondary : DBZUtils.BaseDBZSkillState
    {
        private float duration = 2f;
        /// <summary>
        /// The search is reused across Updates. Only its origin changes per frame, while radius and
        /// mask are set once in OnEnter.
        /// </summary>
        private SphereSearch sphereSearch = new SphereSearch();
        private float searchInterval = 0.1f;
        private float radius = 2f;
        private Transform searchPos;
        private float damageCoefficient = 2.5f;
        private CharacterMotor motor;
        private RigidbodyMotor rigidMotor;
        private float stopwatch;

        /// <summary>
        /// Keeps the grab damage to at most one hit per state, even if the search runs again and
        /// finds another target.
        /// </summary>
        private bool doOnce;

        public override void OnEnter()
        {
            base.OnEnter();
            if (skillBehaviour && kiBehaviour)
            {
                skillBehaviour.SetExecutableSkills(1);
            }

            sphereSearch.radius = radius;
            sphereSearch.mask = LayerIndex.entityPrecise.mask;
            AkSoundEngine.PostEvent(DBZUtils.Sounds.Play_DBZ_Common_Swing, base.gameObject);
            AkSoundEngine.PostEvent(Sounds.Play_DBZ_Piccolo_Skill, base.gameObject);
            PlayAnimation("FullBody, Override", "NamekFinger", "M2", duration);
            searchPos = FindModelChild("muzzleHandL");
            // Facing is snapped once toward the flattened aim at entry. Unlike BaseSpecialAlt, it
            // is not reapplied every tick.
            if (inputBank && characterDirection)
            {
                Vector2 vector2 = Util.Vector3XZToVector2XY(inputBank.aimDirection);
                if (vector2 != Vector2.zero)
                {
                    vector2.Normalize();
                    Vector3 forward = new Vector3(vector2.x, 0f, vector2.y).normalized;
                    characterDirection.moveVector = forward;
                }
            }
        }

        /// <summary>
        /// Runs once per frame and uses age rather than fixedAge, so grab checks, dragging and the
        /// time limit all follow frame timing.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (searchPos)
            {
                sphereSearch.origin = searchPos.position;
                // The search runs only while nothing is held. Once either motor field is set, that
                // target is kept until the state ends or its object is destroyed.
                if (!motor && !rigidMotor)
                {
                    // Keeps only enemy hurtboxes, nearest first and one per entity, so
                    // hurtBoxes[0] is the closest distinct enemy.
                    HurtBox[] hurtBoxes = sphereSearch.RefreshCandidates().FilterCandidatesByHurtBoxTeam(TeamMask.GetEnemyTeams(teamComponent.teamIndex)).OrderCandidatesByDistance().FilterCandidatesByDistinctHurtBoxEntities().GetHurtBoxes();
                    if (hurtBoxes.Length > 0 && hurtBoxes[0])
                    {
                        // Bosses are never grabbed. A non-boss without a CharacterMotor falls
                        // through to the RigidbodyMotor branch.
                        if (hurtBoxes[0].healthComponent && hurtBoxes[0].healthComponent.body && !hurtBoxes[0].healthComponent.body.isBoss)
                        {
                            if (hurtBoxes[0].healthComponent.body.characterMotor)
                            {
                                motor = hurtBoxes[0].healthComponent.body.characterMotor;
                                
                                if (NetworkServer.active)
                                {
                                    if (!doOnce)
                                    {
                                        doOnce = true;
                                        DamageInfo damageInfo = new DamageInfo
                                        {
                                            attacker = base.gameObject,
                                            inflictor = base.gameObject,
                                            damage = this.damageStat * damageCoefficient,
                                            procCoefficient = 0f,
                                            damageType = DamageType.Generic,
                                            damageColorIndex = DamageColorIndex.Count,
                                            position = hurtBoxes[0].transform.position,
                                            rejected = false
                                        };

                                        hurtBoxes[0].healthComponent.TakeDamage(damageInfo);
                                        EffectManager.SimpleEffect(DBZUtils.Prefabs.punchHitFX, hurtBoxes[0].transform.position, Quaternion.identity, true);
                                    }
                                    // Weak and stun are applied on the server every time this
                                    // branch runs, separately from the one-time damage.
                                    hurtBoxes[0].healthComponent.body.AddTimedBuff(RoR2Content.Buffs.Weak, 8f);
                                    SetStateOnHurt.SetStunOnObject(hurtBoxes[0].healthComponent.body.gameObject, 3f);
                                }
                            }
                            else
                            {
                                if (!rigidMotor)
                                {
                                    // If the body has no RigidbodyMotor, the field stays null and
                                    // the search repeats next frame.
                                    rigidMotor = hurtBoxes[0].healthComponent.body.gameObject.GetComponent<RigidbodyMotor>();
                                    if (NetworkServer.active)
                                    {
                                        if (!doOnce)
                                        {
                                            doOnce = true;
                                            DamageInfo damageInfo = new DamageInfo
                                            {
                                                attacker = base.gameObject,
                                                inflictor = base.gameObject,
                                                damage = this.damageStat * damageCoefficient,
                                                procCoefficient = 0f,
                                                damageType = DamageType.Generic,
                                                damageColorIndex = DamageColorIndex.Count,
                                                position = hurtBoxes[0].transform.position,
                                                rejected = false
                                            };

                                            hurtBoxes[0].healthComponent.TakeDamage(damageInfo);
                                            EffectManager.SimpleEffect(DBZUtils.Prefabs.punchHitFX, hurtBoxes[0].transform.position, Quaternion.identity, true);
                                        }
                                        hurtBoxes[0].healthComponent.body.AddTimedBuff(RoR2Content.Buffs.Weak, 8f);
                                        SetStateOnHurt.SetStunOnObject(hurtBoxes[0].healthComponent.body.gameObject, 3f);
                                    }
                                }
                            }

                        }
                    }
                }
                // Rigidbody targets are moved with MovePosition. Character targets are moved
                // through their KinematicCharacterController motor, with the distance measured
                // before the move.
                if (rigidMotor)
                {
                    rigidMotor.rigid.MovePosition(searchPos.position);
                    CalcDistance(rigidMotor.transform.position);
                }
                else if (motor)
                {
                    CalcDistance(motor.transform.position);
                    motor.Motor.SetPosition(searchPos.position);
                }
            }
            // Fallback end at two seconds, used when CalcDistance never triggered the hand-off.
            if (base.age >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// Hands off to SecondaryEnd only after 0.65 s of age and when the held target is within 6
        /// units of the body core. The remaining time carries over, so a hand-off at age 1.2 gives
        /// SecondaryEnd a duration of 0.8.
        /// </summary>
        private void CalcDistance(Vector3 targetPos)
        {
            if (base.age >= 0.65f)
            {
                float objectDist = Vector3.Distance(targetPos, characterBody.corePosition);
                if (objectDist <= 6f && isAuthority)
                {
                    SecondaryEnd secondaryEnd = new SecondaryEnd();
                    secondaryEnd.duration = duration - base.age;
                    outer.SetNextState(secondaryEnd);
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Pairs with the SetExecutableSkills call in OnEnter, and also runs on the hand-off to
            // SecondaryEnd.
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
