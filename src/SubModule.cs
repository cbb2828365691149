/*
 * Module entry point that the game creates from SubModule.xml: on load it applies every Harmony
 * patch in this assembly, and when a campaign starts it passes the campaign starter to
 * Hacker.Hack.
 */
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace AutoCrossbowCore
{
    public class SubModule : MBSubModuleBase
    {
        protected override void OnSubModuleLoad()
        {
            base.OnSubModuleLoad();
            new Harmony("AutoCrossbowCore").PatchAll();
        }

        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            base.OnGameStart(game, gameStarterObject);
            if (game.GameType is Campaign)
            {
                Hacker.Hack((CampaignGameStarter)gameStarterObject);
            }
        }
    }
}
