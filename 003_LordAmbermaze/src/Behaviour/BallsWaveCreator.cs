/*
 * Runs a multi-turn attack that sends rows of spike balls across a 14-column strip of the battle
 * ground, with one gap column left open in each row. Init must run first, then Attack is called
 * once per turn. Attack counts down a random wait and shows preview markers one turn before a row
 * spawns. It then spawns the row and shifts the gap two columns. The first gap is aimed near the
 * player's next position, and existedBalls tracks live balls, so the attack reports completion
 * only after maxWaves rows have spawned and every ball has been removed by its collider callback.
 */
using System.Collections;
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Physics;
using UnityEngine;
using System.Linq;

namespace LordAmbermaze.Behaviour
{
    public class BallsWaveCreator : MonoBehaviour, IAttackPattern
    {
        [SerializeField] private GameObject _ballPrefab;
        [SerializeField] private GameObject[] _ballPreviewPrefabs;

        /// <summary>
        /// Left end of the row in battle-local units; column i sits i units to its right, so
        /// columns 0..13 span x from -6.5 to 6.5.
        /// </summary>
        private Vector2 startSpawnPos = new Vector2(-6.5f, 2.5f);
        private int maxWidth = 14;
        private BattleManager _battleManager;
        
        private Queue<GameObject> _ballsQueue = new Queue<GameObject>();


        /// <summary>
        /// Column left open in the next row; direction is how many columns the gap shifts per row,
        /// and Rotate negates it.
        /// </summary>
        private int lastWindow = 5;
        private int direction = 2;

        /// <summary>
        /// Turns to wait before the next row; Init and every spawned row replace it through
        /// RefreshWait, so the inspector value does not survive.
        /// </summary>
        [SerializeField] private int _waitTurns = 1;
        [SerializeField] private int _maxWaitTurns = 4;
        private int _waitedTurns;

        public void Init()
        {
            _battleManager = GetComponentInParent<BattleManager>();

            RefreshWait();
        }

        /// <summary>
        /// Balls still alive; each one removes itself in the SpikeBallCollider callback set up in
        /// CreateBall, and Attack reports completion only once this list is empty.
        /// </summary>
        private List<GameObject> existedBalls = new List<GameObject>();
        private int maxWaves = 2;
        private int curWaves;
        private bool firstWave = true;

        private void RefreshWindow()
        {
            firstWave = false;
            // Converts the player's next world x to a column relative to the row start, then adds
            // a random offset of -2..2, because the integer Range(0, 5) gives 0..4. Example: a
            // player at battle x 0.5 gives 0.5 + 6.5 = 7, so the gap lands in 5..9; the clamp
            // keeps it within 0..13.
            lastWindow = (int)(_battleManager.BattleGround.PlayerNextPos.x - startSpawnPos.x - _battleManager.BattleGround.BattleTransform.position.x) + UnityEngine.Random.Range(0, 5) - 2;
            lastWindow = Mathf.Clamp(lastWindow, 0, maxWidth - 1);
        }

        public void PrepareWave(int[] windows)
        {
            // Shows a marker on every column that will get a ball; _ballPreviewPrefabs is indexed
            // by column, so it needs at least maxWidth entries, and positions are world space,
            // hence the BattleTransform offset.
            for(int i = 0; i < maxWidth; i++)
            {
                if(!windows.Contains(i))
                {
                    Vector2 spawnPosition = startSpawnPos + Vector2.right * i + (Vector2)_battleManager.BattleGround.BattleTransform.position;
                    GameObject preview = _ballPreviewPrefabs[i];
                    preview.transform.position = spawnPosition;
                    preview.SetActive(true);
                }
            }
        }

        private void RefreshVariables()
        {
            firstWave = true;
            curWaves = 0;
        }

        private void ClearPreview()
        {
            foreach(GameObject prev in _ballPreviewPrefabs)
            {
                prev.SetActive(false);
            }
        }

        private int GetRandomNumber()
        {
            // Yields 1 with 70% chance, 2 with 15% and 3 with 15%.
            float rand = UnityEngine.Random.Range(0f, 1f);
            if(rand < 0.7f)
            {
                return 1;
            }
            else if(rand < 0.85f)
            {
                return 2;
            }
            return 3;
        }

        private void RefreshWait()
        {
            _waitTurns = GetRandomNumber();
        }

        public bool Attack()
        {
            // All rows have spawned: return false until every ball is gone, then reset firstWave
            // and curWaves for the next run and report done.
            if(curWaves >= maxWaves)
            {
                if(existedBalls.Count == 0)
                {
                    RefreshVariables();
                }
                return existedBalls.Count == 0;
            }
            ClearPreview();

            // Counting phase: on the call where the count reaches _waitTurns the previews appear,
            // and the next call spawns the row. Example: with _waitTurns 1, the first call shows
            // previews and the second spawns.
            if(_waitedTurns < _waitTurns)
            {
                _waitedTurns++;

                if(_waitedTurns == _waitTurns)
                {
                    // Only the first row of a run is aimed at the player; later gaps follow the
                    // shifting pattern below.
                    if(firstWave == true)
                    {
                        RefreshWindow();
                    }
                    PrepareWave(new int[] { lastWindow });
                }
                return false;
            }
            else
            {
                _waitedTurns = 0;
                RefreshWait();
                CreateWave(new int[] { lastWindow });
            }
            // Shift the gap by direction. Reverse when the shift would leave 0..13; otherwise
            // reverse on a coin flip, but only if the reversed shift stays in range. Example: gap
            // 12 heading +2 would reach 14, so it reverses and becomes 10.
            if(lastWindow + direction >= maxWidth || lastWindow + direction < 0)
            {
                Rotate();
            }
            else if(UnityEngine.Random.Range(0, 2) == 0 && lastWindow - direction >= 0 && lastWindow - direction < maxWidth)
            {
                Rotate();
            }
            lastWindow += direction;
            return false;
        }

        private void Rotate()
        {
            direction *= -1;
        }

        public void CreateWave(int[] windows)
        {
            for(int i = 0; i < maxWidth; i++)
            {
                if(!windows.Contains(i))
                {
                    // Local to BattleTransform; CreateNewBall adds the parent position for the
                    // world-space spawn.
                    Vector2 spawnPosition = startSpawnPos + Vector2.right * i;
                    CreateBall(spawnPosition);
                }
            }
            curWaves++;
        }

        private void CreateBall(Vector2 pos)
        {
            GameObject ball = GetBall(pos);
            ball.SetActive(true);

            IMonster monster = ball.GetComponent<IMonster>();

            ball.transform.localPosition = pos;
            existedBalls.Add(ball);
            // When the ball's collider fires this callback, the ball leaves existedBalls,
            // unregisters and is destroyed, which is what lets Attack finish.
            ball.GetComponentInChildren<SpikeBallCollider>().Init(() => {
                EffectsManager.Instance.CreateEffect(EffectType.dust_puff, ball.transform.position);
                existedBalls.Remove(ball);
                monster.Unregister();
                Destroy(ball);
            }, ball.transform);
            _battleManager.NonInitRegister(monster);
            ball.SetActive(true);
        }

        private GameObject GetBall(Vector2 pos)
        {
            return CreateNewBall(pos);
        }

        private GameObject CreateNewBall(Vector2 localSspawnPosition)
        {
            Transform parent = _battleManager.BattleGround.BattleTransform;
            Vector2 pos = localSspawnPosition + (Vector2)parent.transform.position;
            EffectsManager.Instance.CreateEffect(EffectType.magic_apear, pos);
            GameObject ball = MonoBehaviour.Instantiate(_ballPrefab, pos, Quaternion.identity, parent);
            
            _battleManager.InitMonster(ball.GetComponent<IMonster>());

            return ball;
        }

        /// <summary>
        /// maxWaves is 2 until this is called; any difficulty other than medium or hard gets 4.
        /// </summary>
        public void SetAttackDifficulty(AttackDifficulty difficulty)
        {
            switch (difficulty)
            {
                case AttackDifficulty.medium:
                    maxWaves = 8;
                    break;

                case AttackDifficulty.hard:
                    maxWaves = 12;
                    break;

                default:
                    maxWaves = 4;
                    break;
            }
        }
    }
}
