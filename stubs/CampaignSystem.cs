// Stand-in for the game's TaleWorlds.CampaignSystem assembly: the campaign's behaviours and events.
using System;
using System.Collections.Generic;
using TaleWorlds.Core;

namespace TaleWorlds.CampaignSystem
{
    public class Campaign : GameType
    {
    }

    public interface IDataStore
    {
    }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();

        public abstract void SyncData(IDataStore dataStore);
    }

    public class CampaignGameStarter : IGameStarter
    {
        public List<CampaignBehaviorBase> CampaignBehaviors { get; } = new List<CampaignBehaviorBase>();

        public void AddBehavior(CampaignBehaviorBase campaignBehavior) => CampaignBehaviors.Add(campaignBehavior);
    }

    public class MbEvent<T>
    {
        private readonly List<Action<T>> _listeners = new List<Action<T>>();

        /// <summary>
        /// The owner is dropped in this stub, while the game keeps it so that an owner's listeners
        /// can be cleared.
        /// </summary>
        public void AddNonSerializedListener(object owner, Action<T> action) => _listeners.Add(action);

        public void Invoke(T t)
        {
            foreach (Action<T> listener in _listeners)
            {
                listener(t);
            }
        }
    }

    public static class CampaignEvents
    {
        public static MbEvent<IMission> OnMissionStartedEvent { get; } = new MbEvent<IMission>();
    }
}
