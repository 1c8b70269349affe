/*
 * Checks what loading the plugin registers for the three survivor forms: base, awakening and
 * orange. It covers stats, tokens, skills, skill switch pairs, hitbox groups, per-form config
 * files, and a projectile cloned from a shared prefab. The helpers flatten components into string
 * arrays, so each expected array must follow component order. The config test checks that each
 * form reads its own file and that a value set for one form does not reach another.
 */
using System.IO;
using System.Linq;
using DBZUtils;
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using Xunit;

namespace Piccolo.Tests
{
    public class LoadTests
    {
        /// <summary>
        /// Returns the name token of every GenericSkill on the body in component order. It lists
        /// the alternate skills as well as the ones held in locator slots.
        /// </summary>
        private static string[] Skills(CharacterBody body)
        {
            return body.gameObject.GetComponents<GenericSkill>().Select(skill => skill.skillDef.skillNameToken).ToArray();
        }

        /// <summary>
        /// For each SkillSwitchBehaviour, takes the secondary and special lists, drops the null
        /// ones and maps each remaining list to its tokens. A form with only a secondary pair
        /// therefore yields a single array.
        /// </summary>
        private static string[][] SwitchPairs(CharacterBody body)
        {
            return body.gameObject.GetComponents<SkillSwitchBehaviour>()
                .SelectMany(switches => new[] { switches.secondarySkillDefList, switches.specialSkillDefList })
                .Where(pair => pair != null)
                .Select(pair => pair.Select(def => def.skillNameToken).ToArray()).ToArray();
        }

        /// <summary>
        /// Group names of every HitBoxGroup on the model, in component order.
        /// </summary>
        private static string[] HitBoxGroups(Transform model)
        {
            return model.gameObject.GetComponents<HitBoxGroup>().Select(group => group.groupName).ToArray();
        }

        [Fact]
        public void PluginLoadClonesTheHellzoneProjectileAndRegistersItsStates()
        {
            Plugin.Body(MainPlugin.SURVIVORNAME);
            Assert.NotNull(Assets.MainAssetBundle);
            GameObject original = DBZUtils.Prefabs.kiBlastProjectileYellowNoTarget;
            GameObject projectile = Prefabs.hellzoneProjectile;
            // The projectile must be a separate object from the yellow ki blast prefab. The checks
            // further down confirm that the start sound, behaviour and impact sound set on the
            // clone do not appear on the original.
            Assert.NotSame(original, projectile);
            Assert.Equal("HellzoneGrenadeProjectile", projectile.name);
            Assert.Contains(projectile, ContentAddition.projectiles);
            Assert.Equal("Play_DBZ_Piccolo_Hellzone_Projectile", projectile.GetComponent<ProjectileController>().startSound);
            GameObject impact = projectile.GetComponent<ProjectileSingleTargetImpact>().impactEffect;
            Assert.Same(Prefabs.hellzoneProjectileImpactEffect, impact);
            Assert.Contains(impact, ContentAddition.effects);
            Assert.Equal("Play_DBZ_Piccolo_Hellzone_Impact", impact.GetComponent<EffectComponent>().soundName);
            Assert.NotNull(projectile.GetComponent<HellzoneGrenadeProjectileBehaviour>());
            Assert.NotNull(projectile.GetComponent<MissileController>());
            Assert.NotNull(projectile.GetComponent<ProjectileSteerTowardTarget>());
            Assert.NotNull(projectile.GetComponent<ProjectileTargetComponent>());

            Assert.Null(original.GetComponent<ProjectileController>().startSound);
            Assert.Null(original.GetComponent<HellzoneGrenadeProjectileBehaviour>());
            GameObject originalImpact = original.GetComponent<ProjectileSingleTargetImpact>().impactEffect;
            Assert.NotSame(impact, originalImpact);
            Assert.Null(originalImpact.GetComponent<EffectComponent>().soundName);

            // An exact, ordered match: an extra, missing or reordered state registration fails.
            Assert.Equal(new[] { typeof(Secondary), typeof(SecondaryEnd), typeof(SecondaryAlt), typeof(Special), typeof(SpecialFire), typeof(BaseSpecialAlt) }, ContentAddition.entityStates);
        }

        [Fact]
        public void BaseFormHasItsStatsTokensSkillsAndHitBoxes()
        {
            SurvivorDef survivor = Plugin.Survivor(MainPlugin.SURVIVORNAME);
            CharacterBody body = Plugin.Body(MainPlugin.SURVIVORNAME);
            Assert.Equal("PiccoloBody", body.name);
            // Tuple order is health, damage, regen, armor, crit, jump count and sprint multiplier.
            Assert.Equal((110f, 12f, 4f, 20f, 1f, 2, 1.45f), (body.baseMaxHealth, body.damage, body.baseRegen, body.baseArmor, body.crit, body.baseJumpCount, body.sprintingSpeedMultiplier));
            Assert.Equal("RoR2/Base/Common/ccpStandardMelee.asset", body.GetComponent<CameraTargetParams>().cameraParams.name);
            Assert.Equal(typeof(DBZCharacterMain), body.GetComponent<EntityStateMachine>().mainStateType.stateType);
            Assert.Equal("Piccolo", LanguageAPI.tokens["PICCOLO_NAME"]);
            Assert.Equal("..and so he left.", LanguageAPI.tokens["PICCOLO_OUTRO"]);
            Assert.Equal("Namek Finger", LanguageAPI.tokens["PICCOLO_M2"]);
            // The survivor's primary color must equal the body's color.
            Assert.Equal((body.bodyColor, 17f, false), (survivor.primaryColor, survivor.desiredSortPosition, survivor.hidden));

            DBZSurvivorDef dbzDef = DBZSurvivorCatalog.GetDBZSurvivorDef("PICCOLO_NAME");
            Assert.Equal(DBZSurvivorDef.VFXColor.Blue, dbzDef.vfxColor);
            Assert.Equal(new[] { "PiccoloBody", "Piccolo (Power Awakening)Body", "Piccolo (Orange)Body" }, dbzDef.powerupBodyList);
            Assert.Equal(Sounds.Play_DBZ_Piccolo_Death, dbzDef.deathVO);
            Assert.Equal(0.035f, dbzDef.memory.bossKillCoefficient);
            Assert.True(body.GetComponent<KiBehaviour>().hasPowerup);

            SkillLocator locator = body.GetComponent<SkillLocator>();
            Assert.Equal("PICCOLO_PASSIVE_NAME", locator.passiveSkill.skillNameToken);
            // The locator slots hold each slot's default skill. The alternates appear only in the
            // Skills list on the next line.
            Assert.Equal(new[] { "PICCOLO_M1", "PICCOLO_M2", "DBZ_KICHARGE_NAME", "PICCOLO_SPEC" }, new[] { locator.primary, locator.secondary, locator.utility, locator.special }.Select(slot => slot.skillDef.skillNameToken));
            Assert.Equal(new[] { "PICCOLO_M1", "PICCOLO_M2", "PICCOLO_M2ALT", "DBZ_KICHARGE_NAME", "PICCOLO_SPEC", "PICCOLO_ALTSPEC" }, Skills(body));
            // Secondary and special each switch between a default and an alternate skill.
            Assert.Equal(new[] { new[] { "PICCOLO_M2", "PICCOLO_M2ALT" }, new[] { "PICCOLO_SPEC", "PICCOLO_ALTSPEC" } }, SwitchPairs(body));
            Assert.Equal((typeof(Secondary), "NoMovement"), StateOf(body, "PICCOLO_M2"));
            Assert.Equal((typeof(SecondaryAlt), "Slide"), StateOf(body, "PICCOLO_M2ALT"));
            Assert.Equal((typeof(Special), "NoMovement"), StateOf(body, "PICCOLO_SPEC"));
            Assert.Equal((typeof(BaseSpecialAlt), "NoMovement"), StateOf(body, "PICCOLO_ALTSPEC"));

            Transform model = body.modelLocator.modelTransform;
            Assert.Same(Assets.MainAssetBundle.LoadAsset<GameObject>("Piccolo").transform, model);
            // The model sits two levels below the body root.
            Assert.Same(body.transform, model.parent.parent);
            Assert.Equal(new[] { "Punch", "EvilExplosion" }, HitBoxGroups(model));
            // The scene prop entry is keyed by the model's GameObject.
            Assert.Equal(new Vector3(-0.2f, 1.157f, 11.0f), DBZSurvivors.survivorSceneProps[model.gameObject].position);
        }

        /// <summary>
        /// Finds the first GenericSkill with the given token and returns its activation state type
        /// and state machine name. First throws when no skill matches, so a missing skill fails
        /// with an exception rather than an assertion.
        /// </summary>
        private static (System.Type, string) StateOf(CharacterBody body, string token)
        {
            SkillDef def = body.gameObject.GetComponents<GenericSkill>().First(skill => skill.skillDef.skillNameToken == token).skillDef;
            return (def.activationState.stateType, def.activationStateMachineName);
        }

        [Fact]
        public void PowerupFormsScaleTheirStatsAndCarryTheirOwnSkills()
        {
            CharacterBody awakening = Plugin.Body(MainPlugin.SURVIVORNAME2);
            // Health, damage and armor are three times the base form's values (110 to 330, 12 to
            // 36, 20 to 60), matching "Multiplier = 3" in this form's config. Regen and jump count
            // are not tripled.
            Assert.Equal((330f, 36f, 4.5f, 60f, 1), (awakening.baseMaxHealth, awakening.damage, awakening.baseRegen, awakening.baseArmor, awakening.baseJumpCount));
            Assert.Equal(new[] { "PICCOLO_M1", "DBZ_EVILEXPLOSION_NAME", "PICCOLO_M2ALT", "DBZ_KICHARGE_NAME", "DBZ_LIGHTGRENADE_NAME" }, Skills(awakening));
            Assert.Equal(new[] { new[] { "DBZ_EVILEXPLOSION_NAME", "PICCOLO_M2ALT" } }, SwitchPairs(awakening));
            Assert.Equal(DBZSurvivorDef.VFXColor.Gold, DBZSurvivorCatalog.GetDBZSurvivorDef("PICCOLO2_NAME").vfxColor);
            Assert.Equal(17.1f, Plugin.Survivor(MainPlugin.SURVIVORNAME2).desiredSortPosition);
            // This form starts in the powerup spawn state, not in the main state used by the base
            // form.
            Assert.Equal(typeof(BasePowerupSpawnState), awakening.GetComponent<EntityStateMachine>().initialStateType.stateType);

            SurvivorDef orangeSurvivor = Plugin.Survivor(MainPlugin.SURVIVORNAME3);
            CharacterBody orange = Plugin.Body(MainPlugin.SURVIVORNAME3);
            // Health, damage, armor and crit are double the base values (110 to 220, 12 to 24, 20
            // to 40, 1 to 2), matching "Multiplier = 2". Regen and jump count are set separately.
            Assert.Equal((220f, 24f, 3f, 40f, 2f, 1), (orange.baseMaxHealth, orange.damage, orange.baseRegen, orange.baseArmor, orange.crit, orange.baseJumpCount));
            Assert.True(orangeSurvivor.hidden);
            Assert.Equal(new[] { "PICCOLO_M1", "PICCOLO_M2SWOLE", "DBZ_SUPEREXPLOSIVEWAVE_NAME", "DBZ_KICHARGE_NAME", "PICCOLO_APOC", "DBZ_FULLPOWERENERGYWAVE_SKILL_NAME" }, Skills(orange));
            Assert.Equal(new[] { new[] { "PICCOLO_M2SWOLE", "DBZ_SUPEREXPLOSIVEWAVE_NAME" }, new[] { "PICCOLO_APOC", "DBZ_FULLPOWERENERGYWAVE_SKILL_NAME" } }, SwitchPairs(orange));
            DBZSurvivorDef orangeDef = DBZSurvivorCatalog.GetDBZSurvivorDef("PICCOLO3_NAME");
            Assert.Equal(DBZSurvivorDef.VFXColor.Orange, orangeDef.vfxColor);
            // Orange is the last form: it has no powerup list and its KiBehaviour reports no
            // powerup.
            Assert.Null(orangeDef.powerupBodyList);
            Assert.False(orange.GetComponent<KiBehaviour>().hasPowerup);
            Transform modelBase = orange.modelLocator.modelBaseTransform;
            // The negative x scale mirrors the model base, and its first child is raised 1.5
            // units.
            Assert.Equal(new Vector3(-1, 1, 1), modelBase.localScale);
            Assert.Equal(new Vector3(0, 1.5f, 0), modelBase.GetChild(0).localPosition);
            // Orange adds a GigaPunch group ahead of the two groups the base model has.
            Assert.Equal(new[] { "GigaPunch", "Punch", "EvilExplosion" }, HitBoxGroups(orange.modelLocator.modelTransform));
        }

        [Fact]
        public void EachFormReadsItsOwnConfigFile()
        {
            // File names are sorted so the comparison does not depend on the order the filesystem
            // returns them in.
            string[] files = Directory.GetFiles(Plugin.configPath).Select(Path.GetFileName).OrderBy(name => name).ToArray();
            Assert.Equal(new[] { "Piccolo (Orange)Body.cfg", "Piccolo (Power Awakening)Body.cfg", "PiccoloBody.cfg" }, files);
            string orangeFile = File.ReadAllText(Path.Combine(Plugin.configPath, "Piccolo (Orange)Body.cfg"));
            Assert.Contains("[Powerup: Stat Multiplier]", orangeFile);
            Assert.Contains("Multiplier = 2", orangeFile);
            Assert.Contains("Hidden = True", orangeFile);

            // The loaded bodies and survivors reflect their own files: awakening is visible at
            // triple health, and orange is hidden at double health.
            Assert.Equal(330f, Plugin.Body(MainPlugin.SURVIVORNAME2).baseMaxHealth);
            Assert.False(Plugin.Survivor(MainPlugin.SURVIVORNAME2).hidden);
            Assert.Contains("Multiplier = 3", File.ReadAllText(Path.Combine(Plugin.configPath, "Piccolo (Power Awakening)Body.cfg")));
            Assert.Equal(220f, Plugin.Body(MainPlugin.SURVIVORNAME3).baseMaxHealth);
            Assert.True(Plugin.Survivor(MainPlugin.SURVIVORNAME3).hidden);

            Assert.Contains("[Powerup: Modded Tier Item]", orangeFile);
            // Base and orange keep 0.0025 for the modded tier item coefficient. Awakening's value
            // of 0.5 shows that each form's powerup memory reads its own file, while the spent ki
            // coefficient stays 0.00025 in all three forms.
            foreach (string token in new[] { "PICCOLO_NAME", "PICCOLO3_NAME" })
            {
                DBZSurvivorDef.PowerupMemory memory = DBZSurvivorCatalog.GetDBZSurvivorDef(token).memory;
                Assert.Equal((0.0025f, 0.00025f), (memory.moddedTierItemCoefficient, memory.spentKiCoefficient));
            }
            DBZSurvivorDef.PowerupMemory edited = DBZSurvivorCatalog.GetDBZSurvivorDef("PICCOLO2_NAME").memory;
            Assert.Equal((0.5f, 0.00025f), (edited.moddedTierItemCoefficient, edited.spentKiCoefficient));
        }
    }
}
