/*
 * A singleton that switches on tutorial GameObjects by type. ActivateTutor does it at once. Each
 * DelayedTutor listens for the purchase event of its skill and records its type when that event
 * fires. When "StartDelayedTutor" is raised, every recorded type is activated and the record is
 * cleared. Listeners are attached in OnEnable and removed in OnDisable, so delayed tutors are only
 * recorded while the manager is enabled.
 */
using WELSANIA.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using LordAmbermaze.Core;


namespace LordAmbermaze.UI.Tutor
{
    public class ManyTutorsManager : SingletonOne<ManyTutorsManager>
    {
        /// <summary>
        /// The numbered comments mark underlying values; Unity stores serialized enum fields by
        /// number, so new members belong at the end.
        /// </summary>
        public enum ManyTutorType
        {
            CrystalTower, // 0
            ToxicCell,
            Sokoban,
            Lighting,
            Around,
            Time, // 5
            WideAttack,
            BowThrough,
            TowerSword,
            TowerBow,
            TowerInvincible, // 10
            TowerInputMess,
            TowerMana,
            FlyingCactus,
            FormPuzzle,
            ColorPuzzle, // 15
            LavaCell,    
            FastTower,
            LightEye,
            Bomb,
            FormPuzzle2, // 20
            FireTower,
            BombSlots
        }

        [System.Serializable]
        private class ManyTutor
        {
            public GameObject obj;
            public ManyTutorType type;
        }

        [System.Serializable]
        private class DelayedTutor
        {
            public ESkill skillType;
            public ManyTutorType type;

            public void StartListening()
            {
                // The event name embeds the skill's numeric value, so skill value 3 listens on
                // "Skill:bought:3". Whoever raises it must use this exact format.
                EventManager.StartListening($"Skill:bought:{(int) skillType}", Listener);
            }

            public void StopListening()
            {
                EventManager.StopListening($"Skill:bought:{(int) skillType}", Listener);
            }

            public void Listener()
            {
                // This goes through the static Instance, so the manager must exist when the
                // purchase event fires.
                Instance.RegisterDelayedTutor(type);
            }
        }

        [SerializeField] private ManyTutor[] tutors;
        [SerializeField] private DelayedTutor[] delayedTutors;

        /// <summary>
        /// Being a set, several purchases that map to the same type still activate that tutor only
        /// once.
        /// </summary>
        private HashSet<ManyTutorType> delayedTutorsSet = new HashSet<ManyTutorType>();

        private void OnEnable()
        {
            foreach (var delayedTutor in delayedTutors)
            {
                delayedTutor.StartListening();
            }

            EventManager.StartListening("StartDelayedTutor", ExecuteDelayedTutors);
        }

        private void OnDisable()
        {
            foreach (var delayedTutor in delayedTutors)
            {
                delayedTutor.StopListening();
            }

            EventManager.StopListening("StartDelayedTutor", ExecuteDelayedTutors);
        }

        public void ActivateTutor(ManyTutorType type)
        {
            // First throws when no entry has this type, so tutors needs an entry for every type
            // that gets activated.
            var t = tutors.First(tutor => tutor.type == type);
            t?.obj.SetActive(true);
        }

        public void RegisterDelayedTutor(ManyTutorType type)
        {
            delayedTutorsSet.Add(type);
        }

        private void ExecuteDelayedTutors()
        {
            foreach (var type in delayedTutorsSet)
                ActivateTutor(type);
            
            // Clearing after the loop means each recorded type runs once per StartDelayedTutor.
            delayedTutorsSet.Clear();
        }
    }
}
