/*
 * Holds the mod's settings, loaded through ConfigLoader: the firing interval, player and
 * player-team filters, ammo consumption, and an optional crossbow item id.
 */
using MyTools;
using System;

namespace AutoCrossbowCore
{
    [Serializable]
    public class Config
    {
        public static Config Instance => ConfigLoader<Config>.Instance.Config;
        public int Interval = 200;
        public bool OnlyPlayer { get; set; }
        public bool OnlyPlayerTeam { get; set; }

        public bool ConsumeAmmo = false;

        public string SpecialCrossbow { get; set; }
    }
}
