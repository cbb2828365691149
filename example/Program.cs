// Plays the game's part: loads the module as the game does, starts a campaign and opens a battle.
using System;
using System.Linq;
using System.Threading;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.GauntletUI;

namespace AutoCrossbowExample
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Loads the module from the first argument or Modules/AutoCrossbow. The stub reads
            // SubModule.xml there, creates each listed submodule class and calls its
            // OnSubModuleLoad. This must run before StartCampaign, because StartCampaign only
            // calls OnGameStart on submodules that are already loaded.
            Module.LoadModule(args.Length > 0 ? args[0] : "Modules/AutoCrossbow");
            Module.StartCampaign();
            // The player, ally and bowman share this team, while the enemy gets its own team with
            // IsPlayerTeam left false.
            Team playerTeam = new Team { IsPlayerTeam = true };
            Agent[] agents =
            {
                Shooter("player", playerTeam, new Vec3(0, 0, 0), new Vec3(0, 1, 0), "crossbow_a", true),
                Shooter("ally", playerTeam, new Vec3(2, 0, 0), new Vec3(1, 1, 0), "crossbow_b", true),
                Shooter("enemy", new Team(), new Vec3(0, 50, 0), new Vec3(0, -1, 0), "crossbow_a", true),
                Shooter("bowman", playerTeam, new Vec3(-2, 0, 0), new Vec3(0, 1, 0), "bow_a", false),
            };
            // The first agent, named player, becomes the main agent, and the Mission constructor
            // also makes this mission Mission.Current.
            Mission mission = new Mission(Mission.MissionCombatType.Combat, new Scene()) { MainAgent = agents[0] };
            mission.AllAgents.AddRange(agents);
            MissionGauntletCrosshair crosshair = new MissionGauntletCrosshair();
            mission.AddMissionBehaviour(crosshair);
            // The event is raised only after the agents and the crosshair are in place, so
            // listeners registered during StartCampaign see the finished mission.
            CampaignEvents.OnMissionStartedEvent.Invoke(mission);

            // Fifty ticks of 0.02 s make one second of Mission.Time, and the sleep lets about as
            // much wall-clock time pass alongside it.
            for (int tick = 0; tick < 50; tick++)
            {
                mission.Tick(0.02f);
                Thread.Sleep(20);
            }
            foreach (Agent agent in agents)
            {
                Mission.Missile[] bolts = mission.Missiles.Where(m => m.ShooterAgent == agent).ToArray();
                MissionWeapon weapon = agent.Equipment[EquipmentIndex.WeaponItemBeginSlot];
                Console.WriteLine($"{agent.Name} at {agent.AgentVisuals.GetGlobalFrame().origin} with {weapon.CurrentUsageItem.Item.StringId}: {bolts.Length} bolts, ammo left {weapon.Ammo}"
                    + (bolts.Length > 0 ? $", first from {bolts[0].Entity.GlobalPosition} at velocity {bolts[0].Entity.LinearVelocity}" : ""));
            }
            Console.WriteLine($"crosshair shown for the player: {crosshair.IsCrosshairVisible}");
        }

        // An agent aiming a loaded weapon, with a stack of the same ammo in another slot.
        private static Agent Shooter(string name, Team team, Vec3 position, Vec3 lookDirection, string weaponId, bool crossbow)
        {
            ItemObject ammo = crossbow ? new ItemObject("bolt_a", ItemObject.ItemTypeEnum.Bolts) : new ItemObject("arrow_a", ItemObject.ItemTypeEnum.Arrows);
            ItemObject weapon = new ItemObject(weaponId, crossbow ? ItemObject.ItemTypeEnum.Crossbow : ItemObject.ItemTypeEnum.Bow, crossbow ? 90 : 70);
            // Slot 0 is the launcher, loaded with one round, and slot 1 holds a stack of 20 of the
            // same ammo. The agent wields slot 0 because it was given weapons.
            Agent agent = new Agent(name, team, position, lookDirection, new MissionWeapon(weapon, 1) { Ammo = 1, AmmoWeapon = new MissionWeapon(ammo, 1) }, new MissionWeapon(ammo, 20));
            agent.SetCurrentAction(1, Agent.ActionStage.AttackReady, 0.5f);
            return agent;
        }
    }
}
