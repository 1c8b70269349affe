/*
 * Runs the special beam skill through the player loop and checks its charge-then-fire sequence:
 * the charge state stays active while the key is held, then gives way to the fire state, which
 * posts its sounds, spawns one effect and damages only the enemy on the ray. Charge presses, holds
 * and releases the key, so damage can be compared across hold times.
 */
using RoR2;
using UnityEngine;
using Xunit;

namespace Piccolo.Tests
{
    public class BeamTests : SkillTest
    {
        /// <summary>Presses the special key, holds it for the seconds given, releases it and lets the beam fire.</summary>
        private void Charge(float holdSeconds)
        {
            input.skill4.PushState(true);
            Assert.True(Use("PICCOLO_SPEC"));
            PlayerLoop.Run(holdSeconds);
            input.skill4.PushState(false);
            // The extra second covers the fire state, which ends within 0.6 seconds of starting,
            // so the hit has landed before health is read.
            PlayerLoop.Run(1f);
        }

        [Fact]
        public void SpecialBeamCannonChargedToTheCapHitsEnemiesOnTheRay()
        {
            CharacterBody enemy = Enemy(10f);
            // Placed 3 units sideways of the target, off the ray; it must stay at full health.
            CharacterBody aside = DummyEnemy.Spawn(enemy.transform.position + new Vector3(3f, 0f, 0f));
            input.skill4.PushState(true);
            Assert.True(Use("PICCOLO_SPEC"));
            // After 3.3 seconds with the key held, the charge has not fired. A further 0.1 seconds
            // later it has, so the charge ends between 3.3 and 3.4 seconds even without a release.
            PlayerLoop.Run(3.3f);
            Assert.Equal(typeof(Special), State("NoMovement"));
            Assert.Equal(new[] { Sounds.Play_DBZ_Piccolo_BeamCannon_Charge }, Posted());
            Assert.Equal(100f, Health(enemy));

            PlayerLoop.Run(0.1f);
            Assert.Equal(typeof(SpecialFire), State("NoMovement"));
            Assert.Equal(new[] { Sounds.Play_DBZ_Piccolo_BeamCannon_Charge, Sounds.Play_DBZ_Piccolo_BeamCannonVO, Sounds.Play_DBZ_Piccolo_BeamCannon_Fire }, Posted());
            Assert.True(body.modelLocator.modelTransform.GetComponent<Animator>().GetBool("chargeOver"));
            Assert.Equal(1, Spawned("BeamCannonFX"));
            Assert.Equal(100f - 28.8f, Health(enemy), 3);
            Assert.Equal(100f, Health(aside));

            PlayerLoop.Run(0.6f);
            Assert.Equal(typeof(EntityStates.Idle), State("NoMovement"));
        }

        [Fact]
        public void SpecialBeamCannonReleasedEarlyDealsLessDamage()
        {
            CharacterBody enemy = Enemy(10f);
            Charge(0.1f);
            // A 0.1 second hold deals 9.6, one third of the 28.8 dealt at the cap.
            Assert.Equal(100f - 9.6f, Health(enemy), 3);

            // Health is reset so the second hit is measured alone. A 1.5 second hold must land
            // strictly between the two extremes, showing damage grows with hold time.
            enemy.GetComponent<HealthComponent>().health = 100f;
            Charge(1.5f);
            Assert.InRange(100f - Health(enemy), 9.7f, 28.7f);
        }
    }
}
