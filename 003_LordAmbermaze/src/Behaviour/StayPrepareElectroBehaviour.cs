/*
 * Same wait, prepare and attack cycle as the fire behaviour. Its prepare step asks a child
 * IPrepareAttack to get ready instead of highlighting attack cells.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
  public class StayPrepareElectroBehaviour : StayPrepareFireBehaviour
  {
    private IPrepareAttack attacker;
    public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
    {
      base.Init(moveTransform, characterEngine, tileChecker);

      attacker = moveTransform.GetComponentInChildren<IPrepareAttack>();
    }
    /// <summary>
    /// No cells are highlighted here. Attack still calls ClearCells from the base class.
    /// </summary>
    protected override void Prepare()
    {
      _animManager.Play(AnimTypes.prepare);   

      attacker.PrepareAttack();
      _prepared = true;
      _characterEngine.Wait();
    }
  }
}
