/*
 * Tests the built module end to end against the stubs. The static constructor copies the module
 * into a temp folder, writes a Config.xml, loads the module and starts a campaign once, then
 * reaches the module's Config object by reflection. Most tests reset the settings with Settings,
 * build agents with Shooter, open a mission with Battle so the mission-started event reaches the
 * module's listeners, and then tick it, while Fired counts the missiles of each agent. Config,
 * Mission.Current and ScreenManager.MouseVisible are static and shared by every test.
 */
using System;
using System.IO;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Engine.Screens;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.GauntletUI;
using Xunit;

namespace AutoCrossbowTests
{
    // One class: no two tests change Config.Instance at once.
    public class ModuleTests
    {
        private static readonly dynamic Config;
        private static readonly int LoadedInterval;

        // Loads a copy of the built module once, as the game does, with Interval 12345 in its Config.xml.
        static ModuleTests()
        {
            // The built module is looked for four folders above the test binaries, and the copy
            // keeps the Config.xml written here out of the build.
            string built = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Modules/AutoCrossbow"));
            string folder = Path.Combine(Path.GetTempPath(), "AutoCrossbowTests");
            Directory.CreateDirectory(folder + "/bin/Win64_Shipping_Client");
            foreach (string file in new[] { "SubModule.xml", "bin/Win64_Shipping_Client/AutoCrossbowCore.dll", "bin/Win64_Shipping_Client/0Harmony.dll" })
            {
                File.Copy(Path.Combine(built, file), Path.Combine(folder, file), true);
            }
            // ConfigLoader looks two levels above the DLL's folder, so
            // bin/Win64_Shipping_Client/../.. lands on this file.
            File.WriteAllText(Path.Combine(folder, "Config.xml"), "<Config><Interval>12345</Interval></Config>");
            Module.LoadModule(folder);
            Module.StartCampaign();
            // The module assembly arrives through Assembly.LoadFrom at run time, so its Config
            // type is found by name and used as dynamic, and Single throws if that assembly name
            // is loaded twice.
            Config = AppDomain.CurrentDomain.GetAssemblies().Single(a => a.GetName().Name == "AutoCrossbowCore").GetType("AutoCrossbowCore.Config").GetProperty("Instance").GetValue(null);
            LoadedInterval = Config.Interval;
        }

        /// <summary>
        /// Sets all five fields on every call, so no value carries over from an earlier test, and
        /// the defaults are zero, false and empty.
        /// </summary>
        private static void Settings(int interval = 0, bool onlyPlayer = false, bool onlyPlayerTeam = false, string specialCrossbow = "", bool consumeAmmo = false)
        {
            Config.Interval = interval;
            Config.OnlyPlayer = onlyPlayer;
            Config.OnlyPlayerTeam = onlyPlayerTeam;
            Config.SpecialCrossbow = specialCrossbow;
            Config.ConsumeAmmo = consumeAmmo;
        }

        // At (10, 5, 0), facing +x, aiming a weapon loaded with bolt_a, with a stack of bolt_a.
        private static Agent Shooter(bool crossbow = true, string id = "crossbow_a", bool playerTeam = true, short ammo = 1)
        {
            ItemObject bolt = new ItemObject("bolt_a", ItemObject.ItemTypeEnum.Bolts);
            ItemObject weapon = new ItemObject(id, crossbow ? ItemObject.ItemTypeEnum.Crossbow : ItemObject.ItemTypeEnum.Bow, 80);
            Agent agent = new Agent(id, new Team { IsPlayerTeam = playerTeam }, new Vec3(10, 5, 0), new Vec3(1, 0, 0), new MissionWeapon(weapon, 1) { Ammo = ammo, AmmoWeapon = new MissionWeapon(bolt, 1) }, new MissionWeapon(bolt, 20));
            agent.SetCurrentAction(1, Agent.ActionStage.AttackReady, 0.5f);
            return agent;
        }

        private static Mission Battle(params Agent[] agents)
        {
            Mission mission = new Mission(Mission.MissionCombatType.Combat, new Scene()) { MainAgent = agents[0] };
            mission.AllAgents.AddRange(agents);
            CampaignEvents.OnMissionStartedEvent.Invoke(mission);
            return mission;
        }

        /// <summary>
        /// Every call opens a new mission, which also becomes Mission.Current, and the counts come
        /// back in the agents' order.
        /// </summary>
        private static int[] Fired(int ticks, params Agent[] agents)
        {
            Mission mission = Battle(agents);
            for (int i = 0; i < ticks; i++)
            {
                mission.Tick(0.02f);
            }
            return agents.Select(agent => mission.Missiles.Count(m => m.ShooterAgent == agent)).ToArray();
        }

        [Theory]
        [InlineData(Mission.MissionCombatType.Combat, true, true)]
        [InlineData(Mission.MissionCombatType.NoCombat, true, false)]
        [InlineData(Mission.MissionCombatType.Combat, false, false)]
        public void StartedCampaignAddsLogicToBattlesWithAScene(Mission.MissionCombatType combatType, bool scene, bool added)
        {
            // A null scene or a NoCombat mission must get no MyMissionLogic, and only a combat
            // mission with a scene gets one.
            Mission mission = new Mission(combatType, scene ? new Scene() : null);
            CampaignEvents.OnMissionStartedEvent.Invoke(mission);
            Assert.Equal(added, mission.MissionBehaviours.Any(b => b.GetType().Name == "MyMissionLogic"));
        }

        [Fact]
        public void AimingCrossbowmanFiresFromTheHandAlongTheLook()
        {
            Settings();
            Mission mission = Battle(Shooter());
            mission.Tick(0.02f);
            GameEntity bolt = mission.Missiles.Single().Entity;
            // Traced through the stub: facing +x, Orthonormalize gives side (0,-1,0) and up
            // (0,0,1), so hand bone 1 at (0.25, 0.3, 1.5) becomes (0.3, -0.25, 1.5), plus the
            // origin (10, 5, 0). ToString rounds to two places, which hides float error.
            Assert.Equal(new Vec3(10.3f, 4.75f, 1.5f).ToString(), bolt.GlobalPosition.ToString());
            // Speed 80 from the crossbow item, along the unit look (1, 0, 0).
            Assert.Equal(new Vec3(80, 0, 0).ToString(), bolt.LinearVelocity.ToString());
        }

        [Fact]
        public void NoBoltUnlessAnActiveCrossbowmanAims()
        {
            Settings();
            Agent notReady = Shooter();
            notReady.SetCurrentAction(1, Agent.ActionStage.None, 0.5f);
            Agent early = Shooter();
            early.SetCurrentAction(1, Agent.ActionStage.AttackReady, 0.08f);
            Agent killed = Shooter();
            killed.State = AgentState.Killed;
            // The four agents are not aiming, aiming at progress 0.08, killed, and holding a bow
            // instead of a crossbow, and none of them fires.
            Assert.Equal(new[] { 0, 0, 0, 0 }, Fired(1, notReady, early, killed, Shooter(crossbow: false)));
        }

        [Fact]
        public void SettingsChooseWhoFires()
        {
            Agent player = Shooter();
            Agent ally = Shooter(id: "crossbow_b");
            Agent enemy = Shooter(playerTeam: false);
            Settings(onlyPlayer: true);
            Assert.Equal(new[] { 1, 0, 0 }, Fired(1, player, ally, enemy));
            Settings(onlyPlayerTeam: true);
            Assert.Equal(new[] { 1, 1, 0 }, Fired(1, player, ally, enemy));
            Settings(specialCrossbow: "crossbow_b");
            Assert.Equal(new[] { 0, 1, 0 }, Fired(1, player, ally, enemy));
            Settings(interval: 600000);
            // With Interval 600000 each agent fires once in two ticks, while the earlier cases run
            // a single tick with Interval 0.
            Assert.Equal(new[] { 1, 1, 1 }, Fired(2, player, ally, enemy));
        }

        [Theory]
        [InlineData(false, 3, 1)]
        [InlineData(true, 1, 0)]
        public void ConsumeAmmoTakesTheLoadedBoltEachShot(bool consumeAmmo, int bolts, int ammoLeft)
        {
            Settings(consumeAmmo: consumeAmmo);
            Agent agent = Shooter();
            // Over three ticks, without consumption one bolt fires each tick and the loaded round
            // stays at 1; with consumption the single loaded bolt fires once and leaves 0.
            Assert.Equal(new[] { bolts }, Fired(3, agent));
            Assert.Equal(ammoLeft, agent.Equipment[EquipmentIndex.WeaponItemBeginSlot].Ammo);
        }

        [Theory]
        [InlineData(false, true, 1, true)]
        [InlineData(false, true, 0, false)]
        [InlineData(false, false, 0, true)]
        [InlineData(true, true, 1, false)]
        public void CrosshairShowsForABowOrALoadedCrossbowWithTheMouseHidden(bool mouseVisible, bool crossbow, short ammo, bool shown)
        {
            Settings();
            Mission mission = Battle(Shooter(crossbow, ammo: ammo));
            MissionGauntletCrosshair crosshair = new MissionGauntletCrosshair();
            mission.AddMissionBehaviour(crosshair);
            ScreenManager.MouseVisible = mouseVisible;
            mission.Tick(0.02f);
            // The mouse flag is static and shared, so it is set back to false right after the
            // tick.
            ScreenManager.MouseVisible = false;
            Assert.Equal(shown, crosshair.IsCrosshairVisible);
        }

        [Fact]
        public void ConfigXmlOfTheModuleFolderReachesConfigInstance()
        {
            Assert.Equal(12345, LoadedInterval);
        }
    }
}
