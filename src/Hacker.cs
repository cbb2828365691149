/*
 * Hack adds one campaign behavior to the given game starter, and that behavior attaches the
 * auto-fire logic to battle missions.
 */
using AutoCrossbowCore;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace AutoCrossbowCore
{
    public class Hacker
    {
        public static void Hack(CampaignGameStarter gameStarter)
        {
            gameStarter.AddBehavior(new MyMissionBehavior());
        }
    }
}
