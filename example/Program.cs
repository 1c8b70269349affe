// The host's part: loads the plug-in as the BepInEx mod loader does, prints what it registered,
// then plays it from standard input, one command a line. It stands for the mod loader, the
// player's keys, the animation clips and the clock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using DBZUtils;
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The plug-in's host. Main loads the plug-in and prints every survivor it registered, then
    /// runs one command per stdin line against `body`, the survivor being played. Show reads back
    /// what the other commands left: spawned enemies, fired projectiles and posted sounds.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Holds the enemies spawned by "enemy" commands. Show drops any that Unity's bool
        /// conversion of the object reports as destroyed.
        /// </summary>
        private static readonly List<CharacterBody> enemies = new List<CharacterBody>();
        /// <summary>
        /// Counts the posted sound events already printed, so each "show" lists only the sounds
        /// posted since the previous one.
        /// </summary>
        private static int soundsShown;

        public static void Main()
        {
            // The invariant culture makes float.Parse read the "enemy" and "wait" arguments with
            // '.' as the decimal mark, and makes printed numbers use it too, whatever the
            // machine's locale.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // LoadPlugin resolves this relative path against the working directory, so the config
            // files land under ./BepInEx/config.
            LoadPlugin(Path.Combine("BepInEx", "config"));
            foreach (SurvivorDef survivor in ContentAddition.survivorDefs)
            {
                PrintSurvivor(survivor);
            }
            // The first survivor played is the one whose cachedName is "Piccolo". Body's First
            // throws InvalidOperationException if no such survivor was registered, and so does
            // "play" with an unknown name.
            CharacterBody body = Body("Piccolo");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries keeps runs of spaces from making empty words. A blank line
                // gives zero words and is skipped.
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                // `rest` is everything after the command word, with inner spaces kept. For
                // example, "  use  X Y " gives words[0] "use" and rest "X Y".
                string rest = line.Trim().Substring(words[0].Length).Trim();
                switch (words[0])
                {
                    case "play":
                        body = Body(rest);
                        break;
                    case "enemy":
                        InputBankTest aim = body.GetComponent<InputBankTest>();
                        // Places the enemy the given distance along the current body's aim ray.
                        // "boss" or "rigid" anywhere on the line sets those flags. For example,
                        // "enemy 10 boss" puts a boss 10 units ahead of aimOrigin. A missing
                        // distance throws IndexOutOfRangeException.
                        enemies.Add(DummyEnemy.Spawn(aim.aimOrigin + aim.aimDirection * float.Parse(words[1]), words.Contains("boss"), words.Contains("rigid")));
                        break;
                    case "use":
                        // Use returns ExecuteIfReady's result. The key Use pressed stays held
                        // whether the skill was used or refused.
                        Console.WriteLine(Use(body, rest) ? "used " + rest : "refused " + rest);
                        break;
                    case "release":
                        // Only the special key (skill4) has a release command. Keys that Use
                        // pressed for the other slots stay pushed.
                        body.GetComponent<InputBankTest>().skill4.PushState(false);
                        break;
                    case "event":
                        RaiseEvent(body, words);
                        break;
                    case "wait":
                        // The number of seconds is parsed with the invariant culture set at the
                        // start of Main.
                        PlayerLoop.Run(float.Parse(words[1]));
                        break;
                    case "show":
                        Show(body);
                        break;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        break;
                }
            }
        }

        /// <summary>Finds the plug-in class in the plug-in's assembly and adds it to a game object, so its Awake runs.</summary>
        public static void LoadPlugin(string configPath)
        {
            // Must come before AddComponent, because the plug-in's Awake builds config files
            // through Utils.CreateConfig, which reads Paths.ConfigPath.
            Paths.ConfigPath = Path.GetFullPath(configPath);
            // Takes the first type in the assembly named "Piccolo" that carries [BepInPlugin].
            // First throws if there is none.
            Type pluginType = Assembly.Load("Piccolo").GetTypes().First(type => type.GetCustomAttribute<BepInPlugin>() != null);
            new GameObject("BepInEx_Manager").AddComponent(pluginType);
        }

        private static CharacterBody Body(string survivorName)
        {
            // Matches the cachedName that SetupNewDBZSurvivor sets to the bare name, without the
            // "Body" suffix it gives the body object.
            return ContentAddition.survivorDefs.First(survivor => survivor.cachedName == survivorName).bodyPrefab.GetComponent<CharacterBody>();
        }

        private static void PrintSurvivor(SurvivorDef survivor)
        {
            CharacterBody body = survivor.bodyPrefab.GetComponent<CharacterBody>();
            // The catalog is keyed by the body's name token. For a survivor not added to
            // DBZSurvivorCatalog under that token, dbzDef is null and the config print throws
            // NullReferenceException.
            DBZSurvivorDef dbzDef = DBZSurvivorCatalog.GetDBZSurvivorDef(body.baseNameToken);
            Console.WriteLine($"{LanguageAPI.tokens[body.baseNameToken]}: body {body.name}, hidden {survivor.hidden}, sort position {survivor.desiredSortPosition}");
            // The config path prints relative to the working directory. A config made by
            // Utils.CreateConfig for a body named "PiccoloBody" prints as
            // BepInEx/config/PiccoloBody.cfg.
            Console.WriteLine($"  max health {body.baseMaxHealth}, damage {body.damage}, regen {body.baseRegen}, armor {body.baseArmor}, crit {body.crit}, config {Path.GetRelativePath(Directory.GetCurrentDirectory(), dbzDef.config.ConfigFilePath)}");
            SkillLocator locator = body.GetComponent<SkillLocator>();
            Console.WriteLine($"  passive: {locator.passiveSkill.skillNameToken}");
            foreach (GenericSkill skill in body.gameObject.GetComponents<GenericSkill>())
            {
                // Slots are compared to the locator's slots by reference. A GenericSkill in none
                // of the four slots prints as "extra".
                string slot = skill == locator.primary ? "primary" : skill == locator.secondary ? "secondary" : skill == locator.utility ? "utility" : skill == locator.special ? "special" : "extra";
                Console.WriteLine($"  {slot}: {skill.skillDef.skillNameToken} ({skill.skillDef.activationState.stateType.Name} on {skill.skillDef.activationStateMachineName})");
            }
            foreach (SkillSwitchBehaviour switches in body.gameObject.GetComponents<SkillSwitchBehaviour>())
            {
                // A SkillSwitchBehaviour may hold a secondary list, a special list or both. Null
                // lists are skipped, and each list prints on one line joined by " <-> ".
                foreach (List<SkillDef> pair in new[] { switches.secondarySkillDefList, switches.specialSkillDefList }.Where(pair => pair != null))
                {
                    Console.WriteLine($"  switch: {string.Join(" <-> ", pair.Select(def => def.skillNameToken))}");
                }
            }
        }

        /// <summary>Presses and holds the key of the slot that holds the skill, and runs the skill.</summary>
        private static bool Use(CharacterBody body, string token)
        {
            // Only the skill def currently in each slot is searched. A switch alternative can be
            // used only while it is assigned, and an unknown token makes First throw.
            GenericSkill skill = body.gameObject.GetComponents<GenericSkill>().First(slot => slot.skillDef.skillNameToken == token);
            SkillLocator locator = body.GetComponent<SkillLocator>();
            SkillSwitchBehaviour switches = body.GetComponent<SkillSwitchBehaviour>();
            InputBankTest input = body.GetComponent<InputBankTest>();
            // The checks run in order: special slot or special switch list presses skill4, then
            // secondary or secondary switch list presses skill2, then utility presses skill3, and
            // anything else presses skill1. A def in both switch lists therefore presses skill4.
            // `switches &&` uses Unity's bool conversion, so a body without the component skips
            // the list checks.
            if (skill == locator.special || switches && switches.specialSkillDefList != null && switches.specialSkillDefList.Contains(skill.skillDef))
            {
                input.skill4.PushState(true);
            }
            else if (skill == locator.secondary || switches && switches.secondarySkillDefList != null && switches.secondarySkillDefList.Contains(skill.skillDef))
            {
                input.skill2.PushState(true);
            }
            else if (skill == locator.utility)
            {
                input.skill3.PushState(true);
            }
            else
            {
                input.skill1.PushState(true);
            }
            return skill.ExecuteIfReady();
        }

        /// <summary>What the skill's animation clip would raise on the model's event handler.</summary>
        private static void RaiseEvent(CharacterBody body, string[] words)
        {
            // The handler sits on the model, not the body, so it is reached through the
            // ModelLocator's modelTransform.
            DBZSkillEventHandler handler = body.modelLocator.modelTransform.GetComponent<DBZSkillEventHandler>();
            // An unknown event name is ignored. "fire" needs a third word, the child name.
            // fireCount counts up rather than being set, so two fire events raise it by two.
            switch (words[1])
            {
                case "fire":
                    handler.childName = words[2];
                    handler.fireCount++;
                    break;
                case "charge":
                    handler.hellzoneCharge = true;
                    break;
                case "detonate":
                    handler.detonateHellzone = true;
                    break;
            }
        }

        private static void Show(CharacterBody body)
        {
            foreach (EntityStateMachine machine in body.gameObject.GetComponents<EntityStateMachine>())
            {
                // A machine that has no state prints an empty name.
                Console.WriteLine($"machine {machine.customName}: {machine.state?.GetType().Name}");
            }
            foreach (CharacterBody enemy in enemies.Where(enemy => enemy))
            {
                // Only the Weak buff is checked; any other buff still prints "no buffs".
                string buffs = enemy.GetBuffCount(RoR2Content.Buffs.Weak) > 0 ? "weak" : "no buffs";
                Console.WriteLine($"enemy: health {enemy.GetComponent<HealthComponent>().health}, {buffs}, stun {enemy.GetComponent<SetStateOnHurt>().stunDuration}, position {enemy.transform.position}");
            }
            // Projectiles without an owner are skipped, such as the templates built by Prefabs.
            foreach (ProjectileController projectile in UnityEngine.Object.FindObjectsOfType<ProjectileController>().Where(projectile => projectile.owner))
            {
                ProjectileTargetComponent target = projectile.GetComponent<ProjectileTargetComponent>();
                MissileController missile = projectile.GetComponent<MissileController>();
                ProjectileSteerTowardTarget steer = projectile.GetComponent<ProjectileSteerTowardTarget>();
                // A missing target or missing component prints "none" or "-" rather than throwing.
                Console.WriteLine($"projectile {projectile.name}: damage {projectile.GetComponent<ProjectileDamage>().damage}, target {(target && target.target ? target.target.name : "none")}, max velocity {(missile ? missile.maxVelocity.ToString() : "-")}, turn rate {(steer ? steer.rotationSpeed.ToString() : "-")}");
            }
            // Maps Wwise ids back to the field names of both Sounds classes. Every public field
            // must hold a uint for the cast. ToDictionary throws ArgumentException if two fields
            // share an id.
            Dictionary<uint, string> names = typeof(Piccolo.Sounds).GetFields().Concat(typeof(DBZUtils.Sounds).GetFields()).ToDictionary(field => (uint)field.GetValue(null), field => field.Name);
            // `posted` is lazy and is read in the next line, so it must be printed before
            // soundsShown moves to the new count. Ids with no name print as numbers.
            IEnumerable<uint> posted = AkSoundEngine.postedEvents.Skip(soundsShown).Select(posting => posting.Key);
            Console.WriteLine("sounds: " + string.Join(", ", posted.Select(id => names.TryGetValue(id, out string name) ? name : id.ToString())));
            soundsShown = AkSoundEngine.postedEvents.Count;
        }
    }
}
