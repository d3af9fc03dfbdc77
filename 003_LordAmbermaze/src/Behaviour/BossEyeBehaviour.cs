/*
 * Runs a two-phase boss that acts once per battle turn and reacts to hits, bomb falls and minion
 * deaths. In phase 1 the boss only waits. A hit flags a minion wave, and MakeMove first shows
 * previews of the spawn cells and then, on a later move, jumps and spawns the minions. While
 * minions live, the boss sleeps and bomb skills stay locked. Once the shield is low enough on a
 * hit, phase 2 takes over and loops through laser and jump attacks. Stuns open the body and drop
 * invincibility, and OnTurnFinished counts stuns down and spawns teeth at the player's predicted
 * cell. Init must run before any move, because it finds every collaborator and builds the phase 2
 * action list.
 */
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Animations;
using LordAmbermaze.Attackers;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Player;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class BossEyeBehaviour : MonoBehaviour, IBehaviour, IHaveOnDeathEvent
    {
        public Vector2 MoveVector { get; private set; }
        /// <summary>
        /// Damage that every jump attack deals through GetDamageDetails: 99 points from the enemy
        /// group, typed as boss damage.
        /// </summary>
        private protected DamageDetails _damageDetails = new DamageDetails(99, Group.Enemy,DamageType.BossDamage);
        /// <summary>
        /// Set from the move behaviour's maximum by RefreshMoveSteps and lowered by SpendMove.
        /// MakeMove does nothing while it is below 1.
        /// </summary>
        public int MovesRemain { get; private set; }

        public MinionSpawnArea[] minionSpawnAreas;
        public UnityEngine.GameObject _minionPrefab;

        private Collider2D[] _colliders = new Collider2D[0];
        /// <summary>
        /// Previews and spawn data are filled together in PrepareCreateAndWait. TryCreateMinion
        /// later reads the spawn data, and ClearMinionsPreview hides the previews.
        /// </summary>
        List<GameObject> _minionPreviews = new List<GameObject>();
        List<SpawnData> _spawnDatas = new List<SpawnData>();

        [SerializeField]
        private GameObject _toothPrefab;        
        [SerializeField]
        private GameObject _toothPlaceHolder;
        [SerializeField]
        private Transform[] _blowPositions;
        [SerializeField]
        private MultiBeamAttacker laserAttack;

        /// <summary>
        /// Inclusive cell bounds measured from the battle transform's position. A jump is rejected
        /// if any landing cell falls outside them.
        /// </summary>
        private int minX = -7;
        private int minY = -4;
        private int maxX = 7;
        private int maxY = 3;

        [SerializeField]
        private Transform fenceTransform;        
        [SerializeField]
        private Transform fenceCollider;        

        [SerializeField]
        private Transform[] explosionPlaces;

        [SerializeField]
        private Animator _innerBall;
        [SerializeField]
        private GameObject _openBody;
        [SerializeField]
        private GameObject _closeBody;

        [SerializeField]
        private Monsters.ColliderDamageTile attackBodyTile;

        [SerializeField]
        private GameObject _minionPreviewPrefab;

        /// <summary>
        /// Stun lengths are counted in finished turns. The tooth values set how many teeth a wave
        /// makes and how many turns pass before the next wave.
        /// </summary>
        int stunTimeOnBomb = 3;
        int stunTimeOnLaser = 2;
        int delaySinceToothCreation = 5;
        int maxCreatedTooth = 5;

        int _nextPhase;
        List<Vector2Int> possibleSpawnPoints = new List<Vector2Int>();

        /// <summary>
        /// When a phase 1 hit finds the shield at or below this value, the boss switches to phase
        /// 2.
        /// </summary>
        int changePhaseShield = 2;

        protected ICharacterEngine _characterEngine;
        private Battle.IBattleGround _battleGround;
        private Battle.IBattleManager _battleManager;
        private IBodyTiles _bodyTiles;
        protected ITileChecker _tileChecker;
        protected IMoveBehaviour _moveBehaviour;
        protected AnimationManager _animManager;
        protected Transform _moveTransform;
        protected bool _active;
        private WELSANIA.Core.IBlocker _blocker;
        protected AI.AIManager _aIManager;
        HashSet<Vector2Int> dropPositions = new HashSet<Vector2Int>();
        protected IEnumerable<SlotType> _obstacleSlots;
        private MainCharacter _player;
        private IHealth _health;
        private IShield _shield;

        private bool busy;

        /// <summary>
        /// The eight jump offsets, each two cells along one axis and one along the other.
        /// GetClosestJumpDirection tests them in this order, so the earlier offset wins a tie.
        /// </summary>
        private Vector2[] _directions = new Vector2[]
        {
            new Vector2(-2,1),
            new Vector2(-1,2),
            new Vector2(1, 2),
            new Vector2(2,1),
            new Vector2(-2,-1),
            new Vector2(-1, -2),
            new Vector2(1, -2),
            new Vector2(2, -1)
        };

        private Vector2 _startSpwnVector = new Vector2(-6.5f, 2.5f);
        private Vector2 _endSpwnVector = new Vector2(6.5f, -3.5f);

        Action[] phase1;
        Action[] phase2;
                
        private bool _stunned = false;
        int stunTime = 0;

        /// <summary>
        /// Set to true in Init. TryPrepareTooth checks it before it does any tooth work.
        /// </summary>
        bool _needCreateToothWave;
        bool _toothPrepared;
        bool _toothWaveCreated;

        /// <summary>
        /// createdTooth counts teeth in the current wave. turnsSinceToothCreation counts the pause
        /// turns after a full wave.
        /// </summary>
        int turnsSinceToothCreation;
        int createdTooth;

        Vector2 toothSpawnPoint = new Vector2();

        /// <summary>
        /// Goes up in CreateMinion and down in the death callback. No new minion wave is prepared
        /// while it is above zero.
        /// </summary>
        int minionsAlive = 0;
        bool needCreateEyes = false;
        bool createEyesPrepared = false;
        /// <summary>
        /// Starts at 1 and is set to 2 only by ChangePhase. It is never set back.
        /// </summary>
        int phase = 1;

        List<Environment.BossEyeTooth> _createdToothes = new List<Environment.BossEyeTooth>();

        private IHaveDamageEvent _damageEventHolder;
        private ResistanceManager _resistanceManager;
        private IResistance _invincible;
        
        /// <summary>
        /// True during the 0.3 s after a hit. While it is set, HandleStun leaves the stun alone and
        /// the delayed callback in OnHit clears it instead.
        /// </summary>
        private bool inHideStunProcess = false;

        /// <summary>
        /// On death, fires KillAll, hides the closed body and the tooth placeholder, clears the
        /// jump highlight and force-destroys every tracked tooth.
        /// </summary>
        public void OnDeathEvent()
        {
            EventManager.TriggerEvent(EventList.KillAll);
            _closeBody.SetActive(false);
            _toothPlaceHolder.SetActive(false);
            SetHighlight(false);
            foreach (Environment.BossEyeTooth tooth in _createdToothes)
            {
                tooth.ForceDestroy();
            }
        }

        /// <summary>
        /// Shows exactly one of the open and closed bodies and passes the same flag to the inner
        /// ball animator. The stun methods open the body when they drop invincibility, and
        /// DeactivateStun closes it.
        /// </summary>
        private void SetOpenBody(bool open)
        {
            _openBody.SetActive(open);
            _closeBody.SetActive(!open);
            _innerBall.SetBool("open", open);
        }

        /// <summary>
        /// _damageEventHolder stays null until Init has run, so on the first enable the OnHit
        /// subscription is left to Init.
        /// </summary>
        private void OnEnable()
        {
            EventManager.StartListening(EventList.TurnFinished, OnTurnFinished);
            EventManager.StartListening("BombFall", OnBombFall);
            if (_damageEventHolder != null)
            {
                _damageEventHolder.OnHit += OnHit;
            }
        }

        /// <summary>
        /// Besides unsubscribing, hides the placeholder and highlight and turns bomb skills back
        /// on, so a lock set by TryCreateMinion does not outlast the boss.
        /// </summary>
        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, OnTurnFinished);
            EventManager.StopListening("BombFall", OnBombFall);
            if (_damageEventHolder != null)
            {
                _damageEventHolder.OnHit -= OnHit;
            }
            _toothPlaceHolder.SetActive(false);
            SetHighlight(false);
            PlayerState.EnableBombSkills();
        }

        /// <summary>
        /// The order matters here. _battleManager must be found before its Blocker is read, and
        /// _moveBehaviour must be set before RefreshMoveSteps asks it for the move count. The boss
        /// starts invincible, and the fence is shown only when used_id() returns false.
        /// </summary>
        public virtual void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _moveTransform = moveTransform;
            _player = _moveTransform.parent.GetComponentInChildren<MainCharacter>();
            _aIManager = transform.GetComponentInParent<AI.AIManager>();
            _moveBehaviour = GetComponent<IMoveBehaviour>();
            _animManager = transform.GetComponentInChildren<AnimationManager>();
            _bodyTiles = _moveTransform.GetComponentInChildren<IBodyTiles>();
            _resistanceManager = _moveTransform.GetComponentInChildren<ResistanceManager>();
            _characterEngine = characterEngine;
            _health = GetComponentInChildren<IHealth>();
            _shield= GetComponentInChildren<IShield>();
            _tileChecker = tileChecker;
            _battleGround = _moveTransform.GetComponentInParent<Battle.IBattleGround>();
            _battleManager= _moveTransform.GetComponentInParent<Battle.IBattleManager>();
            _blocker = _battleManager.Blocker;
            _moveBehaviour.Init(_moveTransform, tileChecker.GetObstacleSlots());
 
            // Looks for a damage event source in the children first and falls back to the move
            // transform itself.
            _damageEventHolder = _moveTransform.GetComponentInChildren<IHaveDamageEvent>() ?? _moveTransform.GetComponent<IHaveDamageEvent>();
            _damageEventHolder.OnHit += OnHit;
            RefreshMoveSteps();
            _obstacleSlots = tileChecker.GetObstacleSlots();
            // Phase 2 moves run in this fixed loop: telegraph the laser, fire it, pick and
            // highlight a jump, then jump.
            phase2 = new Action[]
            {
                PrepareLaserAttack,
                LaserAttack,
                PrepareJump,
                MoveJump,
            };
            foreach (MinionSpawnArea spawnArea in minionSpawnAreas)
            {
                spawnArea.InitTiles();
            }

            // Builds the ring of offsets for tooth placement before the first turn ends.
            InitToothCreationPos();

            _needCreateToothWave = true;

            // The same resistance instance is added here and by OnHit and removed by the stun
            // methods, so the boss can be damaged only while stunned.
            _invincible = new InvincibleResistance();
            _resistanceManager.Add(_invincible);

            if (!this.GetComponent<Monsters.Monster>().used_id()) {
                ShowFence();
            }
        }

        private void SpawnBorderToothes()
        {
            int width = (int)Mathf.Abs(_startSpwnVector.x - _endSpwnVector.x);
            int height = (int)Mathf.Abs(_startSpwnVector.y - _endSpwnVector.y);

            for (int i = 0; i <= width; i++)
            {
                for (int j = 0; j <= height; j++)
            {
                    if (i == 0 || j == 0 || i == width || j == height)
                    {
                        Vector2 newPos = new Vector2(i, -j) + _startSpwnVector + (Vector2)_battleGround.BattleTransform.position;
                            CreateTooth(newPos, false);
                        }
                    }
                }
            }
            
        /// <summary>
        /// In phase 1, an earlier preview leads to the spawning jump. Otherwise a pending hit leads
        /// to a preview, and failing both the boss waits. When minions are still alive, the preview
        /// and jump methods return without acting and their flags stay set, so they are tried again
        /// on the next move.
        /// </summary>
        public void MakeMove()
        {
            if (MovesRemain < 1)
            {
                return;
            }
            if (phase == 1)
            {
                if (createEyesPrepared)
                {
                    CreationJump();
                    return;
                }
                if (needCreateEyes)
                {
                    PrepareCreateAndWait();
                    return;
                }
                WaitTurn();
                return;
            }
            // A stunned phase 2 boss waits, and _nextPhase does not advance, so the loop resumes
            // where it stopped.
            if (_stunned)
            {
                WaitTurn();
                return;
            }
            phase2[_nextPhase]?.Invoke();
            // Wraps around the four-step loop. With a length of 4, index 3 goes back to 0, so the
            // order is 0, 1, 2, 3, 0.
            _nextPhase = _nextPhase == phase2.Length - 1 ? 0 : _nextPhase + 1;
        }

        /// <summary>
        /// Plays one medium explosion at each listed place, 0.2 s apart, with the first also
        /// delayed 0.2 s.
        /// </summary>
        IEnumerator ExplosionSequence()
        {
            foreach (Transform explosionTransform in explosionPlaces)
            {
                yield return new WaitForSeconds(0.2f);
                Singleton<EffectsManager>.Instance.CreateEffect(EffectType.explosion_medium, explosionTransform.position);
            }
        }

        /// <summary>
        /// The phase is copied before ChangePhase can run. A hit in phase 1 that triggers the
        /// switch still sets needCreateEyes in the delayed callback, but phase 2 moves never read
        /// that flag. Invincibility comes back at once, and the stun ends 0.3 s later.
        /// </summary>
        private void OnHit(DamageDetails damageDetails)
        {
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.explosion_big, _animManager.transform.position);
            StartCoroutine(ExplosionSequence());
            int localPhase = phase;
            _resistanceManager.Add(_invincible);
            inHideStunProcess = true;
            Utils.SetTimeOut(() =>
            {
                inHideStunProcess = false;
                DeactivateStun();
                if (localPhase != 2)
                {
                    needCreateEyes = true;
                }
            }, 0.3f);
            // The shield is read as it stands when the hit event fires. Each phase 1 hit also
            // raises the wave size by one, capped at 7, so it goes 5, 6, 7, 7.
            if (phase != 2) {
                if (_shield.CurrentShield <= changePhaseShield)
                {
                    ChangePhase();
                }
                maxCreatedTooth = Mathf.Clamp(maxCreatedTooth + 1, 5, 7);
            }
        }

        private void ChangePhase()
        {
            phase = 2;
            HideFence();
        }

        /// <summary>
        /// The fence sprites fade over 0.3 s, but the collider is turned off at once, so the fenced
        /// area opens before the fade ends. The fence object itself stays active.
        /// </summary>
        private void HideFence()
        {
            var spriteRenderers = fenceTransform.GetComponentsInChildren<SpriteRenderer>();
            foreach (var sr in spriteRenderers)
            {
                sr.DOFade(0f, 0.3f);
            }
            fenceCollider.gameObject.SetActive(false);
        }

        private void ShowFence()
        {
            fenceTransform.gameObject.SetActive(true);
            fenceCollider.gameObject.SetActive(true);
        }

        /// <summary>
        /// Closes the body, stops the stun animation and clears the stun state. Invincibility is
        /// not restored here; OnHit restores it.
        /// </summary>
        private void DeactivateStun()
        {
            SetOpenBody(false);
            _animManager.SetParameter(AnimParam.stun, false);
            _stunned = false;
            stunTime = 0;
        }

        /// <summary>
        /// Reacts to the global BombFall event. It plays an explosion at each blow position and
        /// stuns the boss for stunTimeOnBomb turns.
        /// </summary>
        private void OnBombFall()
        {
            foreach (Transform blowPosition in _blowPositions)
            {
                Singleton<EffectsManager>.Instance.CreateEffect(EffectType.explosion, blowPosition.position);
            }
            
            AddStun();
        }

        /// <summary>
        /// Does nothing once health is at or below zero. The order matters: the stun counts down
        /// first, then the tooth prepared on an earlier turn is spawned, and then the next one is
        /// prepared. Each tooth therefore appears one turn end after its placeholder.
        /// </summary>
        void OnTurnFinished()
        {
            if (_health.CurrentHealth <= 0f)
            {
                return;
            }
            HandleStun();

            CreateTooth();

            TryPrepareTooth();
        }

        /// <summary>
        /// Counts down and ends the stun only when the count is already 0. Starting from 3, the
        /// turn ends leave it at 2, 1 and 0, and the fourth one ends the stun, unless a hit's 0.3 s
        /// window is still open.
        /// </summary>
        void HandleStun()
        {
            if (_stunned)
            {
                if (stunTime > 0)
                {
                    stunTime--;
                }
                else
                {
                    if (!inHideStunProcess)
                    {
                        DeactivateStun();
                    }
                }
            }
        }

        /// <summary>
        /// The wave counter goes up even if the overload below finds the tile occupied and spawns
        /// nothing.
        /// </summary>
        void CreateTooth()
        {
            if (_toothPrepared)
            {
                _toothPrepared = false;
                _toothPlaceHolder.SetActive(false);
                CreateTooth(toothSpawnPoint);
                createdTooth++;
            }
        }

        /// <summary>
        /// Prepares one tooth per turn until the wave reaches maxCreatedTooth, then counts pause
        /// turns. With the values 5 and 5, five turns prepare teeth, the fifth pause turn resets
        /// both counters, and the next turn prepares again.
        /// </summary>
        void TryPrepareTooth()
        {
            if (_needCreateToothWave)
            {
                if (createdTooth < maxCreatedTooth)
                {
                    PrepareTooth();
                }
                else
                {
                    turnsSinceToothCreation++;
                    if (turnsSinceToothCreation >= delaySinceToothCreation)
                    {
                        createdTooth = 0;
                        turnsSinceToothCreation = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Picks how many minions to spawn as 1 plus the shield lost so far, but never more than
        /// the number of spawn areas, and uses at most one random area for each. With a maximum of
        /// 5 and a current value of 3, three shuffled areas each get one preview.
        /// </summary>
        private void PrepareCreateAndWait()
        {
            if (minionsAlive > 0)
            {
                return;
            }

            busy = true;
            createEyesPrepared = true;
            needCreateEyes = false;
            _spawnDatas.Clear();

            List<MinionSpawnArea> allMinions = minionSpawnAreas.ToList();
            Utils.Shuffle(allMinions);

            int createdMinions = 0;
            int shield = _shield.MaxShield - _shield.CurrentShield;
            int needMinions = 1 + shield;
            foreach (MinionSpawnArea spawnArea in allMinions)
            {
                SpawnData data = getSpawnDatas(spawnArea);
                _spawnDatas.Add(data);
                GameObject instance = Instantiate(_minionPreviewPrefab, data.position, Quaternion.identity, transform);
                _minionPreviews.Add(instance);
                createdMinions++;
                if (createdMinions >= needMinions)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Puts the minion under the battle transform, faces it in the area's first direction,
        /// hooks its death to OnMinionDeath and registers it with the battle manager so it takes
        /// turns.
        /// </summary>
        public void CreateMinion(SpawnData spawnData)
        {
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.magic_apear, spawnData.position);
            GameObject instance = Instantiate(_minionPrefab, spawnData.position, Quaternion.identity, _battleGround.BattleTransform);

            Monsters.Monster monster = instance.GetComponent<Monsters.Monster>();
            Monsters.DeathEvent deathEvent = instance.GetComponent<Monsters.DeathEvent>();
            instance.GetComponent<Monsters.MoveBehaviour.BehaviourTwoWays>().SetDirection(Utils.DirectionToVector(spawnData.direction));
            deathEvent.SetCallback(OnMinionDeath);
            _battleManager.Register(monster);
            minionsAlive++;
        }

        /// <summary>
        /// Only the last minion's death wakes the boss and unlocks bombs.
        /// </summary>
        void OnMinionDeath()
        {
            minionsAlive--;
            if (minionsAlive == 0)
            {
                _animManager.SetParameter(AnimParam.sleep, false);
                PlayerState.EnableBombSkills();
            }
        }

        /// <summary>
        /// Blocks Generation until the jump animation finishes and TryCreateMinion unblocks it. The
        /// flags are reset right away, so the jump is not repeated on the next move.
        /// </summary>
        private void CreationJump()
        {
            if (minionsAlive > 0) { return; }
            _blocker.Block(Blocks.Generation);
            ClearMinionsPreview();
            _animManager.Play(AnimTypes.jump, () => { TryCreateMinion(); });
            busy = false;
            createEyesPrepared = false;
        }

        /// <summary>
        /// Checks each previewed cell again at spawn time, because the board may have changed since
        /// the preview. A cell that is no longer empty, holds a battle collider or is the player's
        /// next cell is skipped, so fewer minions, or none, can appear.
        /// </summary>
        void TryCreateMinion()
        {
            foreach (SpawnData spawnData in _spawnDatas)
            {
                Vector2 pos = spawnData.position;
                TileData tileData = _battleGround.GetTileData(pos);
                IBattleCollider blockObject = _battleGround.CheckComponent<IBattleCollider>(pos);
                Vector2 playerPos = _battleGround.PlayerNextPos;
                if (tileData.slotType == SlotType.Empty && blockObject == null && pos != playerPos)
                {
                    CreateMinion(spawnData);
                }
            }
            // When any minion came up, the boss sleeps and bombs are locked until OnMinionDeath
            // counts the minions back to zero.
            if (minionsAlive > 0)
            {
                _animManager.SetParameter(AnimParam.sleep, true);
            }

            

            if (minionsAlive > 0)
            {
                PlayerState.DisableBombSkills();
            }

            _blocker.Unblock(Blocks.Generation);
        }

        /// <summary>
        /// Previews are deactivated rather than destroyed. Cell colours tagged with this instance's
        /// id are cleared as well.
        /// </summary>
        private void ClearMinionsPreview()
        {
            foreach (GameObject obj in _minionPreviews)
            {
                obj.SetActive(false);
            }
            _minionPreviews.Clear();
            SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(GetInstanceID());
        }

        public void RemoveEffects()
        {
            laserAttack.Clear();
        }

        /// <summary>
        /// The laser takes two moves. This move only telegraphs it, and on the next one LaserAttack
        /// fires it.
        /// </summary>
        private void PrepareLaserAttack()
        {
            laserAttack.PrepareAttack();
            busy = true;
        }

        private void LaserAttack()
        {
            // When the attack finishes, its callback stuns the boss for stunTimeOnLaser turns.
            laserAttack.Attack(Vector2.zero, AddStunOnLAser);
            busy = false;
        }

        private void AddStunOnLAser()
        {
            SetOpenBody(true);
            _resistanceManager.Remove(_invincible);
            _stunned = true;
            stunTime = stunTimeOnLaser;
            _animManager.SetParameter(AnimParam.stun, true);
        }

        /// <summary>
        /// Same as the laser stun, but it also starts a looping sound and lasts stunTimeOnBomb
        /// turns.
        /// </summary>
        private void AddStun()
        {
            SoundManager.PlaySound(SoundType.boss_eye_attackd, startLoop:true);
            SetOpenBody(true);
            _resistanceManager.Remove(_invincible);
            _stunned = true;
            stunTime = stunTimeOnBomb;
            _animManager.SetParameter(AnimParam.stun, true);
        }

        /// <summary>
        /// Tries up to 20 more recalculations until the tile checker reports that the jump can be
        /// made. If none succeeds, the last direction is kept and highlighted anyway.
        /// </summary>
        private void PrepareJump()
        {
            RecalcDirection();
            for (int i = 0; i < 20; i++)
            {
                if (_tileChecker.CouldMove())
                {
                    break;
                }
                RecalcDirection();
            }
            SetHighlight(true);
            busy = true;
        }
        void RecalcDirection()
        {
            MoveVector = GetClosestJumpDirection();
            _tileChecker.UpdateChecker(MoveVector);
        }

        /// <summary>
        /// Each offset is scored by its landing cell closest to the player and is dropped if any of
        /// its cells leaves the bounds. Because the local copies start from the overall best, an
        /// offset wins only by strictly beating it. The search stops once a cell sits exactly on
        /// the player. If every offset leaves the bounds, the result is Vector2.zero.
        /// </summary>
        Vector2 GetClosestJumpDirection()
        {
            Vector2 playerPos = PlayerPos;
            float minDistance = float.MaxValue;
            Vector2 bestMove = Vector2.zero;
            foreach (Vector2 move in _directions)
            {
                List<Vector2> cells = attackBodyTile.GetCheckCells(move, transform.position);
                Vector2 bestMoveLocal = bestMove;
                float minDistanceLocal = minDistance;
                bool notWorking = false;
                foreach (Vector2 cell in cells)
                {
                    Vector2 relativePos = cell - (Vector2)_battleGround.BattleTransform.position;
                    if (relativePos.x > maxX || relativePos.y > maxY || relativePos.x < minX || relativePos.y < minY)
                    {
                        notWorking = true;
                        break;
                    }
                    float dist = (playerPos - cell).magnitude;
                    if (dist < minDistanceLocal)
                    {
                        bestMoveLocal = move;
                        minDistanceLocal = dist;
                    }
                }
                if (!notWorking)
                {
                    bestMove = bestMoveLocal;
                    minDistance = minDistanceLocal;
                }
                if (minDistance == 0)
                {
                    break;
                }
            }
            return bestMove;
        }

        /// <summary>
        /// busy is cleared at once, while the landing checks run later in the jump's completion
        /// callback.
        /// </summary>
        private void MoveJump()
        {
            SetHighlight(false);
            _animManager.Play(AnimTypes.jump, null);
            SoundManager.PlaySound(SoundType.boss_eye_jump);
            _characterEngine.Jump(() => {
                CheckEnemyColliders();
                JumpAttack();
            });
            busy = false;
        }
        

        void JumpAttack()
        {
            IEnumerable<IBattleCollider> colliders = GetAttackedColliders(Vector2.zero);
            DoDamage(colliders);
        }

        /// <summary>
        /// A HashSet is used so that a collider covering several landing cells is hit only once.
        /// </summary>
        protected IEnumerable<IBattleCollider> GetAttackedColliders(Vector2 moveVector)
        {
            foreach (Collider2D collider in _colliders)
            {
                collider.enabled = false;
            }
            HashSet<IBattleCollider> attackedColliders = new HashSet<IBattleCollider>();
            foreach (Vector2 cell in attackBodyTile.GetCheckCells(moveVector, transform.position))
            {
                IEnumerable<IBattleCollider> list = _battleManager.BattleGround.CheckComponents<IBattleCollider>(cell);
                foreach (IBattleCollider col in list)
                {
                    attackedColliders.Add(col);
                }
            }
            foreach (Collider2D collider in _colliders)
            {
                collider.enabled = true;
            }
            return attackedColliders;
        }

        /// <summary>
        /// A player within 0.1 of any landing cell gets the Pit effect forced on them, on top of
        /// the jump damage.
        /// </summary>
        void CheckEnemyColliders()
        {
            List<Vector2> cells = attackBodyTile.GetCheckCells(Vector2.zero, transform.position);
            foreach (Vector2 cell in cells)
            {
                if ((PlayerPos - cell).magnitude < 0.1f)
                {
                    _player.GetComponentInChildren<Battle.ICellEffector>().ForceEffect("Pit");
                }
            }
        }

        /// <summary>
        /// Larger waves get longer-lived teeth: 5 gives 27, 6 gives 30 and 7 gives 33. Any other
        /// wave size gets the default of 0, which the clamp raises to 27.
        /// </summary>
        int GetLifeTime()
        {
            Dictionary<int, int> map = new Dictionary<int, int>();
            map.Add(5, 27);
            map.Add(6, 30);
            map.Add(7, 33);
            return Mathf.Clamp(map.GetValueOrDefault(maxCreatedTooth), 27, 50);
        }

        /// <summary>
        /// Spawns only on an empty slot. Each tooth is tracked so that OnDeathEvent can
        /// force-destroy it.
        /// </summary>
        public void CreateTooth(Vector2 pos, bool limitedLifeTime=true)
        {
            TileData tileData = _battleGround.GetTileData(pos);
            if (tileData.slotType != SlotType.Empty)
            {
                return;
            }
            Transform parent = _battleManager.BattleGround.BattleTransform;
            Environment.BossEyeTooth newTooth = GameObject.Instantiate(_toothPrefab, pos, Quaternion.identity, parent).GetComponent<Environment.BossEyeTooth>();
            newTooth.Init(this, GetLifeTime(), limitedLifeTime);
            _createdToothes.Add(newTooth);
        }

        /// <summary>
        /// Called back by a tooth so that the tracking list stays in step with the board.
        /// </summary>
        public void ToothDestroyed(Environment.BossEyeTooth tooth)
        {
            _createdToothes.Remove(tooth);
        }

        /// <summary>
        /// Skips the turn when a tooth already stands on the player's predicted cell. Otherwise it
        /// stores that cell and shows the placeholder there until the next turn end.
        /// </summary>
        private void PrepareTooth()
        {
            var comp = _battleGround.CheckComponent<Environment.BossEyeTooth>(_battleGround.PlayerNextPos);
            if (comp != null)
            {
                return;
            }

            _toothPrepared = true;
            toothSpawnPoint = _battleGround.PlayerNextPos;
            _toothPlaceHolder.SetActive(true);
            _toothPlaceHolder.transform.position = toothSpawnPoint;
        }

        Vector2 GetToothCreationPos()
        {
            Vector2 startPos = _battleGround.PlayerNextPos - Vector2.one * 2;
            List<Vector2Int> viablePos = possibleSpawnPoints.ToList();
            while (viablePos.Count > 0)
            {
                Vector2 pos = Utils.RandPop(viablePos) + startPos;
                TileData tileData = _battleGround.GetTileData(pos);
                Misc.NoDrop noDrop = _battleGround.CheckComponent<Misc.NoDrop>(pos);
                if (tileData.slotType == SlotType.Empty && noDrop == null)
                {
                    return pos;
                }
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Collects the 16 border offsets of a 5 by 5 square, from 0 to 4 on both axes, leaving out
        /// the 9 inner cells.
        /// </summary>
        void InitToothCreationPos()
        {
            int size = 4;
            for (int i = 0; i <= size; i++)
            {
                for (int j = 0; j <= size; j++)
                {
                    if (i == 0 || i == size || j == 0 || j == size)
                    {
                        possibleSpawnPoints.Add(new Vector2Int(i, j));
                    }
                }
            }
        }

        /// <summary>
        /// Candidates exclude the cell the player stands on or is about to enter. The minion always
        /// takes the area's first direction.
        /// </summary>
        private SpawnData getSpawnDatas(MinionSpawnArea spawnArea)
        {
            IEnumerable<Vector2> cells = spawnArea.Tiles.Where(vector => !Mathf.Approximately(Vector2.Distance(PlayerPos, vector), 0));
            Vector2Int playerPos = (PlayerPos - (Vector2)_battleGround.BattleTransform.position).ToVector2Int();
            removeCellsAround(playerPos, false);
            Vector2 pos = Utils.Rand(cells);
            return new SpawnData() { direction = spawnArea.directions[0], position = pos };
        }

        private void removeCellsAround(Vector2Int pos, bool big)
        {
            int distance = 1;
            int startX = pos.x - distance;
            int endX = pos.x + (big ? distance * 2 : distance);
            for (int i = startX; i <= endX; i++)
            {
                int startY = pos.y - distance;
                int endY = pos.y + (big ? distance * 2 : distance);
                for (int j = startY; j <= endY; j++)
                {
                    dropPositions.Remove(new Vector2Int(i, j));
                }
            }
        }

        private bool CheckVectorOut()
        {
            Vector2 newPos = (Vector2)(_moveTransform.position - _battleGround.BattleTransform.position) + MoveVector;
            Vector2[] corrections = new Vector2[]
            {
                    Vector2.zero, 
                    Vector2.one, 
                    Vector2.right, 
                    Vector2.down
            };

            foreach (Vector2 correction in corrections)
            {
                Vector2 corrected = newPos + correction;
                if (
                    corrected.x > maxX ||
                    corrected.y > maxY ||
                        corrected.x < minX ||
                        corrected.y < minY)
                {
                    return true;
                }
            }
            
            return false;
        }

        private void RecalcMoveDirection()
        {
            Vector2[] corrections = new Vector2[]
            {
                    Vector2.zero,
                    Vector2.one,
                    Vector2.right,
                    Vector2.down
            };

            foreach (Vector2 correction in corrections)
            {
                MoveVector = _aIManager.GetMoveDirectionToPlayer((Vector2)_moveTransform.position + correction, _obstacleSlots);
                if (!CheckVectorOut())
                {
                    _tileChecker.UpdateChecker(MoveVector);
                    return;
                }
            }
        }

        private void TryMoveToPlayer()
        {
            MoveToPlayer();
        }

        private void MoveToPlayer()
        {
            RecalcMoveDirection();
            _animManager.Play(AnimTypes.move, null);
            _characterEngine.Move(() =>
            {
                _animManager.SetParameter(AnimParam.move, false);
            });
        }

        /// <summary>
        /// A next position of exactly zero is taken to mean there is none, so the current position
        /// is used instead. A real next cell at the world origin would also fall back this way.
        /// </summary>
        public Vector2 PlayerPos
        {
            get
            {
                if (_battleGround.PlayerNextPos == Vector2.zero)
                {
                    return _player.CurrentPos;
                }
                else
                {
                    return _battleGround.PlayerNextPos;
                }
            }
        }

        /// <summary>
        /// Only waits and plays the stun animation. It does not set _stunned or start a stun timer.
        /// </summary>
        public void OnExplosion()
        {
            _characterEngine.Wait();
            _animManager.SetParameter(AnimParam.stun, true);
        }

        private void WaitStun()
        {
            _animManager.SetParameter(AnimParam.stun, true);
            _characterEngine.Wait();
            busy = true;
        }

        private void AwakeStun()
        {
            _animManager.SetParameter(AnimParam.stun, false);
            _characterEngine.Wait();
            busy = false;
        }

        /// <summary>
        /// Blinks red on the cells the chosen jump will cover. Both calls are keyed by this
        /// instance's id, so turning it off clears the same cells.
        /// </summary>
        private void SetHighlight(bool active)
        {
            if (active)
            {
                SingletonOne<CellHighlightManager>.Instance.PermanentBlinkCells(GetInstanceID(), attackBodyTile.GetMoveCells(MoveVector), CellHighlightType.Red);
            }
            else
            {
                SingletonOne<CellHighlightManager>.Instance.RemovePermanentBlinkCells(GetInstanceID());
            }
        }

        /// <summary>
        /// Virtual, so a subclass can replace the damage that DoDamage applies.
        /// </summary>
        protected virtual DamageDetails GetDamageDetails()
        {
            return _damageDetails;
        }

        /// <summary>
        /// Null entries in the collection are skipped.
        /// </summary>
        protected void DoDamage(IEnumerable<IBattleCollider> attackedColliders)
        {
            foreach (IBattleCollider collider in attackedColliders)
            {
                collider?.Hit(GetDamageDetails());
            }
        }

        private void WaitTurn()
        {
            _characterEngine.Wait();
        }

        /// <summary>
        /// Always returns true after spending the turn on a wait.
        /// </summary>
        public bool Wait()
        {
            _characterEngine.Wait();
            return true;
        }

        protected void Attack(Action onAttack = null)
        {
            _characterEngine.PrepareAttack(null, true);
        }

        protected void Move()
        {
            _animManager.Play(AnimTypes.move, null);
            _characterEngine.Move(() =>
            {
                _animManager.SetParameter(AnimParam.move, false);
            });
        }

        protected void MetObstacle()
        {
            _characterEngine.MetObstacle();
        }

        protected virtual void Connect()
        {
            _characterEngine.TryConnect();
        }

        public virtual void OnMoveDone()
        {
            _moveBehaviour.OnMoveDone();
        }

        /// <summary>
        /// True only when exactly one move remains.
        /// </summary>
        protected bool HaveMaxMoves()
        {
            return MovesRemain == 1;
        }

        /// <summary>
        /// When all is true, spends everything and leaves 0. Otherwise it subtracts 1, so a call at
        /// 0 leaves -1, which MakeMove also treats as no moves.
        /// </summary>
        public void SpendMove(bool all = false)
        {
            int spendMove = all ? MovesRemain : 1;
            MovesRemain -= spendMove;
        }

        /// <summary>
        /// Must run after _moveBehaviour is set, which Init ensures.
        /// </summary>
        public void RefreshMoveSteps()
        {
            MovesRemain = _moveBehaviour.GetMaxMoves();
        }

        /// <summary>
        /// Stores the active flag and passes the change on to the move behaviour.
        /// </summary>
        public virtual void OnChangeState(bool active)
        {
            _active = active;
            _moveBehaviour.OnChangeState(active);
        }

        bool AvailableCreate(Vector2 deltaPos)
        {
            Vector2 checkPos = (Vector2)_moveTransform.position + deltaPos;
            TileData tileData = _battleGround.GetTileData(checkPos);
            IBattleCollider blockObject = _battleGround.CheckComponent<IBattleCollider>(checkPos);
            Vector2 playerPos = _battleGround.PlayerNextPos;
            return tileData.slotType == SlotType.Empty && blockObject == null && checkPos != playerPos;
        }

        Vector2 GetCheckPos(Vector2 deltaPos)
        {
            return (Vector2)_moveTransform.position + deltaPos;
        }
    }
}
