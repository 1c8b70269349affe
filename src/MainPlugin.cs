/*
 * Registers a base Piccolo survivor and two alternate forms with the game when the plugin wakes.
 * For each body it builds a prefab from an asset-bundle model and sets its stats, ki settings,
 * voice lines and powerup coefficients, then gives it skill slots. Awake fixes the order: assets
 * and prefabs first, then the base body, then the two forms, then entity states and hooks. The
 * forms differ from the base body by a config-bound stat multiplier and by which skill builders
 * the switch in CreatePowerupSurvivor calls. Each skill builder creates a DBZSkillDef, adds a
 * GenericSkill to the body, fills a one-variant SkillFamily through reflection and registers both.
 * Switchable pairs are then handed to a SkillSwitchBehaviour on the same object.
 */
using BepInEx;
using BepInEx.Configuration;
using DBZUtils;
using EntityStates;
using EntityStates.Commando;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Piccolo
{
    /// <summary>
    /// The two BepInDependency attributes make BepInEx load R2API and DBZUtils before this plugin.
    /// The NetworkCompatibility setting requires every player in a session to run this mod at the
    /// same version, which is the VERSION constant below.
    /// </summary>
    [BepInDependency("com.bepis.r2api")]
    [BepInDependency("com.Garterio.DBZUtils")]
    [BepInPlugin(MODUID, MODNAME, VERSION)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    public class MainPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// MODUID, MODNAME and VERSION feed the BepInPlugin attribute; MODUID is the identifier
        /// BepInEx uses for this plugin.
        /// </summary>
        public const string MODUID = "com.GarterioPiccolo";
        public const string MODNAME = "Piccolo";
        public const string VERSION = "2.0.2";
        public const string SURVIVORNAME = "Piccolo";
        /// <summary>
        /// Each SURVIVORNAMEKEY value prefixes the language tokens of one body, such as
        /// PICCOLO_NAME and PICCOLO_SUBTITLE, so changing it renames every token for that body at
        /// once.
        /// </summary>
        public const string SURVIVORNAMEKEY = "PICCOLO";
        /// <summary>
        /// SURVIVORNAME2 and SURVIVORNAME3 serve three roles: they are the display names, they
        /// build the body names in powerupBodyList, and they are the case labels of the switch in
        /// CreatePowerupSurvivor, which needs them to stay const.
        /// </summary>
        public const string SURVIVORNAME2 = "Piccolo (Power Awakening)";
        public const string SURVIVORNAMEKEY2 = "PICCOLO2";
        public const string SURVIVORNAME3 = "Piccolo (Orange)";
        public const string SURVIVORNAMEKEY3 = "PICCOLO3";
        /// <summary>
        /// These strings must equal the body names set below: "PiccoloBody" in CreateSurvivor, and
        /// survivorName + "Body" in CreatePowerupSurvivor, for example "Piccolo (Power
        /// Awakening)Body". If either side is renamed, the form stops matching its entry in this list.
        /// </summary>
        private static List<string> powerupBodyList = new List<string>() { "PiccoloBody", SURVIVORNAME2+"Body", SURVIVORNAME3+"Body"};

        /// <summary>
        /// Runs once when BepInEx loads the plugin. Assets and prefabs are prepared before any
        /// survivor builder reads Assets.MainAssetBundle. The base body is built before the two
        /// forms, whose AddPassive calls show tokens that only SkillSetup registers.
        /// </summary>
        void Awake()
        {
            Assets.PopulateAssets();
            Prefabs.CreatePrefabs();
            CreateSurvivor();
            // The last argument is the default stat multiplier for that form; a config entry bound
            // in CreatePowerupSurvivor can override it. The name passed must equal SURVIVORNAME2
            // or SURVIVORNAME3, or the form gets no primary, secondary, utility or special slot.
            CreatePowerupSurvivor("Newccolo", SURVIVORNAME2, SURVIVORNAMEKEY2, 1.5f);
            CreatePowerupSurvivor("Swoleccolo", SURVIVORNAME3, SURVIVORNAMEKEY3, 2f);
            RegisterStates();

            // Hooks are installed last, after every body has been built and every state has been
            // registered.
            Hook.Hooks();

        }

        /// <summary>
        /// Builds the base body. It loads the "Piccolo" model and lets
        /// DBZSurvivors.SetupNewDBZSurvivor produce the CharacterBody and its SurvivorDef. It then
        /// writes fixed stats and registers the DBZSurvivorDef and language tokens. Finally it adds
        /// skills, hitboxes and a character-select placement for the model. Unlike the forms, it
        /// keeps two jumps, base regen 4 and the standard melee camera.
        /// </summary>
        internal static void CreateSurvivor()
        {
            GameObject model = Assets.MainAssetBundle.LoadAsset<GameObject>("Piccolo");

            SurvivorDef survivorDef;
            // survivorDef comes back through the out parameter. It is only filled in near the end,
            // with its colour and sort position.
            CharacterBody characterPrefab = DBZSurvivors.SetupNewDBZSurvivor(model, SURVIVORNAME, out survivorDef);
            characterPrefab.name = "PiccoloBody";
            characterPrefab.baseNameToken = SURVIVORNAMEKEY + "_NAME";
            characterPrefab.subtitleNameToken = SURVIVORNAMEKEY + "_SUBTITLE";
            characterPrefab.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            // Root motion is off in the main state, so the body moves by its move speed rather
            // than by animation root motion.
            characterPrefab.rootMotionInMainState = false;
            characterPrefab.mainRootSpeed = 0;
            // Level stats are added for each level above the first. With baseMaxHealth 110 and
            // levelMaxHealth 33, a level-3 body has 110 + 2 × 33 = 176 health before items.
            characterPrefab.baseMaxHealth = 110;
            characterPrefab.levelMaxHealth = 33;
            characterPrefab.baseRegen = 4;
            characterPrefab.levelRegen = 0.6f;
            characterPrefab.baseMaxShield = 0;
            characterPrefab.levelMaxShield = 0;
            characterPrefab.baseMoveSpeed = 7;
            characterPrefab.levelMoveSpeed = 0;
            characterPrefab.baseAcceleration = 110;
            characterPrefab.baseJumpPower = 15;
            characterPrefab.levelJumpPower = 0;
            characterPrefab.baseDamage = 12;
            characterPrefab.levelDamage = 2.4f;
            characterPrefab.baseAttackSpeed = 1;
            characterPrefab.levelAttackSpeed = 0;
            characterPrefab.baseCrit = 1;
            characterPrefab.levelCrit = 0;
            characterPrefab.baseArmor = 20;
            characterPrefab.levelArmor = 0;
            characterPrefab.baseJumpCount = 2;
            // Sprinting multiplies the base move speed: 7 × 1.45 = 10.15 while sprinting.
            characterPrefab.sprintingSpeedMultiplier = 1.45f;
            characterPrefab.wasLucky = false;
            characterPrefab.hideCrosshair = false;
            characterPrefab.hullClassification = HullClassification.Human;
            // portraitIcon takes a Texture, so the sprite's underlying texture is assigned rather
            // than the sprite.
            characterPrefab.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("portrait").texture;
            characterPrefab.isChampion = false;
            characterPrefab.currentVehicle = null;
            characterPrefab.skinIndex = 0u;
            // The colour is given as 0–255 channels divided down to Unity's 0–1 range: (163, 184,
            // 25) / 255. survivorDef.primaryColor copies it later, so set it first.
            characterPrefab.bodyColor = new Color(163f / 255, 184f / 255, 25f / 255);
            // WaitForCompletion blocks until the Addressables load finishes, so the camera
            // parameters are in place before the method continues. The path names the game's
            // shared melee camera preset.
            characterPrefab.GetComponent<CameraTargetParams>().cameraParams = Addressables.LoadAssetAsync<CharacterCameraParams>("RoR2/Base/Common/ccpStandardMelee.asset").WaitForCompletion();

            // The config object returned here is shared by telosSurvivorDef.config and by every
            // Bind call below, so all of this body's powerup settings are bound on it.
            ConfigFile config = Utils.CreateConfig(characterPrefab);

            // hasPowerup is true for the base body; of the three bodies, only the orange form
            // turns it off.
            characterPrefab.GetComponent<KiBehaviour>().hasPowerup = true;

            DBZSurvivorDef telosSurvivorDef = ScriptableObject.CreateInstance<DBZSurvivorDef>();
            telosSurvivorDef.attackVO = Sounds.Play_DBZ_Piccolo_Attack;
            telosSurvivorDef.bossEncounterVO = Sounds.Play_DBZ_Piccolo_FinalBossEncounter;
            telosSurvivorDef.bossKillVO = Sounds.Play_DBZ_Piccolo_BossKill;
            telosSurvivorDef.heavyHitVO = Sounds.Play_DBZ_Piccolo_HeavyDMG;
            telosSurvivorDef.killVO = Sounds.Play_DBZ_Piccolo_Kill;
            telosSurvivorDef.lightHitVO = Sounds.Play_DBZ_Piccolo_LightDMG;
            telosSurvivorDef.skillVO = Sounds.Play_DBZ_Piccolo_Skill;
            telosSurvivorDef.deathVO = Sounds.Play_DBZ_Piccolo_Death;
            telosSurvivorDef.vfxColor = DBZSurvivorDef.VFXColor.Blue;
            telosSurvivorDef.config = config;
            // Every body's def receives this same static list instance. The orange form later
            // replaces its own reference with null rather than changing the list.
            telosSurvivorDef.powerupBodyList = powerupBodyList;
            // Each coefficient is read from its ConfigEntry once, through .Value, and stored as a
            // plain number, so editing the config file while the game runs does not change this
            // memory. The descriptions state how some values combine. For example, with
            // baseKillCoefficient 0.25 and a powerup count of 2, a kill coefficient x gives x ×
            // 0.25 × 2 = 0.5x.
            telosSurvivorDef.memory = new DBZSurvivorDef.PowerupMemory
            {
                spentKiCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Ki Spent", "Coefficient"), 0.00025f, new ConfigDescription("")).Value,
                baseKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Base Kill", "Coefficient"), 0.25f, new ConfigDescription("FinalValue = xKillCoeff * baseKillCoefficient * powerupCount")).Value,
                regularKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Regular Enemy Kill", "Coefficient"), 0.001f, new ConfigDescription("")).Value,
                eliteKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Elite Kill", "Coefficient"), 0.0025f, new ConfigDescription("")).Value,
                bossKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Boss Kill", "Coefficient"), 0.035f, new ConfigDescription("")).Value,
                baseItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Base Item", "Coefficient"), 0.012f, new ConfigDescription("FinalValue = xItemCoeff * baseItemCoefficient * powerupCount")).Value,
                whiteItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: White Item", "Coefficient"), 0.0001f, new ConfigDescription("")).Value,
                greenItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Green Item", "Coefficient"), 0.0020f, new ConfigDescription("")).Value,
                bossItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Boss Item", "Coefficient"), 0.0020f, new ConfigDescription("")).Value,
                redItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Red Item", "Coefficient"), 0.0045f, new ConfigDescription("")).Value,
                lunarItemMaxCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Lunar Item Max Coefficient", "Coefficient"), 0.004f, new ConfigDescription("Random chance between 0 and this value.")).Value,
                moddedTierItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Modded Tier Item", "Coefficient"), 0.0025f, new ConfigDescription("")).Value,
                baseDamageDealtCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Damage Dealt", "Coefficient"), 0.0000005f, new ConfigDescription("FinalValue = xDamageDealt * baseDamageCoefficient * powerupCount. Item procs count towards powerup gains.")).Value,
                baseDamageTakenCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Damage Taken", "Coefficient"), 0.000005f, new ConfigDescription("FinalValue = xDamageTaken * baseDamageCoefficient * powerupCount")).Value,
                requiredKillsForBonus = config.Bind<int>(new ConfigDefinition("Powerup: Required Kills For Bonus Gain", "Kills"), 100, new ConfigDescription("")).Value,
                bonusBasedOnRequiredKills = config.Bind<float>(new ConfigDefinition("Powerup: Bonus Based On Required Kills", "Bonus"), 0.0012f, new ConfigDescription("FinalValue = bonusBasedOnRequiredKills * powerupCount")).Value
            };
            
            // The entry is keyed by baseNameToken, so that token must be set before this call.
            DBZSurvivorCatalog.AddDBZSurvivorDef(characterPrefab.baseNameToken, telosSurvivorDef);

            // GetComponent returns the first EntityStateMachine on the body. Its main state
            // becomes DBZCharacterMain, the state that machine falls back to.
            EntityStateMachine entityInitStateMachine = characterPrefab.GetComponent<EntityStateMachine>();
            entityInitStateMachine.mainStateType = new EntityStates.SerializableEntityStateType(typeof(DBZCharacterMain));

            // The description is four "< ! >" lines, each preceded by a cSub style tag. Both
            // Environment.NewLine and the literal carriage-return and newline pairs insert line
            // breaks.
            string desc = "<style=cSub>\r\n\r\n" +
                "< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n" +
                "< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n" +
                "< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n" +
                "< ! > ";
            // The outro and failure texts are registered under the _OUTRO and _FAIL keys below.
            string outro = "..and so he left.";
            string outroFail = "..and so he vanished.";

            // The token keys are built from SURVIVORNAMEKEY and must match the name and subtitle
            // tokens assigned above.
            LanguageAPI.Add(SURVIVORNAMEKEY + "_NAME", SURVIVORNAME);
            LanguageAPI.Add(SURVIVORNAMEKEY + "_DESCRIPTION", desc);
            // The subtitle token is registered as an empty string, so the subtitle shows no text.
            LanguageAPI.Add(SURVIVORNAMEKEY + "_SUBTITLE", "");
            LanguageAPI.Add(SURVIVORNAMEKEY + "_OUTRO", outro);
            LanguageAPI.Add(SURVIVORNAMEKEY + "_FAIL", outroFail);

            // This copies the body colour set above, so the select-screen colour follows any
            // change made there.
            survivorDef.primaryColor = characterPrefab.bodyColor;
            // Sort position 17 puts the base body just ahead of the forms, which use 17.1 and
            // 17.2.
            survivorDef.desiredSortPosition = 17;

            // The aim indicator and the switch behaviour added in SkillSetup go onto the body
            // object, while the hitboxes go under the model's transform.
            characterPrefab.gameObject.AddComponent<DBZAimIndicator>();
            // SkillSetup also registers the passive name and description tokens that both forms
            // show through AddPassive.
            SkillSetup(characterPrefab.gameObject);
            AddHitBoxes(model.transform);

            // The model is stored in DBZSurvivors.survivorSceneProps with the fixed position
            // (-0.2, 1.157, 11.0). Only the base model is added there; neither form calls this.
            DBZSurvivors.survivorSceneProps.Add(model, new DBZSurvivors.TransformMemory { position = new Vector3(-0.2f, 1.157f, 11.0f) });
        }

        /// <summary>
        /// Builds one alternate form. Most stats are the base body's values scaled by statMult,
        /// which is read from config with statMultValue as the default. For 1.5 that gives 165
        /// health, 49.5 per level, 18 damage and 30 armor; for 2 it gives 220, 66, 24 and 40. Move
        /// speed, jump power and attack speed are not scaled, and the form gets one jump instead of
        /// two. Skills, colour and portrait come from the switch on survivorName.
        /// </summary>
        internal static void CreatePowerupSurvivor(string modelName, string survivorName, string survivorNameKey, float statMultValue)
        {
            GameObject model = Assets.MainAssetBundle.LoadAsset<GameObject>(modelName);

            SurvivorDef survivorDef;
            CharacterBody characterPrefab = DBZSurvivors.SetupNewDBZSurvivor(model, survivorName, out survivorDef);
            // statMult is bound as soon as the config exists because every scaled stat line below
            // uses it.
            ConfigFile config = Utils.CreateConfig(characterPrefab);
            float statMult = config.Bind<float>(new ConfigDefinition("Powerup: Stat Multiplier", "Multiplier"), statMultValue, new ConfigDescription("")).Value;

            characterPrefab.name = survivorName + "Body";
            characterPrefab.baseNameToken = survivorNameKey + "_NAME";
            characterPrefab.subtitleNameToken = survivorNameKey + "_SUBTITLE";
            characterPrefab.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            characterPrefab.rootMotionInMainState = false;
            characterPrefab.mainRootSpeed = 0;
            characterPrefab.baseMaxHealth = 110 * statMult;
            characterPrefab.levelMaxHealth = 33 * statMult;
            // Regen starts from 1.5 and 0.2 rather than the base body's 4 and 0.6. With statMult
            // 1.5 the form gets 2.25 base regen and 0.3 per level; with 2 it gets 3 and 0.4.
            characterPrefab.baseRegen = 1.5f * statMult;
            characterPrefab.levelRegen = 0.2f * statMult;
            characterPrefab.baseMaxShield = 0;
            characterPrefab.levelMaxShield = 0;
            characterPrefab.baseMoveSpeed = 7;
            characterPrefab.levelMoveSpeed = 0;
            characterPrefab.baseAcceleration = 110;
            characterPrefab.baseJumpPower = 15;
            characterPrefab.levelJumpPower = 0;
            characterPrefab.baseDamage = 12 * statMult;
            characterPrefab.levelDamage = 2.4f * statMult;
            characterPrefab.baseAttackSpeed = 1;
            characterPrefab.levelAttackSpeed = 0;
            // Crit is scaled too, to 1.5 or 2 for the default multipliers, while levelCrit stays
            // 0.
            characterPrefab.baseCrit = 1 * statMult;
            characterPrefab.levelCrit = 0;
            characterPrefab.baseArmor = 20 * statMult;
            characterPrefab.levelArmor = 0;
            // One jump instead of the base body's two.
            characterPrefab.baseJumpCount = 1;
            characterPrefab.sprintingSpeedMultiplier = 1.45f;
            characterPrefab.wasLucky = false;
            characterPrefab.hideCrosshair = false;
            characterPrefab.hullClassification = HullClassification.Human;
            characterPrefab.isChampion = false;
            characterPrefab.currentVehicle = null;
            characterPrefab.skinIndex = 0u;

            // Same colour as the base body; it is copied into survivorDef.primaryColor near the
            // end of the method.
            characterPrefab.bodyColor = new Color(163f / 255, 184f / 255, 25f / 255);

            // The aim origin is placed one unit above the body's origin; the base body's aim
            // origin is not changed in this code.
            characterPrefab.aimOriginTransform.localPosition = new Vector3(0, 1.0f, 0);

            // The ki pool and passive regen scale with statMult. For the default multipliers,
            // maxKiValue becomes 1.5 or 2 and passiveRegenValue becomes 0.03 or 0.04.
            KiBehaviour kiBehavior = characterPrefab.GetComponent<KiBehaviour>();
            kiBehavior.hasPowerup = true;
            kiBehavior.maxKiValue = 1 * statMult;
            kiBehavior.passiveRegenValue = 0.02f * statMult;
            kiBehavior.passiveRegen = true;

            EntityStateMachine entityInitStateMachine = characterPrefab.GetComponent<EntityStateMachine>();
            // initialStateType makes a newly spawned form start in BasePowerupSpawnState before
            // its machine moves to DBZCharacterMain. The base body sets no initial state in this
            // code.
            entityInitStateMachine.initialStateType = new EntityStates.SerializableEntityStateType(typeof(BasePowerupSpawnState));
            entityInitStateMachine.mainStateType = new EntityStates.SerializableEntityStateType(typeof(DBZCharacterMain));

            CharacterDeathBehavior deathBehaviour = characterPrefab.GetComponent<CharacterDeathBehavior>();
            // The forms use the game's Commando DeathState when they die; the base body's death
            // state is left as setup gave it.
            deathBehaviour.deathState = new EntityStates.SerializableEntityStateType(typeof(EntityStates.Commando.DeathState));

            characterPrefab.gameObject.AddComponent<DBZAimIndicator>();


            DBZSurvivorDef telosSurvivorDef = ScriptableObject.CreateInstance<DBZSurvivorDef>();
            telosSurvivorDef.attackVO = Sounds.Play_DBZ_Piccolo_Attack;
            telosSurvivorDef.bossEncounterVO = Sounds.Play_DBZ_Piccolo_FinalBossEncounter;
            telosSurvivorDef.bossKillVO = Sounds.Play_DBZ_Piccolo_BossKill;
            telosSurvivorDef.heavyHitVO = Sounds.Play_DBZ_Piccolo_HeavyDMG;
            telosSurvivorDef.killVO = Sounds.Play_DBZ_Piccolo_Kill;
            telosSurvivorDef.lightHitVO = Sounds.Play_DBZ_Piccolo_LightDMG;
            telosSurvivorDef.skillVO = Sounds.Play_DBZ_Piccolo_Skill;
            telosSurvivorDef.deathVO = Sounds.Play_DBZ_Piccolo_Death;
            telosSurvivorDef.vfxColor = DBZSurvivorDef.VFXColor.Blue;
            telosSurvivorDef.config = config;
            telosSurvivorDef.powerupBodyList = powerupBodyList;
            // Same keys and defaults as the base body, but bound on this form's config object.
            telosSurvivorDef.memory = new DBZSurvivorDef.PowerupMemory
            {
                spentKiCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Ki Spent", "Coefficient"), 0.00025f, new ConfigDescription("")).Value,
                baseKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Base Kill", "Coefficient"), 0.25f, new ConfigDescription("FinalValue = xKillCoeff * baseKillCoefficient * powerupCount")).Value,
                regularKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Regular Enemy Kill", "Coefficient"), 0.001f, new ConfigDescription("")).Value,
                eliteKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Elite Kill", "Coefficient"), 0.0025f, new ConfigDescription("")).Value,
                bossKillCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Boss Kill", "Coefficient"), 0.035f, new ConfigDescription("")).Value,
                baseItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Base Item", "Coefficient"), 0.012f, new ConfigDescription("FinalValue = xItemCoeff * baseItemCoefficient * powerupCount")).Value,
                whiteItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: White Item", "Coefficient"), 0.0001f, new ConfigDescription("")).Value,
                greenItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Green Item", "Coefficient"), 0.0020f, new ConfigDescription("")).Value,
                bossItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Boss Item", "Coefficient"), 0.0020f, new ConfigDescription("")).Value,
                redItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Red Item", "Coefficient"), 0.0045f, new ConfigDescription("")).Value,
                lunarItemMaxCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Lunar Item Max Coefficient", "Coefficient"), 0.004f, new ConfigDescription("Random chance between 0 and this value.")).Value,
                moddedTierItemCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Modded Tier Item", "Coefficient"), 0.0025f, new ConfigDescription("")).Value,
                baseDamageDealtCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Damage Dealt", "Coefficient"), 0.0000005f, new ConfigDescription("FinalValue = xDamageDealt * baseDamageCoefficient * powerupCount. Item procs count towards powerup gains.")).Value,
                baseDamageTakenCoefficient = config.Bind<float>(new ConfigDefinition("Powerup: Damage Taken", "Coefficient"), 0.000005f, new ConfigDescription("FinalValue = xDamageTaken * baseDamageCoefficient * powerupCount")).Value,
                requiredKillsForBonus = config.Bind<int>(new ConfigDefinition("Powerup: Required Kills For Bonus Gain", "Kills"), 100, new ConfigDescription("")).Value,
                bonusBasedOnRequiredKills = config.Bind<float>(new ConfigDefinition("Powerup: Bonus Based On Required Kills", "Bonus"), 0.0012f, new ConfigDescription("FinalValue = bonusBasedOnRequiredKills * powerupCount")).Value
            };

            // AddPassive writes the passive entry with the PICCOLO_PASSIVE tokens; the active
            // slots depend on the case below.
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();
            AddPassive(skillLocator);

            // A name matching neither constant gets only the passive, with no active slots and no
            // hitboxes. Its def and tokens are still registered after the switch.
            switch (survivorName)
            {
                case SURVIVORNAME2:
                    AddPrimary(skillLocator);
                    // AddEvilExplosion fills the secondary slot and calls AddAltSecondary for its
                    // switch partner. This form's switch pair is therefore Evil Explosion and
                    // Energy Wave Combo.
                    AddEvilExplosion(skillLocator);
                    AddUtility(skillLocator);
                    // AddLightGrenade sets no switch list, so this form's SkillSwitchBehaviour has
                    // only the secondary list that AddEvilExplosion gives it.
                    AddLightGrenade(skillLocator);
                    
                    survivorDef.desiredSortPosition = 17.1f;
                    // This overrides the Blue set above.
                    telosSurvivorDef.vfxColor = DBZSurvivorDef.VFXColor.Gold;
                    characterPrefab.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("portrait2").texture;
                    // The Awakening form reuses the base body's Punch and EvilExplosion hitbox
                    // layout.
                    AddHitBoxes(model.transform);
                    break;
                case SURVIVORNAME3:
                    
                    // The orange form turns off powerup gain on its KiBehaviour; the two other
                    // bodies keep it on.
                    kiBehavior.hasPowerup = false;

                    // Only this def's reference is cleared. The static list itself, still held by
                    // the other two defs, is unchanged.
                    telosSurvivorDef.powerupBodyList = null;

                    AddPrimary(skillLocator);
                    // AddGigaPunch adds the SkillSwitchBehaviour, so it must run before
                    // AddFullPowerEnergyWave, which fetches that component with GetComponent.
                    AddGigaPunch(skillLocator);
                    AddUtility(skillLocator);
                    AddFullPowerEnergyWave(skillLocator);

                    survivorDef.desiredSortPosition = 17.2f;
                    telosSurvivorDef.vfxColor = DBZSurvivorDef.VFXColor.Orange;

                    // Child 0 of the model base is lifted to 1.5 units above it.
                    ModelLocator modelLocator = characterPrefab.GetComponent<ModelLocator>();
                    modelLocator.modelBaseTransform.GetChild(0).localPosition = new Vector3(0, 1.5f, 0);
                    // A localScale of (-1, 1, 1) mirrors the whole model across its x axis.
                    modelLocator.modelBaseTransform.localScale = new Vector3(-1, 1, 1);
                    characterPrefab.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("portrait3").texture;
                    // AddSwoleHitBoxes replaces the base layout for this form. It adds a GigaPunch
                    // box and uses different Punch and EvilExplosion dimensions.
                    AddSwoleHitBoxes(model.transform);
                    break;
            }

            // Registration comes after the switch, so the stored def already carries the form's
            // colour and body-list setting. The key is this form's _NAME token.
            DBZSurvivorCatalog.AddDBZSurvivorDef(characterPrefab.baseNameToken, telosSurvivorDef);

            string desc = "<style=cSub>\r\n\r\n" +
                "< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n" +
                "< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n" +
                "< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n" +
                "< ! > ";
            string outro = "..and so he left.";
            string outroFail = "..and so he vanished.";

            // The tokens use survivorNameKey, so PICCOLO2_NAME maps to "Piccolo (Power Awakening)"
            // and PICCOLO3_NAME maps to "Piccolo (Orange)".
            LanguageAPI.Add(survivorNameKey + "_NAME", survivorName);
            LanguageAPI.Add(survivorNameKey + "_DESCRIPTION", desc);
            LanguageAPI.Add(survivorNameKey + "_SUBTITLE", "");
            LanguageAPI.Add(survivorNameKey + "_OUTRO", outro);
            LanguageAPI.Add(survivorNameKey + "_FAIL", outroFail);

            survivorDef.primaryColor = characterPrefab.bodyColor;
            // Both forms are hidden in character select unless their config entry is set to false.
            survivorDef.hidden = config.Bind<bool>(new ConfigDefinition("Hidden Survivor", "Hidden"), true, new ConfigDescription("Hide in Character Select")).Value;
        }

        /// <summary>
        /// Creates the orange form's three hitboxes under the model root through
        /// Utils.CreateHitbox, passing a name and a size vector. It then places each box along
        /// local z: GigaPunch at 3.6, Punch at 1.1 and EvilExplosion at 8, at heights between 1.0
        /// and 1.3.
        /// </summary>
        private static void AddSwoleHitBoxes(Transform parent)
        {
            GameObject hb1 = Utils.CreateHitbox("GigaPunch", parent, new Vector3(-5.8f, 5.8f, 9.1f));
            hb1.transform.localPosition = new Vector3(0, 1.3f, 3.6f);

            GameObject hb2 = Utils.CreateHitbox("Punch", parent, new Vector3(-4.8f, 4.8f, 5.1f));
            hb2.transform.localPosition = new Vector3(0, 1.3f, 1.1f);

            GameObject hb3 = Utils.CreateHitbox("EvilExplosion", parent, new Vector3(-6.5f, 6.0f, 18.0f));
            hb3.transform.localPosition = new Vector3(0, 1f, 8f);
        }

        /// <summary>
        /// Creates the Punch and EvilExplosion hitboxes used by the base body and the Awakening
        /// form. The EvilExplosion box sits 8 units forward, well beyond the Punch box at 1.
        /// </summary>
        private static void AddHitBoxes(Transform parent)
        {
            GameObject hb2 = Utils.CreateHitbox("Punch", parent, new Vector3(4.5f, 4.5f, 4.8f));
            hb2.transform.localPosition = new Vector3(0, 1.3f, 1.0f);

            GameObject hb3 = Utils.CreateHitbox("EvilExplosion", parent, new Vector3(6.5f, 6.0f, 18.0f));
            hb3.transform.localPosition = new Vector3(0, 1f, 8f);

        }

        /// <summary>
        /// Registers six entity state types with R2API's ContentAddition; the out parameter is
        /// discarded.
        /// </summary>
        private void RegisterStates()
        {
            ContentAddition.AddEntityState<Secondary>(out _);
            ContentAddition.AddEntityState<SecondaryEnd>(out _);
            ContentAddition.AddEntityState<SecondaryAlt>(out _);
            ContentAddition.AddEntityState<Special>(out _);
            ContentAddition.AddEntityState<SpecialFire>(out _);
            ContentAddition.AddEntityState<BaseSpecialAlt>(out _);
        }

        /// <summary>
        /// Builds the base body's full loadout. The secondary and the special each get two
        /// GenericSkill components: the first is assigned to the locator's named field, and the
        /// second, from the Alt builder, is an extra component on the same object. The four defs
        /// returned through out parameters are paired in one SkillSwitchBehaviour.
        /// </summary>
        private static void SkillSetup(GameObject characterPrefab)
        {
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();

            // The passive tokens are registered only here. AddPassive also shows them for both
            // forms.
            LanguageAPI.Add("PICCOLO_PASSIVE_NAME", "Namekian Physiology");
            LanguageAPI.Add("PICCOLO_PASSIVE_DESCRIPTION", "Increased health <style=cIsHealing>regeneration</style>.");

            // These null starting values are replaced through the out parameters below.
            SkillDef skill2DefSwitchSkill = null, skill2DefSwitchSkillAlt = null;
            SkillDef skill3DefSwitchSkill = null, skill3DefSwitchSkillAlt = null;

            AddPassive(skillLocator);
            AddPrimary(skillLocator);
            AddSecondary(skillLocator, out skill2DefSwitchSkill);
            AddAltSecondary(skillLocator, out skill2DefSwitchSkillAlt);
            AddUtility(skillLocator);
            AddSpecial(skillLocator, out skill3DefSwitchSkill);
            AddAltSpecial(skillLocator, out skill3DefSwitchSkillAlt);

            // Each list holds the named slot's def first and the alternate slot's def second.
            DBZUtils.SkillSwitchBehaviour skillSwitchBehaviour = characterPrefab.AddComponent<DBZUtils.SkillSwitchBehaviour>();
            skillSwitchBehaviour.secondarySkillDefList = new List<SkillDef>() { skill2DefSwitchSkill, skill2DefSwitchSkillAlt };
            skillSwitchBehaviour.specialSkillDefList = new List<SkillDef>() { skill3DefSwitchSkill, skill3DefSwitchSkillAlt };
        }

        /// <summary>
        /// Builds the orange form's special. Apocalyptic Burst goes into the locator's special slot
        /// and Full Power Energy Wave into an extra slot. Both defs are then written into the
        /// special list of the SkillSwitchBehaviour that AddGigaPunch added.
        /// </summary>
        private static void AddFullPowerEnergyWave(SkillLocator skillLocator)
        {
            SkillDef specialDefSwitchSkill = null, specialDefSwitchSkillAlt = null;

            LanguageAPI.Add("PICCOLO_APOC", "Apocalyptic Burst");
            LanguageAPI.Add("PICCOLO_APOC_DESCRIPTION", "Peform two forward kicks for <style=cIsDamage>360%</style> damage each, followed by a twist kick dealing <style=cIsDamage>480%</style> damage then finish with a quick-charged ki orb attack for <style=cIsDamage>1200%</style> damage.");

            // activationStateMachineName picks the body's state machine the skill runs on. This
            // one uses NoMovement, so it shares that machine with the other NoMovement skills
            // rather than with the primary on Weapon.
            DBZSkillDef specialSkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            specialSkillDef.activationStateMachineName = "NoMovement";
            specialSkillDef.activationState = new SerializableEntityStateType(typeof(ApocalypticBurst));
            specialSkillDef.baseMaxStock = 1;
            // A 12-second cooldown. With beginSkillCooldownOnSkillEnd set, the cooldown only
            // starts once the skill's state ends.
            specialSkillDef.baseRechargeInterval = 12;
            specialSkillDef.beginSkillCooldownOnSkillEnd = true;
            specialSkillDef.canceledFromSprinting = false;
            specialSkillDef.fullRestockOnAssign = true;
            specialSkillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            specialSkillDef.isCombatSkill = true;
            specialSkillDef.mustKeyPress = false;
            specialSkillDef.cancelSprintingOnActivation = true;
            specialSkillDef.rechargeStock = 1;
            specialSkillDef.requiredStock = 1;
            specialSkillDef.stockToConsume = 1;
            specialSkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("apocalypticBurst");
            specialSkillDef.skillDescriptionToken = "PICCOLO_APOC_DESCRIPTION";
            specialSkillDef.skillName = "PICCOLO_APOC";
            specialSkillDef.skillNameToken = "PICCOLO_APOC";
            // A ki cost of 0.55 matches every other special here; the secondaries cost 0.2.
            specialSkillDef.kiCost = 0.55f;
            specialSkillDef.keywordTokens = specialSkillDef.newKeywordTokens;
            specialDefSwitchSkill = specialSkillDef;

            ContentAddition.AddSkillDef(specialSkillDef);

            // The new GenericSkill becomes the locator's special slot. The first family and
            // variant below are built for it.
            skillLocator.special = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            // The variants array is allocated with one element, which is filled at index 0 once
            // the family is attached.
            skillFamily.variants = new SkillFamily.Variant[1];
            // The family is written to the _skillFamily field by name through R2API's Reflection
            // helper. It is then read back through the skillFamily property, so the variant is
            // placed in that same object.
            Reflection.SetFieldValue<SkillFamily>(skillLocator.special, "_skillFamily", skillFamily);
            SkillFamily newSkillFamily = skillLocator.special.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = specialSkillDef,
                viewableNode = new ViewablesCatalog.Node("PICCOLO_APOC", false, null)
            };
            // The def and the family are both registered with ContentAddition.
            ContentAddition.AddSkillFamily(newSkillFamily);

            specialSkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            specialSkillDef.activationStateMachineName = "NoMovement";
            specialSkillDef.activationState = new SerializableEntityStateType(typeof(FullPowerEnergyWave));
            specialSkillDef.baseMaxStock = 1;
            specialSkillDef.baseRechargeInterval = 12;
            specialSkillDef.beginSkillCooldownOnSkillEnd = true;
            specialSkillDef.canceledFromSprinting = false;
            specialSkillDef.fullRestockOnAssign = true;
            specialSkillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            specialSkillDef.isCombatSkill = true;
            specialSkillDef.mustKeyPress = false;
            specialSkillDef.cancelSprintingOnActivation = true;
            specialSkillDef.rechargeStock = 1;
            specialSkillDef.requiredStock = 1;
            specialSkillDef.stockToConsume = 1;
            specialSkillDef.icon = DBZUtils.Prefabs.kamehamehaIconOrange;
            specialSkillDef.skillDescriptionToken = "DBZ_FULLPOWERENERGYWAVE_SKILL_DESCRIPTION";
            specialSkillDef.skillName = "DBZ_FULLPOWERENERGYWAVE_SKILL_NAME";
            specialSkillDef.skillNameToken = "DBZ_FULLPOWERENERGYWAVE_SKILL_NAME";
            specialSkillDef.kiCost = 0.55f;
            // In this pair only the second def sets isSwitch; the base body's special pair sets it
            // on both defs.
            specialSkillDef.isSwitch = true;
            specialSkillDef.keywordTokens = specialSkillDef.newKeywordTokens;
            specialDefSwitchSkillAlt = specialSkillDef;

            ContentAddition.AddSkillDef(specialSkillDef);

            // This extra GenericSkill is not assigned to any SkillLocator field; its def is
            // recorded in the switch behaviour's special list below.
            GenericSkill newSkillSlot = skillLocator.gameObject.AddComponent<GenericSkill>();
            skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue(newSkillSlot, "_skillFamily", skillFamily);
            newSkillFamily = newSkillSlot.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = specialSkillDef,
                viewableNode = new ViewablesCatalog.Node("DBZ_FULLPOWERENERGYWAVE_SKILL_NAME", false, null)
            };
            ContentAddition.AddSkillFamily(newSkillFamily);

            // Only the special list is written here, which leaves the secondary list set by
            // AddGigaPunch in place.
            SkillSwitchBehaviour skillSwitchBehaviour = skillLocator.gameObject.GetComponent<SkillSwitchBehaviour>();
            skillSwitchBehaviour.specialSkillDefList = new List<SkillDef>() { specialDefSwitchSkill, specialDefSwitchSkillAlt };
        }

        /// <summary>
        /// Builds the orange form's secondary. Fierce Fist, a charged melee on the Slide machine,
        /// goes into the locator's secondary slot, and Super Explosive Wave goes into an extra
        /// slot. This method also creates the SkillSwitchBehaviour that AddFullPowerEnergyWave
        /// later fetches.
        /// </summary>
        private static void AddGigaPunch(SkillLocator skillLocator)
        {
            SkillDef secondaryDefSwitchSkill = null, secondaryDefSwitchSkillAlt = null;

            LanguageAPI.Add("PICCOLO_M2SWOLE", "Fierce Fist");
            LanguageAPI.Add("PICCOLO_M2SWOLE_DESCRIPTION", "Charge your fist to deal a powerful punch for <style=cIsDamage>350-1600%</style> damage.");

            DBZSkillDef secondarySkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            secondarySkillDef.activationStateMachineName = "Slide";
            secondarySkillDef.activationState = new SerializableEntityStateType(typeof(ChargeMeleeAttack));
            secondarySkillDef.baseMaxStock = 1;
            secondarySkillDef.baseRechargeInterval = 6;
            secondarySkillDef.beginSkillCooldownOnSkillEnd = true;
            secondarySkillDef.canceledFromSprinting = false;
            // The stock is not refilled when the skill is assigned. This differs from the
            // alternate below.
            secondarySkillDef.fullRestockOnAssign = false;
            secondarySkillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            secondarySkillDef.isCombatSkill = true;
            secondarySkillDef.mustKeyPress = false;
            secondarySkillDef.cancelSprintingOnActivation = true;
            secondarySkillDef.rechargeStock = 1;
            secondarySkillDef.requiredStock = 1;
            secondarySkillDef.stockToConsume = 1;
            secondarySkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("fierceFist");
            secondarySkillDef.skillDescriptionToken = "PICCOLO_M2SWOLE_DESCRIPTION";
            secondarySkillDef.skillName = "PICCOLO_M2SWOLE";
            secondarySkillDef.skillNameToken = "PICCOLO_M2SWOLE";
            secondarySkillDef.kiCost = 0.2f;
            secondarySkillDef.keywordTokens = secondarySkillDef.newKeywordTokens;
            secondarySkillDef.isAimBased = true;
            secondaryDefSwitchSkill = secondarySkillDef;

            ContentAddition.AddSkillDef(secondarySkillDef);

            skillLocator.secondary = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.secondary, "_skillFamily", skillFamily);
            SkillFamily newSkillFamily = skillLocator.secondary.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondarySkillDef,
                viewableNode = new ViewablesCatalog.Node("PICCOLO_M2SWOLE", false, null)
            };
            ContentAddition.AddSkillFamily(newSkillFamily);

            // The variable is reused for a new DBZSkillDef. The first def is still held by
            // secondaryDefSwitchSkill and by the first family.
            secondarySkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            secondarySkillDef.activationStateMachineName = "NoMovement";
            secondarySkillDef.activationState = new SerializableEntityStateType(typeof(AnimEventBeam));
            secondarySkillDef.baseMaxStock = 1;
            secondarySkillDef.baseRechargeInterval = 6;
            secondarySkillDef.beginSkillCooldownOnSkillEnd = true;
            secondarySkillDef.canceledFromSprinting = false;
            secondarySkillDef.fullRestockOnAssign = true;
            secondarySkillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            secondarySkillDef.isCombatSkill = true;
            secondarySkillDef.mustKeyPress = false;
            secondarySkillDef.cancelSprintingOnActivation = true;
            secondarySkillDef.rechargeStock = 1;
            secondarySkillDef.requiredStock = 1;
            secondarySkillDef.stockToConsume = 1;
            secondarySkillDef.icon = DBZUtils.Prefabs.superExplosiveWaveIcon;
            secondarySkillDef.skillDescriptionToken = "DBZ_SUPEREXPLOSIVEWAVE_DESCRIPTION";
            secondarySkillDef.skillName = "DBZ_SUPEREXPLOSIVEWAVE_NAME";
            secondarySkillDef.skillNameToken = "DBZ_SUPEREXPLOSIVEWAVE_NAME";
            secondarySkillDef.kiCost = 0.2f;
            secondarySkillDef.isSwitch = true;
            secondarySkillDef.keywordTokens = secondarySkillDef.newKeywordTokens;
            secondaryDefSwitchSkillAlt = secondarySkillDef;

            ContentAddition.AddSkillDef(secondarySkillDef);

            GenericSkill newSkillSlot = skillLocator.gameObject.AddComponent<GenericSkill>();
            skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue(newSkillSlot, "_skillFamily", skillFamily);
            newSkillFamily = newSkillSlot.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondarySkillDef,
                viewableNode = new ViewablesCatalog.Node("DBZ_SUPEREXPLOSIVEWAVE_NAME", false, null)
            };
            ContentAddition.AddSkillFamily(newSkillFamily);

            // AddComponent adds a new SkillSwitchBehaviour on each call; the orange form calls
            // this method once.
            SkillSwitchBehaviour skillSwitchBehaviour = skillLocator.gameObject.AddComponent<SkillSwitchBehaviour>();
            skillSwitchBehaviour.secondarySkillDefList = new List<SkillDef>() { secondaryDefSwitchSkill, secondaryDefSwitchSkillAlt };
        }

        /// <summary>
        /// Builds the Awakening form's secondary: an Evil Explosion def from DBZUtils on the Slide
        /// machine. It then uses the base body's Energy Wave Combo, through AddAltSecondary, as the
        /// switch partner.
        /// </summary>
        private static void AddEvilExplosion(SkillLocator skillLocator)
        {
            SkillDef secondaryDefSwitchSkill = null, secondaryDefSwitchSkillAlt = null;

            DBZSkillDef secondarySkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            secondarySkillDef.activationStateMachineName = "Slide";
            secondarySkillDef.activationState = new SerializableEntityStateType(typeof(BulletEvilExplosionState));
            secondarySkillDef.baseMaxStock = 1;
            // A 5-second recharge, one second shorter than the other secondaries here.
            secondarySkillDef.baseRechargeInterval = 5;
            secondarySkillDef.beginSkillCooldownOnSkillEnd = true;
            secondarySkillDef.canceledFromSprinting = false;
            secondarySkillDef.fullRestockOnAssign = true;
            secondarySkillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            secondarySkillDef.isCombatSkill = true;
            secondarySkillDef.mustKeyPress = false;
            secondarySkillDef.cancelSprintingOnActivation = true;
            secondarySkillDef.rechargeStock = 1;
            secondarySkillDef.requiredStock = 1;
            secondarySkillDef.stockToConsume = 1;
            secondarySkillDef.icon = DBZUtils.Prefabs.evilExplosionIcon;
            secondarySkillDef.skillDescriptionToken = "DBZ_EVILEXPLOSION_DESCRIPTION";
            secondarySkillDef.skillName = "DBZ_EVILEXPLOSION_NAME";
            secondarySkillDef.skillNameToken = "DBZ_EVILEXPLOSION_NAME";
            secondarySkillDef.kiCost = 0.2f;
            secondarySkillDef.isAimBased = true;
            secondaryDefSwitchSkill = secondarySkillDef;

            ContentAddition.AddSkillDef(secondarySkillDef);

            skillLocator.secondary = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.secondary, "_skillFamily", skillFamily);
            SkillFamily newSkillFamily = skillLocator.secondary.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondarySkillDef,
                viewableNode = new ViewablesCatalog.Node("DBZ_EVILEXPLOSION_NAME", false, null)
            };
            ContentAddition.AddSkillFamily(newSkillFamily);

            // AddAltSecondary adds its own GenericSkill and registers the PICCOLO_M2ALT tokens
            // again; its def comes back through the out parameter.
            AddAltSecondary(skillLocator, out secondaryDefSwitchSkillAlt);

            SkillSwitchBehaviour skillSwitchBehaviour = skillLocator.gameObject.AddComponent<SkillSwitchBehaviour>();
            skillSwitchBehaviour.secondarySkillDefList = new List<SkillDef>() { secondaryDefSwitchSkill, secondaryDefSwitchSkillAlt };
        }

        /// <summary>
        /// Builds the Awakening form's only special, Light Grenade, in the locator's special slot.
        /// It has no switch partner and sets neither isSwitch nor keywordTokens.
        /// </summary>
        private static void AddLightGrenade(SkillLocator skillLocator)
        {
            DBZSkillDef specialSkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            specialSkillDef.activationStateMachineName = "NoMovement";
            specialSkillDef.activationState = new SerializableEntityStateType(typeof(LightGrenadeState));
            specialSkillDef.baseMaxStock = 1;
            specialSkillDef.baseRechargeInterval = 12;
            specialSkillDef.beginSkillCooldownOnSkillEnd = true;
            specialSkillDef.canceledFromSprinting = false;
            specialSkillDef.fullRestockOnAssign = true;
            specialSkillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            specialSkillDef.isCombatSkill = true;
            specialSkillDef.mustKeyPress = false;
            specialSkillDef.cancelSprintingOnActivation = true;
            specialSkillDef.rechargeStock = 1;
            specialSkillDef.requiredStock = 1;
            specialSkillDef.stockToConsume = 1;
            specialSkillDef.icon = DBZUtils.Prefabs.lightGrenadeIcon;
            specialSkillDef.skillDescriptionToken = "DBZ_LIGHTGRENADE_DESCRIPTION";
            specialSkillDef.skillName = "DBZ_LIGHTGRENADE_NAME";
            specialSkillDef.skillNameToken = "DBZ_LIGHTGRENADE_NAME";
            specialSkillDef.kiCost = 0.55f;

            ContentAddition.AddSkillDef(specialSkillDef);

            skillLocator.special = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.special, "_skillFamily", skillFamily);
            SkillFamily newSkillFamily = skillLocator.special.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = specialSkillDef,
                viewableNode = new ViewablesCatalog.Node("DBZ_LIGHTGRENADE_NAME", false, null)
            };
            ContentAddition.AddSkillFamily(newSkillFamily);
        }

        /// <summary>
        /// Fills the SkillLocator's passive entry in place. It creates no GenericSkill and
        /// registers no tokens of its own.
        /// </summary>
        private static void AddPassive(SkillLocator component)
        {
            component.passiveSkill.enabled = true;
            component.passiveSkill.skillNameToken = "PICCOLO_PASSIVE_NAME";
            component.passiveSkill.skillDescriptionToken = "PICCOLO_PASSIVE_DESCRIPTION";
            component.passiveSkill.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("passive");
        }

        /// <summary>
        /// Builds the Weapon-machine melee primary used by all three bodies. Each call creates and
        /// registers a new def and family, so three PICCOLO_M1 defs exist after Awake.
        /// </summary>
        private static void AddPrimary(SkillLocator skillLocator)
        {
            DBZSkillDef primarySkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            // The same token and text are added again on each call.
            LanguageAPI.Add("PICCOLO_M1", "Demon's Onslaught");
            primarySkillDef.activationStateMachineName = "Weapon";
            primarySkillDef.activationState = new SerializableEntityStateType(typeof(DBZMeleeSkillState));
            // With every stock field at 0, the skill never waits on a charge, and the 0 recharge
            // interval gives it no cooldown.
            primarySkillDef.baseMaxStock = 0;
            primarySkillDef.baseRechargeInterval = 0f;
            primarySkillDef.beginSkillCooldownOnSkillEnd = true;
            primarySkillDef.canceledFromSprinting = false;
            primarySkillDef.fullRestockOnAssign = true;
            primarySkillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            primarySkillDef.isCombatSkill = true;
            primarySkillDef.mustKeyPress = false;
            primarySkillDef.cancelSprintingOnActivation = true;
            primarySkillDef.rechargeStock = 0;
            primarySkillDef.requiredStock = 0;
            primarySkillDef.stockToConsume = 0;
            primarySkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("primary");
            primarySkillDef.skillDescriptionToken = "DBZ_MELEE_SKILL_DESCRIPTION";
            primarySkillDef.skillName = "PICCOLO_M1";
            primarySkillDef.skillNameToken = "PICCOLO_M1";
            ContentAddition.AddSkillDef(primarySkillDef);

            skillLocator.primary = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.primary, "_skillFamily", skillFamily);
            SkillFamily newSkillFamily = skillLocator.primary.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = primarySkillDef,
                viewableNode = new ViewablesCatalog.Node("PICCOLO_M1", false, null)
            };
            ContentAddition.AddSkillFamily(newSkillFamily);
        }

        /// <summary>
        /// Builds Namek Finger in the locator's secondary slot and returns its def through
        /// switchSkillDef for the base body's switch list.
        /// </summary>
        private static void AddSecondary(SkillLocator skillLocator, out SkillDef switchSkillDef)
        {
            DBZSkillDef secondarySkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            LanguageAPI.Add("PICCOLO_M2", "Namek Finger");
            LanguageAPI.Add("PICCOLO_M2_DESCRIPTION", "Stretch your arm forward to grab an enemy dealing <style=cIsDamage>250%</style> damage, pulling them to you and <style=cIsDamage>weakens</style>. <style=cKeywordName>Switch</style><style=cSub>");
            secondarySkillDef.activationStateMachineName = "NoMovement";
            secondarySkillDef.activationState = new SerializableEntityStateType(typeof(Secondary));
            secondarySkillDef.baseMaxStock = 1;
            secondarySkillDef.baseRechargeInterval = 6;
            secondarySkillDef.beginSkillCooldownOnSkillEnd = true;
            secondarySkillDef.canceledFromSprinting = false;
            secondarySkillDef.fullRestockOnAssign = false;
            secondarySkillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            secondarySkillDef.isCombatSkill = true;
            secondarySkillDef.mustKeyPress = false;
            secondarySkillDef.cancelSprintingOnActivation = true;
            secondarySkillDef.rechargeStock = 1;
            secondarySkillDef.requiredStock = 1;
            secondarySkillDef.stockToConsume = 1;
            secondarySkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("secondary");
            secondarySkillDef.skillDescriptionToken = "PICCOLO_M2_DESCRIPTION";
            secondarySkillDef.skillName = "PICCOLO_M2";
            secondarySkillDef.skillNameToken = "PICCOLO_M2";
            secondarySkillDef.kiCost = 0.2f;
            secondarySkillDef.isSwitch = true;
            secondarySkillDef.keywordTokens = secondarySkillDef.newKeywordTokens;
            switchSkillDef = secondarySkillDef;

            ContentAddition.AddSkillDef(secondarySkillDef);

            skillLocator.secondary = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.secondary, "_skillFamily", skillFamily);
            SkillFamily newSkillFamily = skillLocator.secondary.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondarySkillDef,
                viewableNode = new ViewablesCatalog.Node("PICCOLO_M2", false, null)
            };
            ContentAddition.AddSkillFamily(newSkillFamily);
        }

        /// <summary>
        /// Builds Energy Wave Combo in a new GenericSkill that is not assigned to the locator's
        /// secondary field. The named secondary slot therefore keeps the def its caller placed
        /// there first. The base body uses it directly; the Awakening form uses it through
        /// AddEvilExplosion.
        /// </summary>
        private static void AddAltSecondary(SkillLocator skillLocator, out SkillDef switchSkillDef)
        {
            DBZSkillDef secondarySkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            LanguageAPI.Add("PICCOLO_M2ALT", "Energy Wave Combo");
            LanguageAPI.Add("PICCOLO_M2ALT_DESCRIPTION", "Fire 6 Ki Blasts on a targetted enemy for <style=cIsDamage>200%</style> damage each. <style=cKeywordName>Switch</style><style=cSub>");
            // It runs on the Slide machine, unlike Namek Finger, which uses NoMovement.
            secondarySkillDef.activationStateMachineName = "Slide";
            secondarySkillDef.activationState = new SerializableEntityStateType(typeof(SecondaryAlt));
            secondarySkillDef.baseMaxStock = 1;
            secondarySkillDef.baseRechargeInterval = 6;
            secondarySkillDef.beginSkillCooldownOnSkillEnd = true;
            secondarySkillDef.canceledFromSprinting = false;
            secondarySkillDef.fullRestockOnAssign = true;
            secondarySkillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            secondarySkillDef.isCombatSkill = true;
            secondarySkillDef.mustKeyPress = false;
            secondarySkillDef.cancelSprintingOnActivation = true;
            secondarySkillDef.rechargeStock = 1;
            secondarySkillDef.requiredStock = 1;
            secondarySkillDef.stockToConsume = 1;
            secondarySkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("secondaryalt");
            secondarySkillDef.skillDescriptionToken = "PICCOLO_M2ALT_DESCRIPTION";
            secondarySkillDef.skillName = "PICCOLO_M2ALT";
            secondarySkillDef.skillNameToken = "PICCOLO_M2ALT";
            secondarySkillDef.kiCost = 0.2f;
            secondarySkillDef.isSwitch = true;
            secondarySkillDef.keywordTokens = secondarySkillDef.newKeywordTokens;
            switchSkillDef = secondarySkillDef;

            ContentAddition.AddSkillDef(secondarySkillDef);

            GenericSkill newSkillSlot = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(newSkillSlot, "_skillFamily", skillFamily);
            SkillFamily newSkillFamily = newSkillSlot.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondarySkillDef,
                viewableNode = new ViewablesCatalog.Node("PICCOLO_M2ALT", false, null)
            };
            ContentAddition.AddSkillFamily(newSkillFamily);
        }

        /// <summary>
        /// Builds the ki-charge utility used by all three bodies. It needs no stock and has no
        /// cooldown.
        /// </summary>
        private static void AddUtility(SkillLocator skillLocator)
        {
            DBZSkillDef utilSkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            utilSkillDef.activationStateMachineName = "NoMovement";
            utilSkillDef.activationState = new SerializableEntityStateType(typeof(BaseKiState));
            utilSkillDef.baseMaxStock = 0;
            utilSkillDef.baseRechargeInterval = 0f;
            utilSkillDef.beginSkillCooldownOnSkillEnd = true;
            utilSkillDef.canceledFromSprinting = false;
            utilSkillDef.fullRestockOnAssign = true;
            utilSkillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            utilSkillDef.isCombatSkill = true;
            utilSkillDef.mustKeyPress = false;
            utilSkillDef.cancelSprintingOnActivation = true;
            utilSkillDef.rechargeStock = 0;
            utilSkillDef.requiredStock = 0;
            utilSkillDef.stockToConsume = 0;
            utilSkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("utility");
            utilSkillDef.skillDescriptionToken = "DBZ_KICHARGE_DESCRIPTION";
            utilSkillDef.skillName = "DBZ_KICHARGE_NAME";
            utilSkillDef.skillNameToken = "DBZ_KICHARGE_NAME";
            // isKiCharge marks this def as the ki-charge skill; it is the only def here that sets
            // it.
            utilSkillDef.isKiCharge = true;

            ContentAddition.AddSkillDef(utilSkillDef);

            skillLocator.utility = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.utility, "_skillFamily", skillFamily);
            SkillFamily newSkillFamily = skillLocator.utility.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = utilSkillDef,
                viewableNode = new ViewablesCatalog.Node("DBZ_KICHARGE_NAME", false, null)
            };
            ContentAddition.AddSkillFamily(newSkillFamily);
        }

        /// <summary>
        /// Builds Special Beam Cannon in the locator's special slot and returns its def through
        /// switchSkillDef for the base body's switch list.
        /// </summary>
        private static void AddSpecial(SkillLocator skillLocator, out SkillDef switchSkillDef)
        {
            DBZSkillDef specialSkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            LanguageAPI.Add("PICCOLO_SPEC", "Special Beam Cannon");
            LanguageAPI.Add("PICCOLO_SPEC_DESCRIPTION", "Charge a powerful energy beam that deals <style=cIsDamage>80%</style> damage per hit for up to <style=cIsUtility>3s</style>. Charge time increases damage up to <style=cIsDamage>240%</style>.");
            specialSkillDef.activationStateMachineName = "NoMovement";
            specialSkillDef.activationState = new SerializableEntityStateType(typeof(Special));
            specialSkillDef.baseMaxStock = 1;
            specialSkillDef.baseRechargeInterval = 12;
            specialSkillDef.beginSkillCooldownOnSkillEnd = true;
            specialSkillDef.canceledFromSprinting = false;
            specialSkillDef.fullRestockOnAssign = true;
            specialSkillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            specialSkillDef.isCombatSkill = true;
            specialSkillDef.mustKeyPress = false;
            specialSkillDef.cancelSprintingOnActivation = true;
            specialSkillDef.rechargeStock = 1;
            specialSkillDef.requiredStock = 1;
            specialSkillDef.stockToConsume = 1;
            specialSkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("special");
            specialSkillDef.skillDescriptionToken = "PICCOLO_SPEC_DESCRIPTION";
            specialSkillDef.skillName = "PICCOLO_SPEC";
            specialSkillDef.skillNameToken = "PICCOLO_SPEC";
            specialSkillDef.kiCost = 0.55f;
            specialSkillDef.isSwitch = true;
            specialSkillDef.keywordTokens = specialSkillDef.newKeywordTokens;
            switchSkillDef = specialSkillDef;

            ContentAddition.AddSkillDef(specialSkillDef);

            skillLocator.special = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(skillLocator.special, "_skillFamily", skillFamily);
            SkillFamily newSkillFamily = skillLocator.special.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = specialSkillDef,
                viewableNode = new ViewablesCatalog.Node("PICCOLO_SPEC", false, null)
            };
            ContentAddition.AddSkillFamily(newSkillFamily);
        }

        /// <summary>
        /// Builds Hellzone Grenade in an extra GenericSkill as the base body's special switch
        /// partner, and returns its def through switchSkillDef.
        /// </summary>
        private static void AddAltSpecial(SkillLocator skillLocator, out SkillDef switchSkillDef)
        {
            DBZSkillDef specialSkillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            LanguageAPI.Add("PICCOLO_ALTSPEC", "Hellzone Grenade");
            LanguageAPI.Add("PICCOLO_ALTSPEC_DESCRIPTION", "Fire 8 Ki Blasts on a targetted enemy for <style=cIsDamage>650%</style> damage each, after a short charge time, unleash them all upon your enemy.");
            specialSkillDef.activationStateMachineName = "NoMovement";
            specialSkillDef.activationState = new SerializableEntityStateType(typeof(BaseSpecialAlt));
            specialSkillDef.baseMaxStock = 1;
            specialSkillDef.baseRechargeInterval = 12;
            specialSkillDef.beginSkillCooldownOnSkillEnd = true;
            specialSkillDef.canceledFromSprinting = false;
            specialSkillDef.fullRestockOnAssign = true;
            specialSkillDef.interruptPriority = EntityStates.InterruptPriority.Any;
            specialSkillDef.isCombatSkill = true;
            specialSkillDef.mustKeyPress = false;
            specialSkillDef.cancelSprintingOnActivation = true;
            specialSkillDef.rechargeStock = 1;
            specialSkillDef.requiredStock = 1;
            specialSkillDef.stockToConsume = 1;
            specialSkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("specialalt");
            specialSkillDef.skillDescriptionToken = "PICCOLO_ALTSPEC_DESCRIPTION";
            specialSkillDef.skillName = "PICCOLO_ALTSPEC";
            specialSkillDef.skillNameToken = "PICCOLO_ALTSPEC";
            specialSkillDef.kiCost = 0.55f;
            specialSkillDef.isAimBased = true;
            specialSkillDef.isSwitch = true;
            specialSkillDef.keywordTokens = specialSkillDef.newKeywordTokens;
            switchSkillDef = specialSkillDef;

            ContentAddition.AddSkillDef(specialSkillDef);

            GenericSkill newSkillSlot = skillLocator.gameObject.AddComponent<GenericSkill>();
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue<SkillFamily>(newSkillSlot, "_skillFamily", skillFamily);
            SkillFamily newSkillFamily = newSkillSlot.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = specialSkillDef,
                viewableNode = new ViewablesCatalog.Node("PICCOLO_ALTSPEC", false, null)
            };
            ContentAddition.AddSkillFamily(newSkillFamily);
        }
    }
}
