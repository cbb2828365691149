/*
 * Replaces the mission's shoot-missile handler and skips the original. It shows an on-screen
 * message for each shot and picks the missile template: the weapon itself if it is a consumable
 * ranged item, otherwise the launcher's ammo plus a thrust bonus for string weapons. It then
 * creates the projectile through the private AddMissileAux and, unless the shot is a client-side
 * prediction, records it in the private _missiles dictionary. Every mission behaviour is then told
 * about the shot. Any exception is shown in a Windows Forms message box instead of being thrown.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using MyTools;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using static TaleWorlds.MountAndBlade.Mission;
using TaleWorlds.Core;
using Debug = TaleWorlds.Library.Debug;

namespace AutoCrossbowCore.Patch
{
    public class OnAgentShootMissilePatch
    {
        static bool Prefix(Mission __instance, Agent shooterAgent, EquipmentIndex weaponIndex, Vec3 position, Vec3 velocity, Mat3 orientation, bool hasRigidBody, bool isPrimaryWeaponShot, int forcedMissileIndex)
        {
            try
            {
                // Runs on every shot by any agent and shows the shooter's name.
                MyTools.Utils.DisplayMessage($"== OnAgentShootMissile, {shooterAgent.Name} ==");
                MissionWeapon missileTemplateWeapon;
                GameEntity entity = null;
                float damageBonus = 0f;
                if (shooterAgent.Equipment[weaponIndex].CurrentUsageItem.IsRangedWeapon && shooterAgent.Equipment[weaponIndex].CurrentUsageItem.IsConsumable)
                {
                    // A consumable ranged item, such as a thrown weapon, is itself the missile.
                    missileTemplateWeapon = shooterAgent.Equipment[weaponIndex];
                }
                else
                {
                    // A launcher fires its loaded ammo; only launchers with a string add their
                    // thrust damage as a bonus.
                    missileTemplateWeapon = shooterAgent.Equipment[weaponIndex].AmmoWeapon;
                    if (shooterAgent.Equipment[weaponIndex].CurrentUsageItem.WeaponFlags.HasAnyFlag(WeaponFlags.HasString))
                    {
                        damageBonus = shooterAgent.Equipment[weaponIndex].CurrentUsageItem.ThrustDamage;
                    }
                }
                // One unit, so the data describes a single projectile.
                missileTemplateWeapon.Amount = 1;
                WeaponData weaponData = missileTemplateWeapon.GetWeaponData(needBatchedVersion: false);
                WeaponStatsData[] weaponStatsData = missileTemplateWeapon.GetWeaponStatsData();
                Vec3 direction = velocity;
                float missileSpeed = direction.Normalize();
                // A network client with no forced index treats the shot as a prediction, and the
                // missile is then created but not added to the local dictionary.
                bool isPrediction = GameNetwork.IsClient && forcedMissileIndex == -1;
                // The base speed comes from the main-hand item, which may differ from weaponIndex.
                float baseSpeed = shooterAgent.Equipment[shooterAgent.GetWieldedItemIndex(Agent.HandIndex.MainHand)].CurrentUsageItem.MissileSpeed;

                Type t = __instance.GetType();
                MethodInfo methodInfo = t.GetMethod("AddMissileAux", BindingFlags.Instance | BindingFlags.NonPublic);
                // Positional arguments for AddMissileAux, so the order matters; slot 14 receives
                // the created entity as an out value.
                object[] param = new object[] { forcedMissileIndex, isPrediction, shooterAgent, weaponData, weaponStatsData, damageBonus,
                    position, direction, orientation, baseSpeed, missileSpeed, hasRigidBody, null, isPrimaryWeaponShot, entity };
                int missileIndex = (int)(methodInfo.Invoke(__instance, param));
                // Reflection copies the out value back into the array, so the entity is read from
                // there.
                entity = (GameEntity)param[14];
                if (!isPrediction)
                {
                    Mission.Missile missile = new Mission.Missile(__instance, entity);
                    missile.ShooterAgent = shooterAgent;
                    missile.Weapon = missileTemplateWeapon;
                    missile.Index = missileIndex;
                    Dictionary<int, Mission.Missile> missiles = (Dictionary<int, Mission.Missile>)t.GetField("_missiles", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(__instance);
                    // Registering under the returned index lets the mission track the missile; Add
                    // throws if that index is already present.
                    missiles.Add(missileIndex, missile);

                    MatrixFrame globalFrame = shooterAgent.AgentVisuals.GetGlobalFrame();
                    MatrixFrame gripPointFrame = globalFrame.TransformToParent(shooterAgent.AgentVisuals.GetSkeleton().GetBoneEntitialFrameWithIndex((byte)shooterAgent.Monster.MainHandItemBoneIndex));
                    Vec3 vec2 = globalFrame.origin + globalFrame.rotation.f - gripPointFrame.origin;
                    vec2.Normalize();
                    Mat3 rot = Mat3.Identity;
                    rot.f = vec2;
                    rot.Orthonormalize();
                    Mat3 m2 = Mat3.Identity;
                    m2.f = direction;
                    m2.Orthonormalize();
                }
                foreach (MissionBehaviour missionBehaviour in __instance.MissionBehaviours)
                {
                    // Each behaviour receives the shot with the original arguments, as the skipped
                    // handler would have done.
                    missionBehaviour.OnAgentShootMissile(shooterAgent, weaponIndex, position, velocity, orientation, hasRigidBody, forcedMissileIndex);
                }
            }
            catch(Exception ex)
            {
                // Reflection wraps errors thrown by the invoked method, so the inner message is
                // shown as well when there is one.
                MessageBox.Show(ex.Message + "\n\n" + ex.InnerException?.Message);
            }
            // False stops Harmony from running the original handler.
            return false;
        }


    }
}
