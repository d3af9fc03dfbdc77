/*
 * Runs a shell game with chests beside a merchant. ShowSelectedChest picks the winning index and
 * briefly reveals a coin in that chest and bombs in the others. StartShuffle then swaps random
 * pairs of chests in phases set by the difficulty, wires each chest's reward event to OnChoice
 * with its index, and sets every chest except the winning index to the none type. A wrong pick
 * throws a bomb from that chest to the player's next tile and deals damage. Either way, OnChoice
 * saves the UUIDs so that Start hides the game afterwards, and sends the chests and merchant away.
 */
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Cutscenes;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Player.State;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using LordAmbermaze.DropRewards;
using Difficulty = LordAmbermaze.FishingDifficulty;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;


//Moves between the chests, guess the right one to get the treasure

public class NaperstkiDifficulty
{
	public Difficulty difficulty;
	/// <summary>
	/// Paired with speeds by index: phase s makes movesPerSpeed[s] swaps, each lasting speeds[s]
	/// seconds, so this array needs at least as many entries as speeds.
	/// </summary>
	public int[] movesPerSpeed;
	public float[] speeds;

	public NaperstkiDifficulty(Difficulty difficulty, int[] movesPerSpeed, float[] speeds)
	{
		this.movesPerSpeed = movesPerSpeed;
		this.speeds = speeds;
		this.difficulty = difficulty;
	}
}


public class Naperstki : UUID
{


	public Difficulty difficulty = Difficulty.Hard;



	private int lastA = -1;
	private int lastB = -1;
	/// <summary>
	/// Fraction of the drop animation, from 0 to 1, at which the hit lands and the animation stops.
	/// </summary>
	float callbackAt = 0.7f;
	DamageDetails damage = new(2, LordAmbermaze.Core.Group.Neutral, DamageType.Explosion);

	/// <summary>
	/// Hard, for example, makes 2 swaps at 0.7 s, 5 at 0.5 s and 7 at 0.3 s, for 14 in all.
	/// </summary>
	NaperstkiDifficulty[] naperstkiDifficulty = new NaperstkiDifficulty[]
	{
		new NaperstkiDifficulty(Difficulty.Easy,new int[]{4,5},new float[]{0.9f, 0.7f}),
		new NaperstkiDifficulty(Difficulty.Medium, new int[]{4, 5, 4}, new float[]{0.9f, 0.7f, 0.5f }),
		new NaperstkiDifficulty(Difficulty.Hard, new int[]{2, 5, 7}, new float[]{0.7f, 0.5f, 0.3f})

	};

	private int choiceId = -1;

	public GameObject merchant;
	public Transform[] chests;
	public SpriteRenderer[] coins;
	public SpriteRenderer[] bombs;

	public MonologAction action;
	public SpriteRenderer dropper;

	// Start is called before the first frame update
	void Start() {
		if (used_id())
		{
			gameObject.SetActive(false);

		}
		
	}
	/// <summary>
	/// Dialogs stay blocked from the throw until the bomb lands. The tile collider is fetched
	/// before the animation starts.
	/// </summary>
	private void Panishment(int id)
	{

		var blocker = GetComponentInParent<IBlocker>();
		blocker.Block(Blocks.DIALOG);
		Vector2 pos = GameMaster.BattleGround.PlayerNextPos;

		var charCollider = GameMaster.BattleGround.GetTileCharCollider(pos);
		
		var chest = chests[id];


		CreateDropAnimation(chest.transform.position, pos, () =>
		{




			charCollider.Hit(damage);
			SoundManager.PlaySound(SoundType.NaperstkiHit);

			Singleton<EffectsManager>.Instance.CreateEffect(EffectType.explosion, pos);
			blocker.Unblock(Blocks.DIALOG);


		});

	}


	void CreateDropAnimation(Vector2 startPos, Vector2 targetPos, Action callback)
	{
		WELSANIA.Core.CommonBlocker.Block(WELSANIA.Core.CommonBlocks.PAUSED);

		dropper.gameObject.SetActive(true);
		dropper.transform.position = startPos;
		dropper.transform.localEulerAngles = new Vector3(0, 0, 270);
		// The arc's control point is the midpoint raised by a third of the horizontal distance;
		// for example, start (0,0) and target (6,0) give (3,2).
		Vector2 m = (startPos + targetPos) / 2;
		float y = Mathf.Abs(targetPos.x - startPos.x) / 3;
		m.y = m.y + y;
		var arr = new Vector3[]
		{
			startPos,
			m,
			targetPos
		};


		float time = 0.5f;

		dropper.transform.localScale = Vector3.one * 0.5f;
		// The first scale runs together with the path and the rotation for 0.5 s, and the final
		// scale then adds 0.25 s, so the sequence lasts 0.75 s.
		var sequence = DOTween.Sequence();
		sequence.Append(dropper.transform.DOScale(1.1f, time / 2).SetEase(Ease.OutQuad));
		sequence.Join(dropper.transform.DOPath(arr, time, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.InOutQuad));
		sequence.Join(dropper.transform.DOLocalRotate(new Vector3(0, 0, 0), time, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad));
		sequence.Append(dropper.transform.DOScale(1f, time / 2).SetEase(Ease.InQuad));
		bool callbackInvoked = false;

		sequence.OnUpdate(() =>
		{
			// With callbackAt at 0.7, this fires about 0.525 s in, just after the path ends. It
			// then releases the pause block, hides the dropper and kills the sequence.
			if (sequence.ElapsedDirectionalPercentage() >= callbackAt && !callbackInvoked)
			{
				WELSANIA.Core.CommonBlocker.Unblock(WELSANIA.Core.CommonBlocks.PAUSED);
				dropper.gameObject.SetActive(false);
				callback?.Invoke();
				sequence.Kill();
			}
		});
	}

	public void OnChoice(int id) {
		if (id != choiceId) {
			Panishment(id);
			action.Execute();
			SoundManager.PlaySound(SoundType.lose_a_try);
		}
		else {
			SoundManager.PlaySound(SoundType.prize_get);
			SoundManager.PlaySound(SoundType.chest);
			
		}
		foreach (UUID el in GetComponentsInChildren<UUID>(true))
		{
			el.save_id();
		}
		// The chests and merchant teleport away after 1 second and are disabled 1.5 seconds after
		// that.
		WELSANIA.Core.Utils.SetTimeOut(() => {
			for (int i = 0; i<chests.Length; i++){
				chests[i].GetComponent<LordAmbermaze.Interactions.TeleportDepature>().TeleportDepature2();
			}
			merchant.GetComponent<LordAmbermaze.Interactions.TeleportDepature>().TeleportDepature2();

			WELSANIA.Core.Utils.SetTimeOut(() => {
				merchant.SetActive(false);
				foreach (Transform chest in chests)
				{
					chest.gameObject.SetActive(false);
				}
			}, 1.5f);
			
		}, 1f);
		save_id();
		WELSANIA.Core.EventManager.TriggerEvent(LordAmbermaze.Core.EventList.UpdateMapMarks);

	}

	public void ShowSelectedChest() {
		choiceId = UnityEngine.Random.Range(0, chests.Length);

		for (var i = 0; i < chests.Length; i++) {
			var insideSprite = choiceId == i ? coins[i] : bombs[i];
			ShowInside(i, insideSprite);
		}

	}

	/// <summary>
	/// The parameter is the index of the chest being revealed, not the winning index. Each reveal
	/// lifts the chest 0.5 units, fades the sprite in, holds for 1 second, fades it out, and lowers
	/// the chest back to the height read when the sequence was built, taking 3 seconds in all.
	/// </summary>
	public void ShowInside(int choiceId, SpriteRenderer insideSprite) {
		var chest = chests[choiceId];

		var sequence = DOTween.Sequence();
		
		sequence.Append(chest.DOMoveY(chest.position.y + 0.5f, 0.5f));
		sequence.Append(insideSprite.DOFade(1, 0.5f));
		sequence.AppendInterval(1f);
		sequence.Append(insideSprite.DOFade(0, 0.5f));
		sequence.Append(chest.DOMoveY(chest.position.y, 0.5f));
		// All reveals run in parallel with the same length, so only chest 0's completion signals
		// the step.
		if (choiceId == 0) {
			sequence.OnComplete(() => WELSANIA.Core.EventManager.TriggerEvent(LordAmbermaze.Core.EventList.CutsceneStepFinished));
		}

	}

	public void StartShuffle()
	{
		StartCoroutine(ShuffleChests());
	}

	IEnumerator ShuffleChests()
	{


		var diff = naperstkiDifficulty.FirstOrDefault(difficultyParam => difficultyParam.difficulty == difficulty);
		var speeds = diff.speeds;
		var movesPerSpeed = diff.movesPerSpeed;

		for (var s = 0; s < speeds.Length; s++)
		{


			for (int i = 0; i < movesPerSpeed[s]; i++)
			{
				int a, b;
				do
				{
					a = UnityEngine.Random.Range(0, chests.Length);
					// Adding 1 plus a value from 0 to length minus 2, modulo the length, never
					// lands on a; for example, with 3 chests, a = 2 and an offset of 1 give b = 1.
					b = (a + 1 + UnityEngine.Random.Range(0, chests.Length - 1)) % chests.Length;
				}
				while ((a == lastA && b == lastB) || (a == lastB && b == lastA)); // prevent immediate undo or repeat

				lastA = a;
				lastB = b;

				bool clockwise = UnityEngine.Random.value > 0.5f;

				yield return StartCoroutine(SwapChests(chests[a], chests[b], speeds[s], clockwise));

				// SwapChests puts each chest back where it started; the swap is made here, in the array alone.
				(chests[a], chests[b]) = (chests[b], chests[a]);
			}

		}



		for (int i = 0; i < chests.Length; i++)
		{
			ChestDropReward chestDropReward = chests[i].GetComponentInChildren<ChestDropReward>();
			chestDropReward._event = new UnityEvent();
			
		
			int localId = i;
			chestDropReward._event.AddListener(() => OnChoice(localId));
			
			// If ShowSelectedChest has not run, choiceId is still -1 and every chest is set to
			// none.
			if (i != choiceId)
			{
				chestDropReward.chestType = ChestType.none; ;
			}
		}
		WELSANIA.Core.EventManager.TriggerEvent(LordAmbermaze.Core.EventList.CutsceneStepFinished);
	}

	IEnumerator SwapChests(Transform chestA, Transform chestB, float duration, bool clockwise)
	{
		var center = (chestA.position + chestB.position) / 2f;
		float angle = 0f;
		// Degrees per second needed for a half turn within the given duration; for example, 0.5 s
		// gives 360.
		float speed = 180f / duration;  // Half circle total rotation
		Vector3 rotationAxis = clockwise ? Vector3.forward : Vector3.back;

		while (angle < 180f)
		{
			float step = speed * Time.deltaTime;
			angle += step;
			if (angle > 180f)
				step -= (angle - 180f); // Prevent overshoot

			chestA.RotateAround(center, rotationAxis, step);
			chestB.RotateAround(center, rotationAxis, step);

			// Prevent visual tilt from compounding
			chestA.rotation = Quaternion.identity;
			chestB.rotation = Quaternion.identity;

			yield return null;
		}

		// Each chest is put back in the place it started from; Shuffle swaps the two in its array.
		Vector3 temp = chestA.position;
		chestA.position = chestB.position;
		chestB.position = temp;

		chestA.rotation = Quaternion.identity;
		chestB.rotation = Quaternion.identity;
	}
}
