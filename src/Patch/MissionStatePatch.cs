/*
 * Replaces the mission state's tick so the original body is skipped. It first runs the non-public
 * OnTick declared on GameState through reflection. While the mission is initializing it runs
 * TickLoading. While the mission is running or ended, it applies any pending fast-forward, ends
 * the mission once its end time has passed, and calls TickMission when there is no handler or the
 * handler can render. A mission in EndingNextFrame pops this state from the game state manager.
 */
using System;
using System.Reflection;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using MyTools;
using HarmonyLib;

namespace AutoCrossbowCore.Patch
{
    /// <summary>
    /// 消除ESC菜单时候明显的卡顿
    /// </summary>
    public class MissionStatePatch
    {
        static bool Prefix(MissionState __instance, float realDt)
        {
            typeof(GameState).GetMethod("OnTick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(__instance, new object[] { realDt });

            // The mission is held in a private field, so it is read through reflection.
            Mission _mission = Utils.InvokeField<Mission>(__instance, "_mission");

            if (_mission.CurrentState == Mission.State.Initialization || 
                _mission.CurrentState == Mission.State.NotInitialized)
            {
                // TickLoading runs only while the mission is NotInitialized or still in
                // Initialization.
                Utils.InvokeMethod<object>(__instance, "TickLoading", new object[] { realDt });
            }
            else if (_mission.CurrentState == Mission.State.Continuing || _mission.MissionEnded())
            {
                if (__instance.MissionFastForwardAmount != 0f)
                {
                    _mission.FastForwardMission(__instance.MissionFastForwardAmount);
                    // The fast-forward amount is cleared after use, so each request is applied
                    // once.
                    __instance.MissionFastForwardAmount = 0f;
                }
                bool missionEnded = false;
                // An end time of 0 means none is set; with MissionEndTime 300 and mission time
                // 300.5 the mission ends on this tick.
                if (__instance.MissionEndTime != 0f && _mission.Time > __instance.MissionEndTime)
                {
                    _mission.EndMission();
                    missionEnded = true;
                }
                try
                {
                    if (!missionEnded)
                    {
                        // A null handler does not block ticking; otherwise the mission ticks only
                        // once rendering is ready.
                        if (__instance.Handler == null || __instance.Handler.RenderIsReady())
                        {
                            Utils.InvokeMethod<object>(__instance, "TickMission", new object[] { realDt });
                        }
                    }
                    if (missionEnded && MBEditor._isEditorMissionOn)
                    {
                        // In editor missions, the editor leaves edit mode and the mission gets one
                        // more tick after it ends.
                        MBEditor.LeaveEditMissionMode();
                        Utils.InvokeMethod<object>(__instance, "TickMission", new object[] { realDt });
                    }
                }
                catch (Exception e)
                {
                    // Errors from ticking are shown as an in-game message using the innermost
                    // exception's text, and the rest of the method continues.
                    Utils.DisplayMessage($"-- error -- {e.GetBaseException().Message}");
                }
            }
            if (_mission.CurrentState == Mission.State.EndingNextFrame)
            {
                // Pops the state when the mission is set to end on the next frame.
                Game.Current.GameStateManager.PopState(0);
            }
            // False skips the original tick method.
            return false;
        }
    }
}
