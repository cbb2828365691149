// Stand-in for the game's mission views: the screen and the crosshair, no renderer.
using System.Runtime.CompilerServices;
using TaleWorlds.Engine;
using TaleWorlds.MountAndBlade.View.Missions;

namespace TaleWorlds.MountAndBlade.View.Missions
{
    public class MissionScreen
    {
        public Camera CustomCamera { get; set; }

        public bool IsViewingChar() => false;
    }

    public class MissionView : MissionBehaviour
    {
        public MissionScreen MissionScreen { get; set; } = new MissionScreen();
    }
}

namespace TaleWorlds.MountAndBlade.GauntletUI
{
    public class MissionGauntletCrosshair : MissionView
    {
        public bool IsCrosshairVisible { get; private set; }

        public override void OnMissionTick(float dt) => IsCrosshairVisible = GetShouldCrosshairBeVisible();

        // A Harmony patch targets it: Mono must not inline it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetShouldCrosshairBeVisible() => Mission.MainAgent != null;
    }
}
