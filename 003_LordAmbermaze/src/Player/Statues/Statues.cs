/*
 * Defines statue data and tracks which statues the player owns. StatuesConfig indexes the asset
 * configs by Id on Awake and hands itself to the player's StatuesManager. The manager builds one
 * Statue per config, then marks statues as bought from the saved StatuesState and from admin
 * settings. Each bought statue is flagged, recorded in the saved state and has its passive effect
 * added to the shared ActiveEffectsManager, so Init must run after the save data has loaded.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.Armors;
using LordAmbermaze.Player.State;
using LordAmbermaze.UI.Admin;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ArmorList = LordAmbermaze.Player.ActiveEffects.LordAmbermaze.Player.Armors.ArmorList;

namespace LordAmbermaze.Player.Statues
{
    [CreateAssetMenu(fileName = "StatueConfig", menuName = "ScriptableObjects/StatueConfig", order = 1)]
    public class StatueConfig : ScriptableObject
    {
        public int Id;
        public Sprite Sprite;
        public string Description;
        public string[] DescriptionParams;
        Condition _condition;
        public Price[] Prices;
        public ArmorList.EffectConfig PassiveEffect;
        public Reward[] Rewards;
        public bool Hiiden;
        public bool NeedFind;
        public Condition[] BlockCondition;
        /// <summary>
        /// Built on first read and cached. The condition passes once the server-stored value under
        /// this statue's lock key is at least 1.
        /// </summary>
        public Condition Condition => _condition ?? (_condition = new Condition(StorageType.Server, $"Statue:lock:{Id}", 1, comparators.GreaterOrEqual));
    }

    public class StatuesConfig : Singleton<StatuesConfig>
    {
        public StatueConfig[] StatuesConfigs;
        Dictionary<int, StatueConfig> _statuesDict = new Dictionary<int, StatueConfig>();

        public override void Awake()
        {
            base.Awake();
            // ToDictionary throws if two configs share an Id, so Ids must be unique.
            _statuesDict = StatuesConfigs.ToDictionary(statueConfig => statueConfig.Id, statueConfig => statueConfig);
            // GameMaster.PlayerSystem must already exist when this Awake runs.
            GameMaster.PlayerSystem.StatuesManager.Init(this);
        }

        public StatueConfig GetConfig(int id)
        {
            // An unknown id leaves config at its default, so the method returns null.
            _statuesDict.TryGetValue(id, out var config);
            return config;
        }
    }

    [Serializable]
	public class StatuesState
    {
		public bool HaveStatue(int statueId)
		{
			return BoughtStatues.Contains(statueId);
		}

		public void OnBought(int statueId)
		{
			BoughtStatues.Add(statueId);
		}

        public HashSet<int> BoughtStatues = new HashSet<int>();
    }

    public class Statue
    {
        public ActiveEffect Effect { get; private set; }
        public StatueConfig Conf;
        public int Id => Conf.Id;
        public bool Bought { get; private set; }

        public Statue(StatueConfig conf)
        {
            if (conf.PassiveEffect != null)
                Effect = new ActiveEffect(conf.PassiveEffect);
            
            Conf = conf;
        }

        public bool IsStatueOpened()
        {   
            // Statues not marked NeedFind always count as opened. The rest test the server lock
            // key on each call.
            if (!Conf.NeedFind) return true;

            var condition = new Condition(StorageType.Server, $"Statue:lock:{Conf.Id}", 1, comparators.GreaterOrEqual);
            return condition.Test();
        }

        internal void Obtain()
        {
            Bought = true;
        }
    }

    public class StatuesManager
    {
        public List<Statue> Statues { get; } = new List<Statue>();
        StatuesState _statuesState;
        ActiveEffectsManager _effectsManager;

        public StatuesManager(ActiveEffectsManager effectsManager)
        {
            _effectsManager = effectsManager;
        }

        public void Init(StatuesConfig statueConfigs)
        {
            // Clearing first lets Init run again without duplicating statues.
            Statues.Clear();
            _statuesState = Storage.Instance.DataS.StatuesState;

            foreach (var config in statueConfigs.StatuesConfigs)
            {
                Statues.Add(new Statue(config));
            }

            Load(_statuesState);
        }

		void Load(StatuesState statuesState)
		{
			foreach (int id in statuesState.BoughtStatues)
			{
                Statue statue = GetStatue(id);
                if (statue == null) continue;
                AddStatue(statue);
            }

            foreach (var id in AdminSettings.GetBoughtStatuesStatues())
            {
                Statue statue = GetStatue(id);
                // Skipping statues that are already bought keeps an admin entry from adding the
                // same passive effect twice.
                if (statue == null || statue.Bought) continue;
                AddStatue(statue);
            }
        }

        public List<Statue> GetStatues()
        {
            // Sorts the shared list in place: opened statues first, then by ascending Id. With Ids
            // 3 (opened), 1 (closed) and 2 (opened), the result is 2, 3, 1. IsStatueOpened runs on
            // each comparison.
            Statues.Sort((statue1, statue2) =>
            {
                int value = -statue1.IsStatueOpened().CompareTo(statue2.IsStatueOpened());
                
                if (value == 0)
                    value = statue1.Id.CompareTo(statue2.Id);

                return value;
            });

            return Statues;
        }

        public bool HaveStatue(int statueId)
        {
            // Reads the saved state rather than the statue's Bought flag.
            return _statuesState.HaveStatue(statueId);
        }

        public Statue GetStatue(int statueId)
        {
            return Statues.FirstOrDefault(statue => statue.Id == statueId);
        }

        public void AddStatue(Statue statue)
        {
            statue.Obtain();
            _statuesState.OnBought(statue.Id);
            _effectsManager.AddEffect(statue.Effect);
        }

        internal void RemoveStatue(Statue statue)
        {
            Statues.Remove(statue);
        }
    }
}
