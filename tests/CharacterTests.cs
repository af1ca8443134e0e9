/*
 * Exercises characters, doors, bots and chase music in two ways. In whole-program runs, Play feeds
 * the console host a mix of script lines and Action steps, and the test then inspects the live
 * level, the HUD labels and the printed output. In direct runs, Play<T> spawns characters into a
 * private list, and Run advances them frame by frame while rebuilding a shared-data array after
 * each frame. Both kinds read CEventLog.History, which the constructor clears along with the
 * static engine state, so every count is per test. The "Host" collection keeps these tests from
 * running in parallel with the other tests that share that static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Dungeons;
using Engine;
using Engine.Audio;
using Engine.Audio.API;
using Engine.Games.Action;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input.API;
using Engine.Instrumentation;
using Engine.Persistence;
using Xunit;

namespace Tests
{
    /// <summary>The play jobs of characters and the rules of doors, bots, chase music and the player.</summary>
    [Collection("Host")]
    public class CharacterTests : IDisposable
    {
        /// <summary>
        /// One frame at 30 frames per second. Both Run helpers step seconds * 30 times, so Run(6)
        /// is 180 frames and the 150 Update calls below make five seconds.
        /// </summary>
        private static readonly TTime Frame = TTime.FromSeconds(1 / 30f);
        /// <summary>
        /// Params hands this same array to every character as SharedData, which is how a bot sees
        /// the player's position and death. Share rebuilds it from mCharacters.
        /// </summary>
        private readonly CArray<TSharedCharacterData> mShared = new CArray<TSharedCharacterData>();
        private readonly List<CCharacter> mCharacters = new List<CCharacter>();

        public CharacterTests()
        {
            // Registers the game's assembly so that class names in the loaded data resolve to
            // Dungeons types as well as engine ones. Add skips an assembly it already holds, so
            // every test can call it.
            CReflectionHelper.Add(typeof(CDoor).Assembly);
            CDataStore.Load("GameParamsXbox", "ActionGameParams");
            // These resets clear the static state that earlier tests in the same process left in
            // those classes, the profile and the log.
            CDatabase.Reset();
            CCharacter.Reset();
            Engine.Logic.API.World.Reset();
            SoundPlayer.Reset();
            ControllerManager.Profile = null;
            CEventLog.History.Clear();
        }

        /// <summary>Drops the event lines of the rule tests, so a later run of the host does not print them.</summary>
        public void Dispose()
        {
            // Output is swapped out before Flush, so whatever the log still buffers is written
            // nowhere.
            CEventLog.Output = TextWriter.Null;
            CEventLog.Flush();
        }

        /// <summary>
        /// Matches whole log lines exactly, not substrings.
        /// </summary>
        private static int Count(string line) => CEventLog.History.Count(l => l == line);

        /// <summary>
        /// The player and a bot differ only in BotParams: a bot gets a claws attack at distance 1.5
        /// worth 50 XP, and the player gets null. The level properties set the bot view and hide
        /// distances to 10 and 20, which the hide test exceeds by moving the player to z = -40.
        /// </summary>
        private CCharacterParams Params(string template, int difficulty, bool bot) => new CCharacterParams
        {
            Template = CCharacterTemplate.Find(template),
            LevelDifficulty = difficulty,
            SharedData = mShared,
            CustomLevelProperties = new CPropertyParser(XElement.Parse("<P BotViewDistance='10' BotHideDistance='20'/>")),
            BotParams = bot ? new CBotParams(XElement.Parse("<Bot Weapons='Claws' AttackDistance='1.5'><Properties XP='50'/></Bot>")) : null,
        };

        /// <summary>Spawns a character and starts it playing, as a level does.</summary>
        private T Play<T>(T character, float z) where T : CCharacter
        {
            // Ids follow spawn order from 1, so in the direct tests the player is 1 and the bot is
            // 2, and OnBulletImpact passes player.Id as the shooter.
            character.Id = mCharacters.Count + 1;
            mCharacters.Add(character);
            // Characters start on the Z axis facing the origin: one at z = 8 faces -Z toward a
            // player at 0, and one at z = 0 faces +Z.
            character.Spawn(new TVector3(0, 0, z), new TVector3(0, 0, z > 0 ? -1 : 1));
            character.Restart();
            character.ChangeState(1);
            // Shares at once, so a character spawned next, or the first Update, already sees this
            // one.
            Share();
            return character;
        }

        private void Share()
        {
            mShared.Clear();
            foreach (CCharacter c in mCharacters)
                mShared.Add(new TSharedCharacterData { mEntityId = c.Id, mIsLocal = c is CLocalCharacter, mIsDead = c.FullDamage, mPosition = c.Position });
        }

        private void Run(float seconds)
        {
            for (int i = 0; i < seconds * 30; i++)
            {
                // Every character updates against the previous frame's shared data before Share
                // refreshes it; the chase music and the sound player then advance by the same
                // frame.
                mCharacters.ForEach(c => c.Update(Frame));
                Share();
                CChaseMusicPlayer.Singleton.Update(Frame);
                SoundPlayer.Update(Frame);
            }
        }

        /// <summary>
        /// Advances one trigger on its own, with no characters or level, for the door and gate
        /// rules.
        /// </summary>
        private static void Run(CTrigger trigger, float seconds)
        {
            for (int i = 0; i < seconds * 30; i++)
                trigger.Update(Frame);
        }

        /// <summary>The demo's first level on Easy, from the main menu to playing; the second one carries the crossbow.</summary>
        private static readonly object[] Start = { "press DemoLevel", "press Easy", "press StartMatch", "wait 1" };
        /// <summary>
        /// The unlock runs after Easy is pressed and before the spin, so the spin picks the now
        /// unlocked crossbow; a locked pick made without gold reverts when the match starts.
        /// </summary>
        private static readonly object[] StartWithCrossbow =
        {
            "press DemoLevel", "press Easy", Do(() => Profile.UnlockRangedWeapon("Crossbow")),
            "spin RangedWeapon +1", "press StartMatch", "wait 1",
        };

        private static CProfileData Profile => ControllerManager.GetProfileData<CProfileData>(0);

        /// <summary>
        /// Runs the program on script lines after the start screen; an Action among the steps runs as test code (moving a
        /// character, say) before the next line is read; arrays of steps are flattened.
        /// </summary>
        private static string Play(params object[] steps)
        {
            StepReader reader = new StepReader(steps);
            return Host.Run("accept\n", hookLine: 0, hook: () => Console.SetIn(reader));
        }

        private class StepReader : TextReader
        {
            private readonly Queue<object> mSteps;

            public StepReader(object[] steps)
            {
                mSteps = new Queue<object>(Flat(steps));
            }

            /// <summary>
            /// Recurses, so an array of arrays, such as the repeated key steps, becomes one flat
            /// run of strings and actions.
            /// </summary>
            private static IEnumerable<object> Flat(object step) => step is object[] steps ? steps.SelectMany(Flat) : new[] { step };

            public override string ReadLine()
            {
                // Runs every queued action up to the next string. Actions after the last string
                // run on the read that then returns null and ends the input. A step that is
                // neither an Action nor a string fails the cast below.
                while (mSteps.Count > 0 && mSteps.Peek() is Action)
                    ((Action)mSteps.Dequeue())();
                return mSteps.Count > 0 ? (string)mSteps.Dequeue() : null;
            }
        }

        /// <summary>The running level of the demo mode, its player, bots and triggers.</summary>
        private static CLevel Level => ((Engine.Games.Action.CGameMode)LayerManager.GetLayer("DemoGameMode")).Level;
        private static CLocalCharacter Player => (CLocalCharacter)Level.GetLocalCharacter(0);
        private static CBotCharacter[] Bots => Level.Characters.OfType<CBotCharacter>().ToArray();
        /// <summary>
        /// Triggers sharing one id. The tests use 1 for the door, 2 for the gate, 3 for ammo, 4 for
        /// health, 5 for gold and 6 for keys.
        /// </summary>
        private static CTrigger[] Triggers(int id) => Level.Triggers.Where(t => t.Id == id).ToArray();
        /// <summary>
        /// Trim drops padding, so values compare as bare numbers such as "62".
        /// </summary>
        private static string Hud(string label) => ((CLabel)Host.Window("PlayerDisplay", label)).Text.ToString().Trim();

        /// <summary>A step of test code.</summary>
        private static object Do(Action action) => action;

        /// <summary>Moves the player to a point, as walking there would.</summary>
        private static object MoveTo(Func<TVector3> point) => Do(() => Player.Position = point());

        [Fact]
        public void WalkRunStrafeTurnChangeCameraSwapWeaponsAttackAndHud()
        {
            // mark adds the player's position each time it runs, so at[0] to at[4] bracket the
            // walk, the pause, the strafe and the walk with the free camera.
            List<TVector3> at = new List<TVector3>();
            TVector3 forward = new TVector3();
            bool white = false, red = false;
            object mark = Do(() => at.Add(Player.Position));
            // forward is captured before any key is pressed, so the later checks measure the
            // strafe and the turn against the starting heading.
            string output = Play(StartWithCrossbow, Do(() => forward = Player.ForwardVector), mark,
                "key W 1", mark, "wait 0.5", mark, "key D 0.5", mark, "mouse 300 0",
                "key Tab", "key W 0.5", mark, "key Tab", "click", "wait 1",
                "key PageUp", "wait 1", Do(() => white = Host.Window("PlayerDisplay", "WhiteCrosshair").Visible),
                Do(() =>
                {
                    // Parking every bot far off keeps them out of the walk; Bots[1] then stands 6
                    // units ahead as the target for the red crosshair and the crossbow shot.
                    Bots.ToList().ForEach(b => b.Position = new TVector3(-100, 0, -100));
                    Bots[1].Position = Player.Position + Player.ForwardVector * 6;
                }),
                "wait 0.2", Do(() => red = Host.Window("PlayerDisplay", "RedCrosshair").Visible),
                "pad RightTrigger", "wait 1.5");
            // One second of W covers 3.5 to 4.3 units, and at[2] equals at[1], so the player does
            // not drift while idle.
            Assert.InRange((at[1] - at[0]).Length, 3.5f, 4.3f);
            Assert.Equal(at[1], at[2]);
            TVector3 strafe = at[3] - at[2];
            Assert.InRange(strafe.Length, 0.8f, 1.1f);
            // A dot product near zero on X and Z means the strafe runs sideways to the starting
            // heading. The next line makes the same check for the heading after the 300-pixel
            // mouse move.
            Assert.InRange(strafe.X * forward.X + strafe.Z * forward.Z, -0.01f, 0.01f);
            Assert.InRange(Player.ForwardVector.X * forward.X + Player.ForwardVector.Z * forward.Z, -0.01f, 0.01f);
            Assert.Contains("* camera Free", output);
            // While the camera is free, W does not move the player.
            Assert.Equal(at[3], at[4]);
            Assert.Contains("* sound HatchetSwing", output);
            Assert.Equal(2, Regex.Matches(output, "sound WeaponSwapIn").Count);
            Assert.True(white && red);
            Assert.Contains("* sound CrossbowShot", output);
            Assert.Equal("8", Hud("Ammo"));
            // The shot kills Bots[1]; its 50 XP plus a quarter on Easy is 62.5, and the HUD shows
            // 62.
            Assert.True(Bots[1].IsDead);
            Assert.Equal("62", Hud("XP"));
            Assert.Equal("100", Hud("Health"));
            Assert.Equal("0/" + Triggers(6).Length, Hud("Items"));
            Assert.Equal("0:06", Hud("Time"));
            // The flashlight radius and the scene light's position, 0.3 to 0.5 units from the
            // camera, check that the light belongs to the player camera.
            CPlayerCamera camera = Player.SubEntities.OfType<CPlayerCamera>().Single();
            Assert.Equal(6, camera.FlashLightRadius);
            TVector3 flashLight = Engine.Graphics.API.SceneManager.GetLight("FlashLight").Transform.Translation;
            Assert.InRange((flashLight - camera.Camera.Position).Length, 0.3f, 0.5f);
        }

        [Fact]
        public void KeysOpenTheGateDoorsOpenOncePickupsAddAndDisappear()
        {
            CTrigger gate = null, door = null;
            TVector3 front = new TVector3(), behind = new TVector3();
            List<string> items = new List<string>();
            int health = 0, gold = 0, clips = 0;
            // Each nextKey step jumps to the first key still enabled. Once every key is taken and
            // disabled, it falls back to the gate, so the nine repeats must cover every key for
            // the last items check to pass.
            object nextKey = MoveTo(() => (Triggers(6).FirstOrDefault(t => t.Enabled) ?? gate).Position);
            string output = Play(StartWithCrossbow,
                Do(() =>
                {
                    gate = Triggers(2)[0];
                    door = Triggers(1)[0];
                    // front is 1.5 units from the gate along the first axis direction that
                    // SphereInFront accepts. behind mirrors it through the gate as 2 * gate -
                    // front; for example, a gate at (4,0,0) and front at (5.5,0,0) give (2.5,0,0).
                    TVector3[] around = { new TVector3(1.5f, 0, 0), new TVector3(-1.5f, 0, 0), new TVector3(0, 0, 1.5f), new TVector3(0, 0, -1.5f) };
                    front = gate.Position + around.First(d => gate.SphereInFront(gate.Position + d, 0.1f));
                    behind = gate.Position + gate.Position - front;
                    Bots.ToList().ForEach(b => b.Position = new TVector3(-100, 0, -100));
                }),
                MoveTo(() => front), "wait 1",
                Enumerable.Repeat(new object[] { nextKey, "wait 0.1", Do(() => items.Add(Hud("Items"))) }, 9).ToArray(),
                MoveTo(() => front), "wait 4",
                MoveTo(() => behind), "wait 3",
                MoveTo(() => door.Position), "wait 3",
                MoveTo(() => door.Position), "wait 1",
                Do(() =>
                {
                    // The player takes 30 damage so the health pickup has room to heal. The pickup
                    // amounts are read here, before they are taken, to predict the HUD values.
                    Player.IncreaseDamage(30, false);
                    health = Triggers(4)[0].ItemAmount;
                    gold = Triggers(5)[0].ItemAmount;
                    clips = Triggers(3)[0].ItemAmount;
                }),
                MoveTo(() => Triggers(4)[0].Position), "wait 0.1",
                MoveTo(() => Triggers(5)[0].Position), "wait 0.1",
                "key PageUp", "wait 1", MoveTo(() => Triggers(3)[0].Position), "wait 0.1");
            int keys = Triggers(6).Length;
            // Splitting on the prompt gives a leading segment and then one per command. Segment 7
            // is therefore the first wait in front of the gate while keys are missing, 17 is the
            // wait 4 there after all the keys, and 18 is the wait 3 behind the gate. Adding a
            // string step shifts these indexes.
            string[] commands = output.Split("\n> ");
            Assert.Contains("You need to find the " + keys + " keys.", commands[7]);
            Assert.Equal("1/" + keys, items[0]);
            Assert.Equal(keys + "/" + keys, items.Last());
            Assert.Contains("* sound GateOpen", commands[17]);
            Assert.Contains("* sound GateClose", commands[18]);
            // The gate model is back at its base height after closing, while the door stays raised
            // more than 2 units.
            Assert.InRange(gate.Model.Translation.Y - gate.Position.Y, -0.1f, 0.1f);
            // Standing on the door a second time plays no second DoorOpen.
            Assert.Single(Regex.Matches(output, "sound DoorOpen"));
            Assert.True(door.Model.Translation.Y > door.Position.Y + 2);
            Assert.Equal((100 - 30 + health).ToString(), Hud("Health"));
            // Gold gains a quarter on Easy with integer division; for example, a 70 pickup shows
            // 70 * 5 / 4 = 87.
            Assert.Equal((gold * 5 / 4).ToString(), Hud("Gold"));
            // The crossbow holds 10 rounds before the ammo pickup adds its amount.
            Assert.Equal((10 + clips).ToString(), Hud("Ammo"));
            // The keys plus the health, gold and ammo pickups each play PickItem once and end
            // hidden and disabled.
            Assert.Equal(keys + 3, Regex.Matches(output, "sound PickItem").Count);
            Assert.Equal(keys + 3, Level.Triggers.Count(t => t.Hidden && !t.Enabled));
        }

        [Fact]
        public void BotsWakeNearChaseAttackDieAndHideAgainFarAway()
        {
            bool allHidden = false, hiddenAgain = false;
            int awake = 0, damage = 0;
            string output = Play(Start,
                Do(() => Bots.ToList().ForEach(b => b.Position = new TVector3(-100, 0, -100))), "wait 12",
                Do(() =>
                {
                    allHidden = Bots.All(b => b.IsHidden);
                    // Bots 0 and 2 stand 11 units ahead of and behind the player on Z, and bot 1
                    // stands 11 units off on X. Two of them wake, in line with the at-most-two
                    // rule of the level tests.
                    for (int i = 0; i < Bots.Length; i++)
                        Bots[i].Position = Player.Position + new TVector3(i == 1 ? 11 : 0, 0, i == 1 ? 0 : 11 - 11 * i);
                }),
                "wait 0.1", Do(() => awake = Bots.Count(b => !b.IsHidden)),
                Do(() => Bots[1].Position = new TVector3(-100, 0, -100)),
                "wait 1", Do(() => hiddenAgain = Bots[1].IsHidden),
                Do(() => Bots[2].Position = Player.Position + Player.ForwardVector * 5),
                "wait 4", Do(() => damage = Player.Damage),
                "click", "wait 0.6", "click", "wait 0.6", "click", "wait 2");
            Assert.True(allHidden);
            Assert.Equal(2, awake);
            Assert.True(hiddenAgain);
            Assert.True(damage > 0);
            Assert.Contains("* sound ChaseMusic", output);
            Assert.Contains("* music fade out", output);
            Assert.Contains("* open PlayerBlood", output);
            Assert.Contains("* rumble", output);
            Assert.Contains("* sound BotHurt", output);
            Assert.True(Bots[2].IsDead);
            Assert.Contains("* sound BotFall", output);
            Assert.Equal("62", Hud("XP"));
            // The fade-in must appear after the first click, when the last chaser dies.
            Assert.Contains("* music fade in", output.Substring(output.IndexOf("> click")));
            Assert.False(CChaseMusicPlayer.Singleton.IsPlaying);
        }

        [Fact]
        public void FullDamageEndsPlayTheCameraFallsAndTheLevelIsLost()
        {
            float eye = 0;
            Engine.Cameras.CFirstPersonCamera camera = null;
            string output = Play(Start,
                Do(() =>
                {
                    camera = Player.SubEntities.OfType<CPlayerCamera>().Single().Camera;
                    eye = camera.Position.Y;
                    Bots.ToList().ForEach(b => b.Position = new TVector3(-100, 0, -100));
                    Bots[1].Position = Player.Position + Player.ForwardVector * 5;
                    // MaxDamage - 1 leaves a single point, which bot 1, placed 5 units ahead,
                    // takes away.
                    Player.IncreaseDamage(Player.MaxDamage - 1, false);
                }),
                "wait 8");
            Assert.Contains("* level lost", output);
            Assert.True(Player.FullDamage && Player.IsFinished);
            Assert.Null(Player.ActiveWeapon);
            // When the player falls, the camera drops 0.85 to 0.95 units and its roll becomes 55.
            Assert.InRange(eye - camera.Position.Y, 0.85f, 0.95f);
            Assert.Equal(55, camera.Rotation.Roll);
            Assert.True(Host.IsOpen("LevelResults"));
        }

        [Fact]
        public void DoorOpensOnceAndGateClosesBehindThePlayer()
        {
            // The door and the gate face +Z.
            TMatrix facingSouth = TMatrix.CreateWorld(new TVector3(), new TVector3(0, 0, 1));
            CDoor door = (CDoor)CTrigger.Create("Door", 1, facingSouth);
            // The door opens from this direction and then disables itself, so it opens only once;
            // it stays visible.
            door.OnTrigger(new TVector3(0, 0, -1));
            Assert.False(door.Enabled);
            Assert.False(door.Hidden);
            Run(door, 4);
            Assert.InRange(door.Model.Translation.Y, 2.4f, 2.6f);
            Assert.Equal(1, Count("sound DoorOpen"));

            CDoor gate = (CDoor)CTrigger.Create("Gate", 2, facingSouth);
            // A trigger from -Z leaves the gate shut. One from +Z raises it to about 3 units
            // within 4 s, and a later -Z trigger lowers it again. Each sound plays once, and the
            // gate stays enabled for reuse.
            gate.OnTrigger(new TVector3(0, 0, -1));
            Run(gate, 1);
            Assert.Equal(0, gate.Model.Translation.Y);
            gate.OnTrigger(new TVector3(0, 0, 1));
            Run(gate, 4);
            Assert.InRange(gate.Model.Translation.Y, 2.9f, 3.1f);
            gate.OnTrigger(new TVector3(0, 0, -1));
            Run(gate, 3);
            Assert.InRange(gate.Model.Translation.Y, -0.1f, 0.1f);
            Assert.Equal(1, Count("sound GateOpen"));
            Assert.Equal(1, Count("sound GateClose"));
            Assert.True(gate.Enabled);
        }

        [Fact]
        public void BotWakesChasesAttacksThenLosesThePlayerAndHides()
        {
            CChaseMusicPlayer music = new CChaseMusicPlayer();
            CLocalCharacter player = Play(new CLocalCharacter(Params("Player", 1, false)), 0);
            CBotCharacter bot = Play(new CBotCharacter(Params("Skeleton", 1, true)), 8);
            Assert.True(bot.IsHidden);
            Assert.False(bot.Visible);
            // Here the bot wakes only through Awake. The direction points from the bot at z = 8
            // toward the player.
            bot.Awake(new TVector3(0, 0, -1));
            Assert.True(bot.Visible && !bot.IsHidden);
            Run(0.2f);
            Assert.True(music.IsPlaying);
            Assert.Equal(1, Count("music fade out"));
            Run(6);
            // The bot closes from z = 8 to about the 1.5-unit attack distance in front of the
            // player.
            Assert.InRange(bot.Position.Z, 1.2f, 1.6f);
            Assert.True(player.Damage > 0 && player.Damage % 3 == 0);
            Assert.True(Count("sound PlayerImpact") > 0);

            // At z = -40 the player is about 41 units from the bot, beyond the hide distance of
            // 20, so the bot hides and the chase music stops.
            player.Position = new TVector3(0, 0, -40);
            Run(8);
            Assert.True(bot.IsHidden);
            Assert.False(music.IsPlaying);
            Assert.Equal(1, Count("music fade in"));
        }

        [Fact]
        public void BotReactsToHitsAndDiesGivingXpAQuarterMoreOnEasy()
        {
            new CChaseMusicPlayer();
            // Difficulty 0 matches the Easy of the scripted runs, which adds a quarter to the 50
            // XP.
            CLocalCharacter player = Play(new CLocalCharacter(Params("Player", 0, false)), 0);
            CBotCharacter bot = Play(new CBotCharacter(Params("Skeleton", 0, true)), 8);
            bot.Awake(new TVector3(0, 0, -1));
            Run(0.5f);
            // A 10-point hit plays the hurt animation, starts emitter 1 and plays BotHurt. A
            // second later the bot has left that animation and is still alive.
            bot.OnBulletImpact(bot.Position, 10, player.Id, 0);
            Assert.Equal(6, bot.MainAnimationId);
            Assert.Equal(1, bot.GetParticleEmitter(1).Rate);
            Assert.Equal(1, Count("sound BotHurt"));
            Run(1);
            Assert.NotEqual(6, bot.MainAnimationId);
            Assert.False(bot.IsDead);

            // 100 points finish the bot, and the fall animation and BotFall follow within 2 s.
            bot.OnBulletImpact(bot.Position, 100, player.Id, 0);
            Assert.True(bot.IsDead && bot.FullDamage);
            Run(2);
            Assert.Equal(7, bot.MainAnimationId);
            Assert.Equal(1, Count("sound BotFall"));
            // Hitting the dead bot again adds no XP or kill: 50 XP plus a quarter is 62.5, shown
            // as 62, with one kill.
            bot.OnBulletImpact(bot.Position, 100, player.Id, 0);
            Assert.Equal(62, player.GetPlayerResults(true).XP);
            Assert.Equal(1, player.GetPlayerResults(true).Kills);
        }

        [Fact]
        public void ChaseMusicFadesInWithTheFirstChaserAndOutAfterTheLast()
        {
            CChaseMusicPlayer music = new CChaseMusicPlayer();
            // The checks below treat the newest sound source, taken right after construction, as
            // the music's.
            CSource source = SoundPlayer.Sources.Last();
            // Fades count chasers by id. Two fade-ins play at full volume; the first fade-out
            // leaves one chaser and keeps playing, and the second ends the chase.
            music.FadeIn(1);
            music.FadeIn(2);
            Assert.False(source.IsStopped);
            Assert.Equal(1, source.Volume);
            music.FadeOut(1, true);
            Assert.True(music.IsPlaying);
            music.FadeOut(2, true);
            Assert.False(music.IsPlaying);
            // Over 60 frames, two seconds, the volume falls to about half. A new fade-in then
            // restores full volume within one second without logging ChaseMusic again.
            for (int i = 0; i < 60; i++)
                music.Update(Frame);
            Assert.InRange(source.Volume, 0.45f, 0.55f);
            music.FadeIn(3);
            for (int i = 0; i < 30; i++)
                music.Update(Frame);
            Assert.True(source.Volume >= 1);
            // Fading out with false runs the volume down to a stop within 150 frames, five
            // seconds.
            music.FadeOut(3, false);
            for (int i = 0; i < 150; i++)
                music.Update(Frame);
            Assert.True(source.IsStopped);
            Assert.Equal(1, Count("sound ChaseMusic"));
            Assert.Equal(1, Count("music fade in"));
        }

        [Fact]
        public void PlayerDamageFollowsEnduranceAndScoreCountsKillsTimeAndHealth()
        {
            CProfileData profile = new CProfileData("Tester");
            // A new profile starts with endurance 1, as the profile save test shows, so this makes
            // 10, and the 20-point hit below counts as 10 damage.
            profile.AddEndurance(9);
            ControllerManager.Profile = profile;
            CLocalCharacter player = Play(new CLocalCharacter(Params("Player", 0, false)), 0);
            player.OnBulletImpact(new TVector3(), 20, 0, 0);
            Assert.Equal(10, player.Damage);

            CTrigger health = CTrigger.Create("Health", 1, new TMatrix(new TVector3()));
            health.ItemAmount = 4;
            // The 4-point health pickup lowers the damage from 10 to 6. The 10 gold then becomes
            // 12 with a quarter more at difficulty 0 (10 * 5 / 4).
            player.OnTrigger(health);
            Assert.Equal(6, player.Damage);
            CTrigger gold = CTrigger.Create("Gold", 2, new TMatrix(new TVector3()));
            gold.ItemAmount = 10;
            player.OnTrigger(gold);
            Assert.Equal(12, profile.Gold);
            Assert.True(gold.Hidden && !gold.Enabled);
            Assert.Equal(2, Count("sound PickItem"));

            Run(1.5f);
            // A dead entry for id 9, which no spawned character has, is added after the run and
            // before the results are read. The results with true must reach the expected total,
            // while those with false stay at 100.
            mShared.Add(new TSharedCharacterData { mEntityId = 9, mIsDead = true });
            Assert.Equal(100 + 179 * 20 + 94 * 10, player.GetPlayerResults(true).Score);
            Assert.Equal(100, player.GetPlayerResults(false).Score);
        }
    }
}
