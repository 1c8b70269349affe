/*
 * Tests the base survivor's alternate secondary (energy wave combo) and alternate special
 * (hellzone) by triggering each skill, advancing PlayerLoop, and inspecting state machines, buffs,
 * camera aim requests, spawned projectiles and posted sounds. Shots come from SkillTest.Fire or
 * from setting the skill event handler's hellzoneCharge and detonateHellzone fields, so every
 * projectile can be traced to one event.
 */
using System.Linq;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using Xunit;
using AimType = RoR2.CameraTargetParams.AimType;

namespace Piccolo.Tests
{
    public class ProjectileSkillTests : SkillTest
    {
        /// <summary>
        /// Reduces the camera's aim requests to their aim types, so an empty array means the skill
        /// no longer holds any request.
        /// </summary>
        private AimType[] AimRequests => body.GetComponent<CameraTargetParams>().aimRequests.Select(request => request.aimType).ToArray();

        [Fact]
        public void EnergyWaveComboFiresOneShotPerFireEvent()
        {
            Assert.True(Use("PICCOLO_M2ALT"));
            PlayerLoop.Run(0.1f);
            Assert.Equal(typeof(SecondaryAlt), State("Slide"));
            Assert.Equal(new[] { AimType.Aura }, AimRequests);
            Assert.Equal(1, body.GetBuffCount(DBZUtils.Prefabs.speedDebuff));

            // A single fire event must yield exactly one 24-damage projectile at the left hand's
            // position, plus one muzzle flash.
            Fire("muzzleHandL");
            ProjectileDamage shot = Assert.Single(Shots());
            Assert.Equal("KiBlastTrailYellow(Clone)", shot.name);
            Assert.Equal(24f, shot.damage);
            Assert.Equal(Hand("muzzleHandL").position, shot.transform.position);
            Assert.Equal(1, Spawned("KiBlastMuzzleFlashYellow"));
            Assert.Contains(Sounds.Play_DBZ_Piccolo_EnergyWave_Fire, Posted());

            // Elapsed time is 0.1 + 0.02 + 1.62 = 1.74 s here, with the skill still running; by
            // 1.84 s it has ended and has removed its speed debuff and aim request.
            PlayerLoop.Run(1.62f);
            Assert.Equal(typeof(SecondaryAlt), State("Slide"));
            PlayerLoop.Run(0.1f);
            Assert.Equal(typeof(EntityStates.Idle), State("Slide"));
            Assert.Equal(0, body.GetBuffCount(DBZUtils.Prefabs.speedDebuff));
            Assert.Empty(AimRequests);
        }

        [Fact]
        public void HellzoneGrenadeFiresHomingShotsAtTheTrackedEnemy()
        {
            CharacterBody enemy = Enemy(10f);
            Assert.True(Use("PICCOLO_ALTSPEC"));
            PlayerLoop.Run(0.1f);
            Assert.Equal(typeof(BaseSpecialAlt), State("NoMovement"));
            Assert.Equal(1, body.GetBuffCount(DBZUtils.Prefabs.armorBoost));
            Assert.Equal(new[] { AimType.Aura }, AimRequests);

            // With hellzoneCharge set, one frame gives each hand exactly one child object.
            events.hellzoneCharge = true;
            PlayerLoop.Run(0.02f);
            Assert.Equal((1, 1), (Hand("muzzleHandL").childCount, Hand("muzzleHandR").childCount));
            Fire("muzzleHandL");
            Fire("muzzleHandR");
            ProjectileDamage[] shots = Shots();
            Assert.Equal(2, shots.Length);
            foreach (ProjectileDamage shot in shots)
            {
                Assert.Equal(78f, shot.damage);
                Assert.Same(enemy.transform, shot.GetComponent<ProjectileTargetComponent>().target);
                // A positive dot product means each shot faces within 90 degrees of the aim
                // direction.
                Assert.True(Vector3.Dot(shot.transform.rotation * Vector3.forward, input.aimDirection) > 0f);
            }
            events.detonateHellzone = true;
            PlayerLoop.Run(0.1f);
            // Assert.Equal on the list also checks order: the fire and projectile sounds come once
            // per hand, between the charge and the activation.
            Assert.Equal(new[]
            {
                Sounds.Play_DBZ_Piccolo_Skill, Sounds.Play_DBZ_Piccolo_Hellzone_Charge,
                Sounds.Play_DBZ_Piccolo_Hellzone_Fire, Sounds.Play_DBZ_Piccolo_Hellzone_Projectile,
                Sounds.Play_DBZ_Piccolo_Hellzone_Fire, Sounds.Play_DBZ_Piccolo_Hellzone_Projectile,
                Sounds.Play_DBZ_Piccolo_Hellzone_Activate
            }, Posted());

            // After this wait the state has ended, its armor buff is gone and both hands have no
            // child objects left.
            PlayerLoop.Run(5.8f);
            Assert.Equal(typeof(EntityStates.Idle), State("NoMovement"));
            Assert.Equal(0, body.GetBuffCount(DBZUtils.Prefabs.armorBoost));
            Assert.Equal((0, 0), (Hand("muzzleHandL").childCount, Hand("muzzleHandR").childCount));
            Assert.Empty(AimRequests);
        }

        [Fact]
        public void HellzoneShotsHoverNearTheirTargetUntilTheDetonation()
        {
            CharacterBody enemy = Enemy(10f);
            Assert.True(Use("PICCOLO_ALTSPEC"));
            PlayerLoop.Run(0.1f);
            Fire("muzzleHandL");
            MissileController near = Assert.Single(Shots()).GetComponent<MissileController>();
            // Gives the missile a velocity so the next frame can show that the skill zeroes it
            // while the target is 10 units away.
            near.GetComponent<Rigidbody>().velocity = Vector3.forward;
            PlayerLoop.Run(0.02f);
            Assert.Equal((0f, Vector3.zero), (near.maxVelocity, near.GetComponent<Rigidbody>().velocity));

            // Moving the enemy to 30 units makes the second missile keep a max velocity of 25
            // instead of hovering.
            enemy.transform.position = input.aimOrigin + input.aimDirection * 30f;
            Fire("muzzleHandR");
            PlayerLoop.Run(0.1f);
            MissileController[] missiles = Shots().Select(shot => shot.GetComponent<MissileController>()).ToArray();
            Assert.Equal(25f, Assert.Single(missiles, missile => missile != near).maxVelocity);

            events.detonateHellzone = true;
            PlayerLoop.Run(0.1f);
            // Detonation sets every missile to max velocity 70 and steering rotation speed 300,
            // including the one that hovered.
            Assert.All(missiles, missile => Assert.Equal((70f, 300f), (missile.maxVelocity, missile.GetComponent<ProjectileSteerTowardTarget>().rotationSpeed)));
        }

        [Fact]
        public void SkillsHoldFireWithoutATargetOrAnEvent()
        {
            // With no enemy to track, ExecuteIfReady returns false and the machine stays idle.
            Assert.False(Use("PICCOLO_ALTSPEC"));
            PlayerLoop.Run(0.1f);
            Assert.Equal(typeof(EntityStates.Idle), State("NoMovement"));

            Assert.True(Use("PICCOLO_M2ALT"));
            // Without any fire event, a full second of the combo spawns nothing; the second Run
            // outlasts the roughly 1.8 s the combo lasts.
            PlayerLoop.Run(1f);
            Assert.Empty(Shots());
            PlayerLoop.Run(1f);

            CharacterBody enemy = Enemy(10f);
            Assert.True(Use("PICCOLO_ALTSPEC"));
            PlayerLoop.Run(0.1f);
            Fire("muzzleHandL");
            // Once the tracked enemy is destroyed, neither hand's fire event spawns a shot, so
            // only the first one remains.
            Object.Destroy(enemy.gameObject);
            Fire("muzzleHandL");
            Fire("muzzleHandR");
            Assert.Single(Shots());
        }
    }
}
