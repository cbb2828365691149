/*
 * Listens for each mission start and attaches a new MyMissionLogic to missions that have a scene
 * and pass the combat-type check, so each battle gets its own logic instance.
 */
using MyTools;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace AutoCrossbowCore
{
    class MyMissionBehavior : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            CampaignEvents.OnMissionStartedEvent.AddNonSerializedListener(this, FindBattle);
        }

        public void FindBattle(IMission mission)
        {
            // The enum comparison accepts Combat and any combat type ordered before it, and only
            // when the current mission has a scene.
            if ((mission as Mission).CombatType <= Mission.MissionCombatType.Combat && Mission.Current.Scene != null)
            {
                Mission.Current.AddMissionBehaviour(new MyMissionLogic());
            }
        }

        /// <summary>
        /// Nothing is saved or loaded, so the behavior keeps no state across saves.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
        }


    }
}
