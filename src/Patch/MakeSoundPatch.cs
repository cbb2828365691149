/*
 * Harmony prefix for a mission sound call that takes a sound index, a position and related agents;
 * it returns true, so the original method always runs after it, unchanged.
 */
using AutoCrossbowCore;
using HarmonyLib;
using MyTools;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace AutoCrossbowCore.Patch
{
    public class MakeSoundPatch
    {
        static bool Prefix(Mission __instance, int soundIndex, Vec3 position, bool soundCanBePredicted, bool isReliable, int relatedAgent1, int relatedAgent2)
        {
            return true;
        }
    }
}
