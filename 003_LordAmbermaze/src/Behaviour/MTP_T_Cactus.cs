/*
 * Runs a cactus boss that reacts to hits and acts once per finished turn. OnHit only counts hits
 * and raises request flags. OnTurnFinished, driven by the TurnFinished event, consumes those flags
 * in a fixed order: raise or drop the wall, cancel primed guns, spawn minions, advance the plump
 * wave, then fire or prime the carrot guns. Minions spawned here report back through death
 * callbacks, and when the last one dies the wall is scheduled to drop. Gun choice uses a pool of
 * gun positions that SelectRandomGuns rebuilds each volley and RemoveAssosiatedGuns prunes after
 * every pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze.Behaviour
{
    public class MTP_T_Cactus : MoveToPlayerOnTrigger, IHaveOnDeathEvent
    {
        /// <summary>
        /// CreateMinion, CreateBigMinion and CreatePlump instantiate these prefabs;
        /// _plumpPlaceHolder is an existing object that is moved to where the next plump will
        /// appear.
        /// </summary>
        [SerializeField] private GameObject _minFlowerPrefab;
        [SerializeField] private GameObject _bigFlowerPrefab;
        [SerializeField] private GameObject _plumpPrefab;
        [SerializeField] private GameObject _plumpPlaceHolder;

        /// <summary>
        /// Guns are split by orientation, and that split decides the per-orientation cap and which
        /// axis RemoveAssosiatedGuns matches on.
        /// </summary>
        [SerializeField] private CarrotsGun[] _horizontalGuns;
        [SerializeField] private CarrotsGun[] _verticalGuns;

        /// <summary>
        /// Only RemoveAssosiatedGuns reads the corners: it drops guns that lie at the same distance
        /// from a corner as a picked gun.
        /// </summary>
        [SerializeField] private Transform[] _corners;
        /// <summary>
        /// Each mini wave spawns one minion per entry, and each entry is the origin of the random
        /// area searched by GetSpawnPos.
        /// </summary>
        [SerializeField] private Transform[] _spawnPoses;

        [SerializeField] private GameObject _fakeWall;

        /// <summary>
        /// Maps each gun's rounded grid position to the gun. InitGuns fills it, and Dictionary.Add
        /// throws if two guns share a position.
        /// </summary>
        private Dictionary<Vector2Int, CarrotsGun> _gunsPosDictionary = 
            new Dictionary<Vector2Int, CarrotsGun>();

        private Vector2Int[] _horizontalGunsPositiones;
        private Vector2Int[] _verticalGunsPositiones;
        private List<CarrotsGun> selectedGuns = new List<CarrotsGun>();
        /// <summary>
        /// Working pool of gun positions still allowed for the current volley; SelectRandomGuns
        /// rebuilds it on every call and picks shrink it.
        /// </summary>
        private List<Vector2Int> allGunsPoses = new List<Vector2Int>();

        /// <summary>
        /// Counts hits. With secondPhaseDamage at 2, the third hit starts the second phase (see
        /// OnHit).
        /// </summary>
        private int takeDamage;
        private int secondPhaseDamage = 2;
        /// <summary>
        /// Cap per orientation: once two horizontal or two vertical guns are chosen, the rest of
        /// that orientation leave the pool.
        /// </summary>
        private int maxSelectedGuns = 2;
        /// <summary>
        /// Cap on guns per volley, counting the one aligned with the player.
        /// </summary>
        private int maxActiveGuns = 4;
        /// <summary>
        /// With value 1, eligible turns alternate: one turn increments the counter and the next
        /// primes the attack.
        /// </summary>
        private int delayBetweenCarrotAttack = 1;
        private int delaySincePlumpCreation = 1;
        /// <summary>
        /// Width and height in tiles of the area GetSpawnPos searches.
        /// </summary>
        int spawnRangeX = 4;
        int spawnRangeY = 5;

        private IHaveDamageEvent _damageEventHolder;
        private IHealth _health;
        private IBattleGround _battleGround;
        private BattleManager _battleManager;
        private CactusWall _cactusWall;

        /// <summary>
        /// OnHit and OnMinionDeath set these requests and OnTurnFinished consumes them, so their
        /// effects land at the end of the turn.
        /// </summary>
        private bool _needCreateProtection;
        private bool _needDestroyProtection;
        private bool _needCreateMini;
        private bool _needCreateBig;
        /// <summary>
        /// Stays true while big-wave minions live and blocks carrot priming; OnMinionDeath clears
        /// it when the minion count reaches zero.
        /// </summary>
        private bool _needDestroyBig;
        private bool _halfHpProtection;
        /// <summary>
        /// Live minions spawned by this boss: creation increments it and the death callback
        /// decrements it.
        /// </summary>
        private int _createdMinions;

        private CarrotsGun[] _carrotsGuns;
        /// <summary>
        /// True from the turn the guns are primed until the turn they fire.
        /// </summary>
        private bool _carrotPrepared;
        private bool _plumpPrepared;
        private int selectedHorizontalGuns;
        private int selectedVerticalGuns;
        /// <summary>
        /// Turn counters for the carrot and plump delays; each resets to 0 when its action is
        /// primed.
        /// </summary>
        private int turnsSinceCarrotAttack;
        private int turnsSincePlumpCreation;
        private Vector2 plumpSpawnPoint;
        private bool _needCreatePlumpWave;
        private bool _plumpWaveCreated;
        /// <summary>
        /// Grid cells of living mini minions; guns sharing their row or column are left out of the
        /// selection.
        /// </summary>
        private List<Vector2Int> minionsSpawnPos = new List<Vector2Int>();
        /// <summary>
        /// Offsets of the border ring of a 5x5 square, filled by InitPlumpCreationPos.
        /// </summary>
        private List<Vector2Int> possibleSpawnPoints = new List<Vector2Int>();
        private Player.MainCharacter _player;

        /// <summary>
        /// Uses the player's next tile, so gun aim follows where the player is moving.
        /// </summary>
        public Vector2Int PlayerPos => _battleGround.PlayerNextPos.ToVector2Int();

        /// <summary>
        /// Aggro uses AgroCactusBehaviour and idle uses StayBehaviour; Init adds both types as
        /// components.
        /// </summary>
        public override Type GetAgroType()
        {
            return typeof(AgroCactusBehaviour);
        }

        public override Type GetCommonType()
        {
            return typeof(StayBehaviour);
        }

        /// <summary>
        /// Finds the player, battle manager and health, adds and initialises both behaviour
        /// components, and subscribes to hits, condition changes and TurnFinished. It then caches
        /// gun positions and plump offsets, so the gun arrays must already be assigned.
        /// </summary>
        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _player = moveTransform.parent.GetComponentInChildren<Player.MainCharacter>();
            _monster = moveTransform.GetComponentInParent<Monsters.Monster>();
            _battleManager = moveTransform.GetComponentInParent<BattleManager>();
            _battleGround = _battleManager.BattleGround;
            _health = GetComponentInChildren<IHealth>();
            _commonBehaviour = (IBehaviour)gameObject.AddComponent(GetCommonType());
            _agroBehaviour = (IBehaviour)gameObject.AddComponent(GetAgroType());
            _animManager = moveTransform.GetComponentInChildren<AnimationManager>();
            _iBehaviourCondition = GetComponent<BehaviourConditions.IBehaviourCondition>();

            // Looks in children first and falls back to the transform itself.
            _damageEventHolder =
                moveTransform.GetComponentInChildren<IHaveDamageEvent>() ??
                moveTransform.GetComponent<IHaveDamageEvent>();

            // OnDisable removes this subscription.
            _damageEventHolder.OnHit += OnHit;
            _commonBehaviour.Init(moveTransform, characterEngine, tileChecker);
            _agroBehaviour.Init(moveTransform, characterEngine, tileChecker);
            _iBehaviourCondition.Init(moveTransform);
            _iBehaviourCondition.OnChangeState += OnChangeState;

            _cactusWall = GetComponentInChildren<CactusWall>();

            EventManager.StartListening(EventList.TurnFinished, OnTurnFinished);
            _carrotsGuns = GetComponentsInChildren<CarrotsGun>();
            // Must run before any gun selection, because SelectRandomGuns rebuilds its pool from
            // the arrays cached here.
            InitGuns();
            InitPlumpCreationPos();
            Test();
        }

        private void Test()
        {
            selectedGuns = new List<CarrotsGun>();
            selectedHorizontalGuns = 0;
            selectedVerticalGuns = 0;
            allGunsPoses = _horizontalGunsPositiones.Concat(_verticalGunsPositiones).ToList();
            var pos = new Vector2(-5.5f, -4.5f).ToVector2Int();
            RemoveAssosiatedGuns(pos);
        }

        private void InitGuns()
        {
            // Positions are rounded once here. IsHorizontal and RemoveAssosiatedGuns re-read
            // transforms and compare against these values, so guns are expected to stay in place.
            _horizontalGunsPositiones = _horizontalGuns.Select(gun => gun.transform.position.ToVector2Int()).ToArray();
            _verticalGunsPositiones = _verticalGuns.Select(gun => gun.transform.position.ToVector2Int()).ToArray();
            foreach(var gun in _horizontalGuns)
            {
                _gunsPosDictionary.Add(gun.transform.position.ToVector2Int(), gun);
            }
            foreach (var gun in _verticalGuns)
            {
                _gunsPosDictionary.Add(gun.transform.position.ToVector2Int(), gun);
            }
        }

        /// <summary>
        /// Returns pool positions that share the column or row of pos. For pos (2,-3), that is any
        /// gun at x 2 or at y -3.
        /// </summary>
        private List<Vector2Int> GetDirectedGunsPoses(Vector2Int pos)
        {
            return allGunsPoses.Where(gunPos => gunPos.x == pos.x || gunPos.y == pos.y).ToList();
        }

        private void ClearPoses(List<Vector2Int> poses)
        {
            foreach(var pos in poses)
            {
                allGunsPoses.Remove(pos);
            }
        }

        /// <summary>
        /// Rebuilds the pool from all gun positions and removes every gun lined up with a living
        /// mini minion. It then picks at most one gun lined up with the player and drops the rest
        /// of that line set. Finally it adds random picks until maxActiveGuns are chosen or the
        /// pool is empty. Every pick goes through AddGunByPos, which prunes related positions and
        /// applies the per-orientation cap.
        /// </summary>
        private void SelectRandomGuns()
        {
            selectedGuns = new List<CarrotsGun>();
            selectedHorizontalGuns = 0;
            selectedVerticalGuns = 0;
            allGunsPoses = _horizontalGunsPositiones.Concat(_verticalGunsPositiones).ToList();

            int counter = 0;

            if(minionsSpawnPos.Count > 0)
            {
                foreach(var spawnPos in minionsSpawnPos)
                {
                    List<Vector2Int> directed = GetDirectedGunsPoses(spawnPos);
                    ClearPoses(directed);
                }
            }
            
            // This runs after the minion filter, so a player who shares a line with a minion may
            // get no aimed gun.
            List<Vector2Int> posesNearPlayer = GetDirectedGunsPoses(PlayerPos);
            if(posesNearPlayer.Count > 0)
            {
                var posNearPlayer = posesNearPlayer.RandPop();
                AddGunByPos(posNearPlayer);
                ClearPoses(posesNearPlayer);
                counter++;
            }

            // counter already includes the player-aligned gun, so at most three random picks
            // follow it.
            while (allGunsPoses.Count > 0 && counter < maxActiveGuns)
            {
                var gunPos = allGunsPoses.RandPop();
                AddGunByPos(gunPos);
                counter++;
            }
        }

        /// <summary>
        /// A position missing from the dictionary is not selected, but it is still pruned and
        /// counted toward the orientation cap.
        /// </summary>
        private void AddGunByPos(Vector2Int gunPos)
        {
            if (_gunsPosDictionary.TryGetValue(gunPos, out CarrotsGun gun))
            {
                selectedGuns.Add(gun);
            }
            RemoveAssosiatedGuns(gunPos);
        }

        /// <summary>
        /// Any position not found among the horizontal guns is treated as vertical.
        /// </summary>
        private bool IsHorizontal(Vector2Int gunPos)
        {
            return _horizontalGuns.Any(gun => gun.transform.position.ToVector2Int() == gunPos);
        }

        /// <summary>
        /// Prunes the pool after gunPos is chosen. It removes gunPos itself, then the first other
        /// gun on the same line (same x for a horizontal gun, same y for a vertical one). Next, for
        /// each corner, it removes the first gun at exactly the same distance from that corner.
        /// Once an orientation reaches maxSelectedGuns, it removes every gun of that orientation.
        /// </summary>
        private void RemoveAssosiatedGuns(Vector2Int gunPos)
        {
            allGunsPoses.Remove(gunPos);
            bool isHorizontal = IsHorizontal(gunPos);

            Vector2Int linePara = allGunsPoses.Find(pos => isHorizontal? 
                pos.x == gunPos.x :
                pos.y == gunPos.y);
            allGunsPoses.Remove(linePara);

            foreach (var CornerTransform in _corners)
            {
                Vector2Int cornerPos = CornerTransform.position.ToVector2Int();
                // Distances are compared with exact float equality. Both ends are integer grid
                // points, so equal squared distances give equal floats. For example, a gun at
                // (3,0) and a corner at (0,0) give 3, so a gun at (0,3) is removed as well.
                float selectedGunDistance = Vector2.Distance(gunPos, cornerPos);

                Vector2Int pos = allGunsPoses.Find(pos =>
                {
                    float distance = Vector2.Distance(pos, cornerPos);
                    return(selectedGunDistance == distance);
                } );

                allGunsPoses.Remove(pos);
            }

            // Both counters are reset by SelectRandomGuns, so the cap applies per volley. After
            // the second horizontal pick, all horizontal positions leave the pool and later picks
            // can only be vertical.
            foreach (var gun in _horizontalGuns)
            {
                if(gunPos == gun.transform.position.ToVector2Int())
                {
                    selectedHorizontalGuns++;
                    if (selectedHorizontalGuns >= maxSelectedGuns)
                    {
                        foreach (var gunPoses in _horizontalGuns)
                        {
                            allGunsPoses.Remove(gunPoses.transform.position.ToVector2Int());
                        }
                    }
                    return;
                }
            }
            foreach (var gun in _verticalGuns)
            {
                if (gunPos == gun.transform.position.ToVector2Int())
                {
                    selectedVerticalGuns++;
                    if (selectedVerticalGuns >= maxSelectedGuns)
                    {
                        foreach (var gunPoses in _verticalGuns)
                        {
                            allGunsPoses.Remove(gunPoses.transform.position.ToVector2Int());
                        }
                    }
                    return;
                }
            }
        }

        private void OnEnable()
        {
            if(_damageEventHolder != null) { }
        }
        private void OnDisable()
        {
            if (_damageEventHolder != null)
            {
                _damageEventHolder.OnHit -= OnHit;
            }
        }

        /// <summary>
        /// Every hit requests the wall. Hits 1 and 2 request a mini wave. Hit 3 (takeDamage 3 &gt;
        /// 2) starts the second phase once, with big minions and the plump wave. Hit 4 and later go
        /// back to mini waves because _halfHpProtection stays true.
        /// </summary>
        private void OnHit(DamageDetails damageDetails)
        {
            _needCreateProtection = true;
            takeDamage++;
            if (takeDamage > secondPhaseDamage && !_halfHpProtection)
            {
                _halfHpProtection = true;
                _needCreateBig = true;
                _needCreatePlumpWave = true;
            }
            else
            {
                _needCreateMini = true;
            }
        }

        /// <summary>
        /// Primes the chosen guns and marks them prepared; the next OnTurnFinished fires them, so
        /// priming and firing fall on consecutive turns.
        /// </summary>
        private void PrepareCarrotsGuns()
        {
            SelectRandomGuns();
            foreach (var gun in selectedGuns)
            {
                gun.PrepareCarrot();
            }
            _carrotPrepared = true;
        }

        /// <summary>
        /// Fires whatever guns are in selectedGuns and clears the prepared flag; the next
        /// SelectRandomGuns replaces the list.
        /// </summary>
        private void FireCarrotsGuns()
        {
            SoundManager.PlaySound(SoundType.BOSS_CACTUS_CARROT, 0f, true, 0f, 0f, SoundGroup.SFX);
            foreach (var gun in selectedGuns)
            {
                gun.FireCarrot();
            }
            _carrotPrepared = false;
        }

        /// <summary>
        /// Cancels the primed guns and empties the list. _carrotPrepared is not reset here, so the
        /// fire step later in the same OnTurnFinished runs over the empty list and clears the flag.
        /// </summary>
        private void DisarmCarrotsGuns()
        {
            foreach (var gun in selectedGuns)
            {
                gun.Disarm();
            }
            selectedGuns.Clear();
        }

        /// <summary>
        /// Tries a random cell in an area that grows right and down from the area origin. Integer
        /// Random.Range excludes the max, so the x offset is 0..3 and the y offset is 0..-4. For
        /// example, origin (1,2) with rolls 3 and 2 gives (4,0). After ten non-empty tries it
        /// returns the origin without checking it.
        /// </summary>
        private Vector2 GetSpawnPos(Transform areaPos, int tries = 0)
        {
            if(tries == 10)
            {
                return areaPos.position;
            }
            int randX = UnityEngine.Random.Range(0, spawnRangeX);
            int randY = UnityEngine.Random.Range(0, spawnRangeY);
            Vector2 spawnPos = new Vector2(randX, -randY) + (Vector2)areaPos.position;
            if (_battleGround.GetTileData(spawnPos).slotType == SlotType.Empty)
            {
                return spawnPos;
            }
            return GetSpawnPos(areaPos, tries + 1);
        }

        /// <summary>
        /// Moves the player to a nearby always-empty tile below their current one, with _fakeWall
        /// active only during that lookup and move. It then notifies BattleManager and raises
        /// PlayerPushFinish.
        /// </summary>
        public void SendAway()
        {
            _fakeWall.SetActive(true);
            Vector2 playerPos = _battleGround.PlayerCurPos;
            Vector2 playerTarget = _battleManager.BattleGround.GetNearAlwaysEmptyData(playerPos + Vector2.down);
            _player.transform.position = playerTarget;
            _fakeWall.SetActive(false);
            _battleManager.OnPlayerPushed(_player.transform.position);
            EventManager.TriggerEvent(EventList.PlayerPushFinish);
        }

        /// <summary>
        /// Consumes the pending flags in order. The order matters: disarming happens before minions
        /// appear, and the plump and carrot steps read _cactusWall.Active after the wall step has
        /// updated it this turn.
        /// </summary>
        private void OnTurnFinished()
        {
            // A dead boss does nothing, even if flags are still set.
            if (_health.CurrentHealth <= 0)
            {
                return;
            }
            if (_needCreateProtection)
            {
                _cactusWall.Activate();
                _needCreateProtection = false;
                _animManager.SetParameter(AnimParam.blocked, true);
                Vector2 playerPos = _battleGround.PlayerCurPos;
                // If the player stands in the band |x| ≤ 2.5 at y 0.5 when the wall rises, they
                // are moved to an empty tile near their last position.
                if(Mathf.Abs(playerPos.x) <= 2.5 && Mathf.Approximately(playerPos.y, .5f))
                {
                    Vector2 nearEmptyPos = _battleManager.BattleGround.GetNearEmptyData(Player.PlayerState.PlayerLastPos);
                    _player.transform.position = nearEmptyPos;
                }
            }

            if (_needDestroyProtection)
            {
                _cactusWall.Deactivate();
                _needDestroyProtection = false;
                _animManager.SetParameter(AnimParam.blocked, false);
            }

            // New minions cancel any primed volley, so guns chosen before the spawn do not fire
            // this turn.
            if(_needCreateBig || _needCreateMini)
            {
                if (_carrotPrepared)
                {
                    DisarmCarrotsGuns();
                }
            }

            if (_needCreateBig)
            {
                // These positions are relative to the battle transform; CreateBigMinion adds its
                // position.
                CreateBigMinion(new Vector2(5.5f, -1.5f));
                CreateBigMinion(new Vector2(-6.5f, -1.5f));
                _needCreateBig = false;
                // Blocks carrot priming until OnMinionDeath sees the count reach zero.
                _needDestroyBig = true;
            }

            if (_needCreateMini)
            {
                foreach (var spawnPos in _spawnPoses)
                {
                    Vector2 pos = GetSpawnPos(spawnPos);
                    // Recorded so SelectRandomGuns avoids guns lined up with these minions; the
                    // death callback removes the entry.
                    minionsSpawnPos.Add(pos.ToVector2Int());
                    CreateMinion(pos);
                }
                _needCreateMini = false;
            }

            // Nothing resets this flag, so once the second phase starts the plump cycle repeats.
            // With delay 1 and the wall down, one turn counts 0 to 1, the next primes the
            // placeholder, and the one after spawns the plump.
            if (_needCreatePlumpWave)
            {
                if (_plumpPrepared)
                {
                    _plumpPrepared = false;
                    _plumpPlaceHolder.SetActive(false);
                    CreatePlump(plumpSpawnPoint);
                }

                else if(!_cactusWall.Active)
                {
                    if(turnsSincePlumpCreation == delaySincePlumpCreation)
                    {
                        _plumpWaveCreated = true;
                        PreparePlump();
                        turnsSincePlumpCreation = 0;
                    }
                    else
                    {
                        turnsSincePlumpCreation++;
                    }
                }
            }
            if (_carrotPrepared)
            {
                FireCarrotsGuns();
            }
            else
            {
                // Carrot volleys only start while the wall is up, the boss is hurt and no big
                // minions live. One eligible turn counts, the next primes, and the turn after
                // fires.
                if(!_needDestroyBig && _health.CurrentHealth != _health.MaxHealth && _cactusWall.Active)
                {
                    if(turnsSinceCarrotAttack == delayBetweenCarrotAttack)
                    {
                        PrepareCarrotsGuns();
                        turnsSinceCarrotAttack = 0;
                    }
                    else
                    {
                        turnsSinceCarrotAttack++;
                    }
                }
            }
        }

        /// <summary>
        /// pos is relative to the battle transform, and the appear effect is shifted by (0.5,-0.5).
        /// The death callback passes Vector2.zero, since big minions are not recorded in
        /// minionsSpawnPos.
        /// </summary>
        public void CreateBigMinion(Vector2 pos)
        {
            Transform parent = _battleManager.BattleGround.BattleTransform;
            EffectsManager.Instance.CreateEffect(EffectType.magic_apear, 
                pos + (Vector2)parent.position + new Vector2(.5f, -.5f));
            GameObject minionObj = GameObject.Instantiate(_bigFlowerPrefab, (Vector3)pos + parent.position,
                Quaternion.identity, parent) as GameObject;
            minionObj.GetComponent<Monsters.DeathEvent>().SetCallback(()=>OnMinionDeath(Vector2.zero));
            IMonster minion = minionObj.GetComponent<IMonster>();
            _battleManager.Register(minion);
            _createdMinions++;
        }

        /// <summary>
        /// Unlike CreateBigMinion, pos is used as a world position as is. The callback captures pos
        /// so that its entry in minionsSpawnPos is removed on death.
        /// </summary>
        public void CreateMinion(Vector2 pos)
        {
            Transform parent = _battleManager.BattleGround.BattleTransform;
            EffectsManager.Instance.CreateEffect(EffectType.magic_apear, 
                pos);
            GameObject minionObj = GameObject.Instantiate(_minFlowerPrefab, (Vector3)pos, 
                Quaternion.identity, parent) as GameObject;
            minionObj.GetComponent<Monsters.DeathEvent>().SetCallback(() => OnMinionDeath(pos));
            IMonster minion = minionObj.GetComponent<IMonster>();
            _battleManager.Register(minion);
            _createdMinions++;
        }


        /// <summary>
        /// Collects the 16 border cells of the 0..4 square (25 cells minus the 9 inner ones). For
        /// example, (0,2) and (4,4) are included and (2,2) is not.
        /// </summary>
        private void InitPlumpCreationPos()
        {
            int AreaSize = 4;
            for(int x = 0; x <= AreaSize; x++)
            {
                for(int y = 0; y <= AreaSize; y++)
                {
                    if(x == 0 || x == AreaSize || y == 0 || y == AreaSize)
                    {
                        possibleSpawnPoints.Add(new Vector2Int(x, y));
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the cell now and shows the placeholder there; OnTurnFinished spawns the plump
        /// itself on a later turn.
        /// </summary>
        private void PreparePlump()
        {
            _plumpPrepared = true;
            plumpSpawnPoint = GetPlumpCreationPos();
            _plumpPlaceHolder.SetActive(true);
            _plumpPlaceHolder.transform.position = plumpSpawnPoint;
        }

        /// <summary>
        /// Shifts the ring by the player's next tile minus (2,2), so the candidates are the cells
        /// exactly two steps away in x or y. A player heading to (3,1) gives cells from (1,-1) to
        /// (5,3). Candidates are tried in random order, skipping non-empty tiles and tiles with a
        /// NoDrop component. Vector2.zero is returned when none fits.
        /// </summary>
        private Vector2 GetPlumpCreationPos()
        {
            Vector2 nextPlayerPos = _battleGround.PlayerNextPos;
            Vector2 nextPos = nextPlayerPos - Vector2.one*2;

            List<Vector2Int> posesCopy = possibleSpawnPoints.ToList();
            while (posesCopy.Count > 0)
            {
                Vector2Int randPos = posesCopy.RandPop();
                Vector2 pos = (Vector2)randPos + nextPos;
                TileData data = _battleGround.GetTileData(pos);
                Misc.NoDrop noDropItem = _battleGround.CheckComponent<Misc.NoDrop>(pos);
                if (data.slotType == SlotType.Empty && noDropItem == null)
                {
                    return pos;
                }
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Re-checks the tile because something may have moved onto it since the placeholder was
        /// placed; an occupied tile cancels this plump. The plump is registered but not counted in
        /// _createdMinions, so it does not keep the wall up.
        /// </summary>
        public void CreatePlump(Vector2 pos)
        {
            TileData data = _battleGround.GetTileData(pos);
            if (data.slotType != SlotType.Empty)
            {
                return;
            }
            Transform parent = _battleManager.BattleGround.BattleTransform;

            EffectsManager.Instance.CreateEffect(EffectType.magic_apear,
                pos);

            GameObject plumpObj = GameObject.Instantiate(_plumpPrefab, (Vector3)pos,
                Quaternion.identity, parent) as GameObject;
            IMonster plump = plumpObj.GetComponent<IMonster>();
            _battleManager.Register(plump);
        }

        /// <summary>
        /// Each death lowers the count. At zero, the wall is scheduled to drop next turn, carrot
        /// priming is unblocked, and leftover spawn cells are cleared.
        /// </summary>
        private void OnMinionDeath(Vector2 pos)
        {
            _createdMinions--;
            minionsSpawnPos.Remove(pos.ToVector2Int());
            if (_createdMinions == 0)
            {
                _needDestroyBig = false;
                _needDestroyProtection = true;
                minionsSpawnPos.Clear();
            }
        }
        /// <summary>
        /// Triggers KillAll when the boss dies.
        /// </summary>
        public void OnDeathEvent()
        {
            EventManager.TriggerEvent(EventList.KillAll);
        }
    }
}
