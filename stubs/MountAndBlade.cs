// Stand-in for the game's TaleWorlds.MountAndBlade assembly: missions, agents and modules as plain data, no engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public enum AgentState
    {
        Active,
        Killed,
    }

    public class Team
    {
        public bool IsPlayerTeam { get; set; }
    }

    public class Monster
    {
        /// <summary>
        /// Fixed at bone 1 here, matching the two-bone skeleton that Agent builds, while the game
        /// reads the bone from the monster's data.
        /// </summary>
        public sbyte MainHandItemBoneIndex { get; } = 1;
    }

    public class MBAgentVisuals
    {
        public MatrixFrame Frame;
        public Skeleton Skeleton;

        public MatrixFrame GetGlobalFrame() => Frame;

        public Skeleton GetSkeleton() => Skeleton;
    }

    public struct MissionWeapon
    {
        // A struct can't hold itself: the loaded ammo is kept boxed.
        private object _ammoWeapon;

        public MissionWeapon(ItemObject item, short amount) : this()
        {
            CurrentUsageItem = item.PrimaryWeapon;
            Amount = amount;
        }

        public WeaponComponentData CurrentUsageItem { get; }
        public bool IsEmpty => CurrentUsageItem == null;
        public short Amount { get; set; }
        public short Ammo { get; set; }
        public short ReloadPhase { get; set; }

        public MissionWeapon AmmoWeapon
        {
            get => (MissionWeapon?)_ammoWeapon ?? default(MissionWeapon);
            set => _ammoWeapon = value;
        }

        /// <summary>
        /// Both return empty data here, while the game fills them from the weapon's item.
        /// </summary>
        public WeaponData GetWeaponData(bool needBatchedVersion) => new WeaponData();

        public WeaponStatsData[] GetWeaponStatsData() => new WeaponStatsData[0];
    }

    public class MissionEquipment
    {
        private readonly MissionWeapon[] _weapons = new MissionWeapon[4];

        public MissionWeapon this[EquipmentIndex index]
        {
            get => _weapons[(int)index];
            set => _weapons[(int)index] = value;
        }
    }

    public class Agent
    {
        public enum HandIndex
        {
            MainHand,
        }

        public enum ActionStage
        {
            None,
            AttackReady,
        }

        private readonly ActionStage[] _actionStages = new ActionStage[2];
        private readonly float[] _actionProgress = new float[2];
        private readonly EquipmentIndex _wieldedIndex;

        public Agent(string name, Team team, Vec3 position, Vec3 lookDirection, params MissionWeapon[] weapons)
        {
            Name = name;
            Team = team;
            Mat3 rotation = Mat3.Identity;
            rotation.f = lookDirection;
            rotation.Orthonormalize();
            LookDirection = rotation.f;
            // A human skeleton: bone 0 is the pelvis, bone 1 the right hand.
            AgentVisuals = new MBAgentVisuals { Frame = new MatrixFrame(rotation, position), Skeleton = new Skeleton(new MatrixFrame(Mat3.Identity, new Vec3(0f, 0f, 1f)), new MatrixFrame(Mat3.Identity, new Vec3(0.25f, 0.3f, 1.5f))) };
            for (int i = 0; i < weapons.Length; i++)
            {
                Equipment[(EquipmentIndex)i] = weapons[i];
            }
            _wieldedIndex = weapons.Length > 0 ? EquipmentIndex.WeaponItemBeginSlot : EquipmentIndex.None;
        }

        public string Name { get; }
        public Team Team { get; }
        public Vec3 LookDirection { get; }
        public MBAgentVisuals AgentVisuals { get; }
        public Monster Monster { get; } = new Monster();
        public MissionEquipment Equipment { get; } = new MissionEquipment();
        public bool IsHuman { get; set; } = true;
        public AgentState State { get; set; } = AgentState.Active;
        public MissionWeapon WieldedWeapon => _wieldedIndex == EquipmentIndex.None ? default(MissionWeapon) : Equipment[_wieldedIndex];

        public EquipmentIndex GetWieldedItemIndex(HandIndex index) => _wieldedIndex;

        public void SetCurrentAction(int channelNo, ActionStage stage, float progress)
        {
            _actionStages[channelNo] = stage;
            _actionProgress[channelNo] = progress;
        }

        public ActionStage GetCurrentActionStage(int channelNo) => _actionStages[channelNo];

        public float GetCurrentActionProgress(int channelNo) => _actionProgress[channelNo];

        public void SetWeaponAmmoAsClient(EquipmentIndex equipmentIndex, EquipmentIndex ammoEquipmentIndex, short ammo)
        {
            MissionWeapon weapon = Equipment[equipmentIndex];
            weapon.Ammo = ammo;
            Equipment[equipmentIndex] = weapon;
        }
    }

    public abstract class MissionBehaviour
    {
        public Mission Mission { get; internal set; }

        public virtual void AfterStart()
        {
        }

        public virtual void OnMissionTick(float dt)
        {
        }

        public virtual void HandleOnCloseMission()
        {
        }

        public virtual void OnAgentShootMissile(Agent shooterAgent, EquipmentIndex weaponIndex, Vec3 position, Vec3 velocity, Mat3 orientation, bool hasRigidBody, int forcedMissileIndex)
        {
        }
    }

    public abstract class MissionLogic : MissionBehaviour
    {
    }

    public class Mission : IMission
    {
        public enum MissionCombatType
        {
            Combat,
            NoCombat,
        }

        public enum State
        {
            NotInitialized,
            Initialization,
            Continuing,
            EndingNextFrame,
        }

        public class Missile
        {
            public Missile(Mission mission, GameEntity entity)
            {
                Entity = entity;
            }

            public GameEntity Entity { get; }
            public Agent ShooterAgent { get; set; }
            public MissionWeapon Weapon { get; set; }
            public int Index { get; set; }
        }

        private readonly Dictionary<int, Missile> _missiles = new Dictionary<int, Missile>();
        private int _nextMissileIndex;

        public Mission(MissionCombatType combatType, Scene scene)
        {
            CombatType = combatType;
            Scene = scene;
            Current = this;
        }

        public static Mission Current { get; private set; }
        public MissionCombatType CombatType { get; }
        public Scene Scene { get; }
        public MissionMode Mode { get; set; } = MissionMode.Battle;
        /// <summary>
        /// A mission starts as Continuing in this stub, while in the game it starts NotInitialized
        /// and goes through Initialization first.
        /// </summary>
        public State CurrentState { get; private set; } = State.Continuing;
        public float Time { get; private set; }
        public Agent MainAgent { get; set; }
        public List<Agent> AllAgents { get; } = new List<Agent>();
        public List<MissionBehaviour> MissionBehaviours { get; } = new List<MissionBehaviour>();
        public IEnumerable<Missile> Missiles => _missiles.Values;

        public void AddMissionBehaviour(MissionBehaviour missionBehaviour)
        {
            missionBehaviour.Mission = this;
            MissionBehaviours.Add(missionBehaviour);
        }

        /// <summary>
        /// Only the behaviours' OnMissionTick runs here, while the game's tick also moves agents
        /// and missiles in the engine.
        /// </summary>
        public void Tick(float dt)
        {
            Time += dt;
            foreach (MissionBehaviour missionBehaviour in MissionBehaviours.ToList())
            {
                missionBehaviour.OnMissionTick(dt);
            }
        }

        public bool MissionEnded() => CurrentState == State.EndingNextFrame;

        public void EndMission() => CurrentState = State.EndingNextFrame;

        public void FastForwardMission(float amount) => Time += amount;

        // Makes the missile's entity at the position, moving along the direction at the speed.
        private int AddMissileAux(int forcedMissileIndex, bool isPrediction, Agent shooterAgent, WeaponData weaponData, WeaponStatsData[] weaponStatsData, float damageBonus,
            ref Vec3 position, ref Vec3 direction, ref Mat3 orientation, float baseSpeed, float speed, bool addRigidBody, GameEntity gameEntityToIgnore, bool isPrimaryWeaponShot, out GameEntity missileEntity)
        {
            // The entity is plain data without physics, and the weapon data, damage bonus, rigid
            // body and prediction arguments are ignored, while the game's engine spawns a
            // simulated missile.
            missileEntity = new GameEntity(position, direction * speed);
            return forcedMissileIndex >= 0 ? forcedMissileIndex : _nextMissileIndex++;
        }
    }

    public interface IMissionSystemHandler
    {
        bool RenderIsReady();
    }

    public class MissionState : GameState
    {
        public float MissionFastForwardAmount { get; set; }
        public float MissionEndTime { get; set; }
        public IMissionSystemHandler Handler { get; set; }
    }

    public static class MBEditor
    {
        public static bool _isEditorMissionOn;

        public static void LeaveEditMissionMode()
        {
        }
    }

    public static class GameNetwork
    {
        /// <summary>
        /// Fixed to false, so this stub always acts as a local game, while the game returns true on
        /// a multiplayer client.
        /// </summary>
        public static bool IsClient => false;
    }

    public static class BannerlordConfig
    {
        public static bool DisplayTargetingReticule { get; set; } = true;
    }

    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad()
        {
        }

        protected internal virtual void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
        }
    }

    // The game's part: loads modules and starts a campaign.
    public static class Module
    {
        private static readonly List<MBSubModuleBase> SubModules = new List<MBSubModuleBase>();

        /// <summary>
        /// Unlike the game's launcher, this reads only the SubModules list and loads each DLL from
        /// bin/Win64_Shipping_Client, with no dependency checks.
        /// </summary>
        public static void LoadModule(string moduleFolder)
        {
            foreach (XElement subModule in XElement.Load(Path.Combine(moduleFolder, "SubModule.xml")).Element("SubModules").Elements("SubModule"))
            {
                Assembly assembly = Assembly.LoadFrom(Path.Combine(moduleFolder, "bin", "Win64_Shipping_Client", subModule.Element("DLLName").Attribute("value").Value));
                MBSubModuleBase instance = (MBSubModuleBase)Activator.CreateInstance(assembly.GetType(subModule.Element("SubModuleClassType").Attribute("value").Value, true));
                SubModules.Add(instance);
                instance.OnSubModuleLoad();
            }
        }

        public static void StartCampaign()
        {
            Game.Current = new Game { GameType = new Campaign() };
            CampaignGameStarter starter = new CampaignGameStarter();
            foreach (MBSubModuleBase subModule in SubModules)
            {
                subModule.OnGameStart(Game.Current, starter);
            }
            foreach (CampaignBehaviorBase behavior in starter.CampaignBehaviors)
            {
                behavior.RegisterEvents();
            }
        }
    }
}
