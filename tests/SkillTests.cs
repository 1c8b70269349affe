/*
 * Provides a base fixture and the Namek Finger tests for the base survivor. Each test instance
 * snapshots every existing Transform and the count of sound events already posted. Posted then
 * reports only this test's sounds, and Dispose destroys only the root objects the test created.
 * All helpers work on the shared body from Plugin. Dispose also clears the skill event flags and
 * returns every state machine to its main state, so the next test starts idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBZUtils;
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using Xunit;

namespace Piccolo.Tests
{
    /// <summary>
    /// Runs the base form's skills through GenericSkill.ExecuteIfReady and the stand-in player loop,
    /// and leaves behind none of the objects a test spawned.
    /// </summary>
    public abstract class SkillTest : IDisposable
    {
        private readonly HashSet<Transform> before;
        private readonly int soundsBefore;
        /// <summary>
        /// The same prefab body is reused by every test, so state a test leaves on it carries over
        /// unless Dispose resets it.
        /// </summary>
        protected readonly CharacterBody body = Plugin.Body(MainPlugin.SURVIVORNAME);

        protected SkillTest()
        {
            before = new HashSet<Transform>(UnityEngine.Object.FindObjectsOfType<Transform>());
            soundsBefore = AkSoundEngine.postedEvents.Count;
        }

        protected InputBankTest input => body.GetComponent<InputBankTest>();
        protected DBZSkillEventHandler events => body.modelLocator.modelTransform.GetComponent<DBZSkillEventHandler>();

        protected Type State(string machineName)
        {
            return EntityStateMachine.FindByCustomName(body.gameObject, machineName).state.GetType();
        }

        protected bool Use(string token)
        {
            // First throws if no skill has the token; the returned bool tells whether the skill
            // actually started, which tests use to show a skill refusing.
            return body.gameObject.GetComponents<GenericSkill>().First(skill => skill.skillDef.skillNameToken == token).ExecuteIfReady();
        }

        protected CharacterBody Enemy(float distance, bool isBoss = false, bool rigid = false)
        {
            // Places the enemy on the aim ray, distance units from the aim origin.
            return DummyEnemy.Spawn(input.aimOrigin + input.aimDirection * distance, isBoss, rigid);
        }

        protected static float Health(CharacterBody enemy)
        {
            return enemy.GetComponent<HealthComponent>().health;
        }

        protected List<uint> Posted()
        {
            // Skip drops the events posted before this test started; Key is the sound event id.
            return AkSoundEngine.postedEvents.Skip(soundsBefore).Select(posted => posted.Key).ToList();
        }

        protected static ProjectileDamage[] Shots()
        {
            // Unity's bool conversion of the owner excludes projectiles whose owner is null or
            // destroyed.
            return UnityEngine.Object.FindObjectsOfType<ProjectileDamage>().Where(shot => shot.GetComponent<ProjectileController>().owner).ToArray();
        }

        protected static int Spawned(string name)
        {
            // Counts instantiated copies by the "(Clone)" suffix Unity adds to their names.
            return UnityEngine.Object.FindObjectsOfType<Transform>().Count(transform => transform.name == name + "(Clone)");
        }

        protected Transform Hand(string name)
        {
            return body.modelLocator.modelTransform.GetComponent<ChildLocator>().FindChild(name);
        }

        protected void Fire(string childName)
        {
            // The child name must be set before fireCount rises; the 0.02 s frame lets the running
            // state consume the event.
            events.childName = childName;
            events.fireCount++;
            PlayerLoop.Run(0.02f);
        }

        public void Dispose()
        {
            // Clears leftover fire and charge flags so they cannot trigger a skill in the next
            // test.
            events.fireCount = 0;
            events.hellzoneCharge = false;
            foreach (EntityStateMachine machine in body.gameObject.GetComponents<EntityStateMachine>())
            {
                machine.SetNextStateToMain();
            }
            // One frame lets the queued main states take effect before cleanup.
            PlayerLoop.Run(0.02f);
            // Only parentless objects are destroyed, because destroying a root also removes its
            // children.
            foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>().Where(transform => !before.Contains(transform) && !transform.parent))
            {
                UnityEngine.Object.Destroy(transform.gameObject);
            }
        }
    }

    public class NamekFingerTests : SkillTest
    {
        [Fact]
        public void NamekFingerGrabsTheNearestEnemyAndHoldsItAtTheHand()
        {
            // Puts the enemy 1 unit away, inside the grab's reach.
            CharacterBody enemy = Enemy(1f);
            Assert.True(Use("PICCOLO_M2"));
            PlayerLoop.Run(0.3f);
            Assert.Equal(typeof(Secondary), State("NoMovement"));
            Assert.Equal(new[] { DBZUtils.Sounds.Play_DBZ_Common_Swing, Sounds.Play_DBZ_Piccolo_Skill }, Posted());
            Assert.Equal("NamekFinger", body.modelLocator.modelTransform.GetComponent<Animator>().playedState);
            // Health drops from 100 to 70, compared to 3 decimal places; the enemy also gets one
            // Weak stack and a 3 s stun and is moved to the left hand.
            Assert.Equal(70f, Health(enemy), 3);
            Assert.Equal(1, enemy.GetBuffCount(RoR2Content.Buffs.Weak));
            Assert.Equal(3f, enemy.GetComponent<SetStateOnHurt>().stunDuration);
            Assert.Equal(Hand("muzzleHandL").position, enemy.transform.position);
            Assert.False(Use("PICCOLO_M2"));

            // A hit moves to SecondaryEnd by 0.8 s and to idle by 2.0 s, with no further damage.
            PlayerLoop.Run(0.5f);
            Assert.Equal(typeof(SecondaryEnd), State("NoMovement"));
            PlayerLoop.Run(1.2f);
            Assert.Equal(typeof(Idle), State("NoMovement"));
            Assert.Equal(70f, Health(enemy), 3);
        }

        [Fact]
        public void NamekFingerPullsARigidbodyEnemyThroughItsRigidbody()
        {
            // Same outcome as the plain enemy, but the enemy is moved through its Rigidbody.
            CharacterBody enemy = Enemy(1f, rigid: true);
            Assert.True(Use("PICCOLO_M2"));
            PlayerLoop.Run(0.3f);
            Assert.Equal(70f, Health(enemy), 3);
            Assert.Equal(1, enemy.GetBuffCount(RoR2Content.Buffs.Weak));
            Assert.Equal(Hand("muzzleHandL").position, enemy.transform.position);
        }

        [Theory]
        [InlineData(1f, true)]
        [InlineData(5f, false)]
        public void NamekFingerHitsNothingOutOfReachOrABoss(float distance, bool isBoss)
        {
            // The cases are a boss at 1 unit and an ordinary enemy at 5 units; a miss keeps
            // Secondary running past 1.9 s, unlike a hit, which ends it by 0.8 s.
            CharacterBody enemy = Enemy(distance, isBoss);
            Vector3 start = enemy.transform.position;
            Assert.True(Use("PICCOLO_M2"));
            PlayerLoop.Run(1.9f);
            Assert.Equal(typeof(Secondary), State("NoMovement"));
            PlayerLoop.Run(0.2f);
            Assert.Equal(typeof(Idle), State("NoMovement"));
            // The enemy keeps full health, gets no Weak stack or stun, and stays where it spawned.
            Assert.Equal((100f, 0, 0f, start), (Health(enemy), enemy.GetBuffCount(RoR2Content.Buffs.Weak), enemy.GetComponent<SetStateOnHurt>().stunDuration, enemy.transform.position));
        }
    }
}
