// Stand-in for the game's TaleWorlds.Engine assembly: entities and skeletons as plain data, no renderer or physics.
using TaleWorlds.Library;

namespace TaleWorlds.Engine
{
    public class Scene
    {
    }

    public class Camera
    {
    }

    /// <summary>A missile's entity: where it started and how it moves.</summary>
    public class GameEntity
    {
        public GameEntity(Vec3 globalPosition, Vec3 linearVelocity)
        {
            GlobalPosition = globalPosition;
            LinearVelocity = linearVelocity;
        }

        public Vec3 GlobalPosition { get; }
        public Vec3 LinearVelocity { get; }
    }

    public class Skeleton
    {
        private readonly MatrixFrame[] _boneFrames;

        public Skeleton(params MatrixFrame[] boneFrames)
        {
            _boneFrames = boneFrames;
        }

        /// <summary>The bone's frame in its entity's space.</summary>
        public MatrixFrame GetBoneEntitialFrameWithIndex(byte boneIndex) => _boneFrames[boneIndex];
    }
}

namespace TaleWorlds.Engine.Screens
{
    public static class ScreenManager
    {
        public static bool MouseVisible { get; set; }

        public static bool GetMouseVisibility() => MouseVisible;
    }
}
