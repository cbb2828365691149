/*
 * Makes crossbows fire by themselves during a mission. On each tick, once Interval has passed
 * since the last pass, AgentAutoMissile runs for the main agent or for every agent. It skips
 * agents that are not active humans, that belong to another team when the player-team filter is
 * on, that hold no matching crossbow, or that are not held at attack-ready. For the rest it picks
 * a bolt template, may use up one bolt, and computes a spawn point at the main-hand bone and a
 * velocity along the look direction. AddMissile then builds the projectile through the mission's
 * private AddMissileAux and records it in the private _missiles dictionary, so the mission tracks
 * it like a normal shot.
 */
using MyTools;
using System;
using System.Collections.Generic;
using System.Threading;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace AutoCrossbowCore
{
    class MyMissionLogic : MissionLogic
    {
        Thread checker;
        bool checkerState;
        /// <summary>
        /// Time of the last firing pass, in the units returned by Utils.GetTimeStamp; it starts at
        /// 0 and is set to the current time after each pass.
        /// </summary>
        private double intervalTimestamp = 0;

        private void CheckerRun()
        {
            int time = Config.Instance.Interval;
            while (checkerState)
            {
                try
                {
                    if (Config.Instance.OnlyPlayer)
                    {
                        AgentAutoMissile(Mission.MainAgent);
                    }
                    else
                    {
                        foreach (Agent agent in Mission.AllAgents)
                        {
                            AgentAutoMissile(agent);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MBDebug.Print($"{ex}");
                }
                System.Threading.Thread.Sleep(time);
            }
        }
        public override void AfterStart()
        {

        }

        public override void HandleOnCloseMission()
        {
            try
            {
            }
            finally
            {
                base.HandleOnCloseMission();
            }
        }


        public override void OnMissionTick(float dt)
        {
            double nowTick = Utils.GetTimeStamp();
            // With Interval 200 and a last pass at 1000, a tick at 1150 gives 150 and is skipped,
            // while a tick at 1210 fires and stores 1210, so leftover time is dropped rather than
            // carried over.
            if (nowTick - intervalTimestamp >= Config.Instance.Interval)
            {
                try
                {
                    if (Config.Instance.OnlyPlayer)
                    {
                        // Mission.MainAgent may be null, for example before the player spawns;
                        // AgentAutoMissile returns false for null.
                        AgentAutoMissile(Mission.MainAgent);
                    }
                    else
                    {
                        foreach (Agent agent in Mission.AllAgents)
                        {
                            AgentAutoMissile(agent);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception for one agent ends the whole pass, and the timestamp below is
                    // still updated, so the next try waits a full interval.
                    MBDebug.Print($"{ex}");
                }
                intervalTimestamp = nowTick;
            }
        }

        /// <summary>
        /// 这是从mission.cs里复制出来的，用于复制一份Missile对象，简单粗暴使用反射调用私有方法
        /// </summary>
        private void AddMissile(Agent shooterAgent, MissionWeapon weapon, MissionWeapon ammoWeapon, Vec3 position, Vec3 velocity, Mat3 orientation)
        {
            // No forced index is passed, and the 0 bonus stays unless the launcher has a string.
            float damageBonus = 0f;
            // Setting Amount to 1 makes the weapon data describe a single projectile.
            ammoWeapon.Amount = 1;
            WeaponData weaponData = ammoWeapon.GetWeaponData(needBatchedVersion: false);
            WeaponStatsData[] weaponStatsData = ammoWeapon.GetWeaponStatsData();
            Vec3 direction = velocity;
            // Normalize turns direction into a unit vector and returns the old length, so velocity
            // (0, 60, 0) gives direction (0, 1, 0) and missileSpeed 60.
            float missileSpeed = direction.Normalize();
            // The base speed comes from whatever the shooter holds in the main hand, not from the
            // weapon argument.
            float baseSpeed = shooterAgent.Equipment[shooterAgent.GetWieldedItemIndex(Agent.HandIndex.MainHand)].CurrentUsageItem.MissileSpeed;
            if (weapon.CurrentUsageItem.WeaponFlags.HasAnyFlag(WeaponFlags.HasString))
            {
                // Weapons with a string add their thrust damage to the missile as a bonus.
                damageBonus = weapon.CurrentUsageItem.ThrustDamage;
            }
            GameEntity gameEntity = null;
            // The array is passed by position to AddMissileAux, so the order matters; slot 0 is -1
            // for no forced index, and slot 14 receives the created entity as an out value.
            object[] param = new object[] { -1, false, shooterAgent, weaponData, weaponStatsData, damageBonus,
                position, direction, orientation, baseSpeed, missileSpeed, false, null, true, gameEntity };
            int missileIndex = Utils.InvokeMethod<int>(Mission, "AddMissileAux", param);
            // Reflection writes out-parameter values back into the argument array, which is why
            // the entity is read from slot 14 after the call.
            gameEntity = (GameEntity)param[14];
            Mission.Missile missile = new Mission.Missile(Mission, gameEntity);
            missile.ShooterAgent = shooterAgent;
            missile.Weapon = ammoWeapon;
            missile.Index = missileIndex;
            Dictionary<int, Mission.Missile> missiles = Utils.InvokeField<Dictionary<int, Mission.Missile>>(Mission, "_missiles");
            // Registering under the returned index lets the mission find the missile later;
            // Dictionary.Add throws if that index is already present.
            missiles.Add(missileIndex, missile);
        }



        /// <summary>
        /// 让NPC的弩自动开火的方法
        /// </summary>
        private bool AgentAutoMissile(Agent agent)
        {
            // Rejects null agents, non-humans, and agents that are not in the Active state, such
            // as dead or fled ones.
            if (agent == null || !agent.IsHuman || agent.State != AgentState.Active)
            {
                return false;
            }
            if (Config.Instance.OnlyPlayerTeam && !agent.Team.IsPlayerTeam)
            {
                return false;
            }

            EquipmentIndex equipmentIndex = agent.GetWieldedItemIndex(Agent.HandIndex.MainHand);
            // None means the main hand holds nothing.
            if (equipmentIndex.Equals(EquipmentIndex.None))
            {
                return false;
            }
            MissionWeapon mHandWeapon = agent.Equipment[equipmentIndex];
            // Only crossbows pass; when ammo is consumed, a crossbow with fewer than one bolt left
            // is skipped as well.
            if (mHandWeapon.CurrentUsageItem.Item.ItemType != ItemObject.ItemTypeEnum.Crossbow || (Config.Instance.ConsumeAmmo && mHandWeapon.Ammo < 1))
            {
                return false;
            }
            // A null or empty SpecialCrossbow allows any crossbow; otherwise the item's StringId
            // must match exactly.
            if (!string.IsNullOrEmpty(Config.Instance.SpecialCrossbow) && mHandWeapon.CurrentUsageItem.Item.StringId != Config.Instance.SpecialCrossbow)
            {
                return false;
            }
            // 这一段相当于原版hold状态下的射击，从自动攻击的角度上讲，充能时是最安全的。
            if (agent.GetCurrentActionStage(1) != Agent.ActionStage.AttackReady || agent.GetCurrentActionProgress(1) < 0.09)
            {
                return false;
            }
            // The bolt already loaded in the crossbow is the default template, and its id is used
            // to look for the same bolts in the weapon slots.
            MissionWeapon missileTemplateWeapon = mHandWeapon.AmmoWeapon;
            string shooterWoundBolt = mHandWeapon.AmmoWeapon.CurrentUsageItem.Item.StringId;
            //寻找匹配弩的箭矢，如果找不到就使用弩本身携带的箭矢
            foreach (EquipmentIndex ammoSearchIndex in new EquipmentIndex[] { EquipmentIndex.WeaponItemBeginSlot, EquipmentIndex.Weapon1, EquipmentIndex.Weapon2, EquipmentIndex.Weapon3 })
            {
                // The null-conditional turns an empty slot into null so it fails the check below.
                ItemObject weapon = agent.Equipment[ammoSearchIndex].CurrentUsageItem?.Item;
                if (weapon != null && weapon.ItemType == ItemObject.ItemTypeEnum.Bolts && weapon.StringId.Equals(shooterWoundBolt))
                {
                    missileTemplateWeapon = agent.Equipment[ammoSearchIndex];
                    // Without ammo consumption, the first matching bolt stack is only used as the
                    // template.
                    if (!Config.Instance.ConsumeAmmo)
                    {
                        break;
                    }
                    // Sets the crossbow's ammo count to one less, naming the bolt slot as the
                    // source. With Ammo 1 it becomes 0, and on the next pass the check above
                    // rejects this agent while ConsumeAmmo is on.
                    agent.SetWeaponAmmoAsClient(equipmentIndex, ammoSearchIndex, (short)(mHandWeapon.Ammo - 1));
                    break;
                }
            }
            //通过方法InitMissileData可以看到genarateDataArray索引是0，对应的是WeaponUsage那块，也就是MainHandItemBoneIndex，可通过反编译WeaponUsageSetOption的方法print()来验证。
            MatrixFrame globalFrame = agent.AgentVisuals.GetGlobalFrame();
            // The main-hand bone frame is moved into world space by the agent's global frame, so
            // the missile starts at the weapon grip.
            MatrixFrame gripPointFrame = globalFrame.TransformToParent(agent.AgentVisuals.GetSkeleton().GetBoneEntitialFrameWithIndex((byte)agent.Monster.MainHandItemBoneIndex));
            // The speed is the crossbow's MissileSpeed; for example, 80 gives a velocity of length
            // 80 when LookDirection is a unit vector.
            Vec3 velocity = agent.LookDirection * mHandWeapon.CurrentUsageItem.MissileSpeed;
            Mat3 orientation = Mat3.Identity;
            orientation.f = agent.LookDirection;
            // After the forward axis is set to the look direction, Orthonormalize rebuilds the
            // other axes to be perpendicular to it.
            orientation.Orthonormalize();
            AddMissile(agent, mHandWeapon, missileTemplateWeapon, gripPointFrame.origin, velocity, orientation);
            return true;
        }
    }
}
