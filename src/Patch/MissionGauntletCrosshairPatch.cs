/*
 * Replaces the crosshair visibility check. The prefix computes the result itself and returns
 * false, so the original method never runs. The crosshair stays hidden when the reticule setting
 * is off, the mission is starting up, the mouse is visible, or there is no main agent. Otherwise
 * it shows for a wielded ranged weapon while the camera is in its normal view.
 */
using HarmonyLib;
using TaleWorlds.Core;
using TaleWorlds.Engine.Screens;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.GauntletUI;
using TaleWorlds.MountAndBlade.View.Missions;

namespace AutoCrossbowCore.Patch
{
    /// <summary>
    /// 让准星强制visable
    /// </summary>
    [HarmonyPatch(typeof(MissionGauntletCrosshair), "GetShouldCrosshairBeVisible")]
    public class MissionGauntletCrosshairPatch
    {
        static bool Prefix(MissionGauntletCrosshair __instance, ref bool __result)
        {
            // Hidden is the default, and each failed check below leaves it that way.
            __result = false;
            if (!BannerlordConfig.DisplayTargetingReticule ||
                __instance.Mission.Mode == MissionMode.StartUp ||
                ScreenManager.GetMouseVisibility() || __instance.Mission.MainAgent == null)
            {
                // Returning false skips the original, and __result is already false here.
                return false;
            }
            Agent agent = __instance.Mission.MainAgent;
            if (agent != null)
            {
                if (!agent.WieldedWeapon.IsEmpty)
                {
                    MissionWeapon wieldedWeapon = agent.WieldedWeapon;

                    if (wieldedWeapon.CurrentUsageItem.IsRangedWeapon)
                    {
                        if (!__instance.MissionScreen.IsViewingChar() && __instance.MissionScreen.CustomCamera == null)
                        {
                            // Ranged weapons other than crossbows always show the crosshair.
                            if (wieldedWeapon.CurrentUsageItem.WeaponClass != WeaponClass.Crossbow)
                            {
                                __result = true;
                            }

                            // A crossbow shows it when its reload phase is past 1 or it holds at
                            // least one bolt, so a crossbow that is fully loaded or nearly loaded
                            // keeps the crosshair.
                            if (wieldedWeapon.ReloadPhase > 1 || wieldedWeapon.Ammo > 0)
                            {
                                __result = true;
                            }
                        }
                    }
                }
            }
            // False skips the original method, so the caller receives the __result set above.
            return false;
        }
    }
}
