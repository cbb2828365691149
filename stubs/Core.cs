// Stand-in for the game's TaleWorlds.Core assembly: items, the game and its states, no engine.
using System;

namespace TaleWorlds.Core
{
    public enum EquipmentIndex
    {
        None = -1,
        WeaponItemBeginSlot,
        Weapon1,
        Weapon2,
        Weapon3,
    }

    // In the order of ItemObject.ItemTypeEnum, which gives an item its class.
    public enum WeaponClass
    {
        Bow,
        Crossbow,
        Arrow,
        Bolt,
    }

    [Flags]
    public enum WeaponFlags : ulong
    {
        HasString = 1,
    }

    public static class WeaponFlagsExtensions
    {
        public static bool HasAnyFlag(this WeaponFlags flags, WeaponFlags any) => (flags & any) != 0;
    }

    public enum MissionMode
    {
        StartUp,
        Battle,
    }

    public class ItemObject
    {
        public enum ItemTypeEnum
        {
            Bow,
            Crossbow,
            Arrows,
            Bolts,
        }

        public ItemObject(string stringId, ItemTypeEnum itemType, int missileSpeed = 0)
        {
            StringId = stringId;
            ItemType = itemType;
            PrimaryWeapon = new WeaponComponentData { Item = this, WeaponClass = (WeaponClass)itemType, MissileSpeed = missileSpeed };
        }

        public string StringId { get; }
        public ItemTypeEnum ItemType { get; }
        public WeaponComponentData PrimaryWeapon { get; }
    }

    public class WeaponComponentData
    {
        public ItemObject Item { get; set; }
        public WeaponClass WeaponClass { get; set; }
        /// <summary>
        /// WeaponFlags and ThrustDamage have no setter here and stay zero for every item, unlike
        /// the game, where they come from the item's weapon data.
        /// </summary>
        public WeaponFlags WeaponFlags { get; }
        public int MissileSpeed { get; set; }
        public int ThrustDamage { get; }
        public bool IsRangedWeapon => WeaponClass <= WeaponClass.Crossbow;
        public bool IsConsumable => !IsRangedWeapon;
    }

    public struct WeaponData
    {
    }

    public struct WeaponStatsData
    {
    }

    public interface IMission
    {
    }

    public interface IGameStarter
    {
    }

    public static class InformationManager
    {
        public static void DisplayMessage(string message) => Console.WriteLine(message);
    }

    public abstract class GameType
    {
    }

    public class Game
    {
        public static Game Current { get; set; }
        public GameType GameType { get; set; }
        public GameStateManager GameStateManager { get; } = new GameStateManager();
    }

    public abstract class GameState
    {
    }

    public class GameStateManager
    {
        /// <summary>
        /// Does nothing in this stub, while the game removes the active state.
        /// </summary>
        public void PopState(int data = 0)
        {
        }
    }
}
