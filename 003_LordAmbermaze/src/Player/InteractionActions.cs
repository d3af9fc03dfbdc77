/*
 * Player reactions to interactables. InteractionsManager gathers the IInteractionAction components
 * among its children, passes the moving transform to each, and keys them by InteractType. Interact
 * then hands each interactable to the action for its type. Each action plays a move, activates the
 * target, and invokes the callback 0.2 seconds later.
 */
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using LordAmbermaze.Interactions;
using System;
using System.Linq;
using UnityEngine;

namespace LordAmbermaze.Player
{
  public class KickInteractionAction : MonoBehaviour, IInteractionAction
  {
    AnimationManager anim;
    Transform moveTransform;

    public InteractibleType InteractType => InteractibleType.kickable;
    /// <summary>
    /// Set by OnDisable and cleared by OnEnable; it holds back the delayed callback when the
    /// component has been disabled meanwhile.
    /// </summary>
    bool disabled;

    private void OnDisable()
    {
      disabled = true;
    }
    private void OnEnable()
    {
      disabled = false;
    }

    /// <summary>
    /// The target is activated only when the kick animation finishes, and directed interactables
    /// also receive the mover and the kick direction.
    /// </summary>
    public void Interact(IInteractable interactable, Action callback)
    {
      Vector2 direction = (interactable.Pos - (Vector2)moveTransform.position).normalized;
      
      anim.Play(direction.GetKickAnimType(), () =>
      {
        if (interactable is IDirectedInteractable directedInteractable)
          directedInteractable.Activate(moveTransform, direction);
        else
          interactable.Activate();

        Singleton<Utils>.Instance.setTimeOut(() =>
        {
          if (disabled == false)
            callback?.Invoke();
        }, 0.2f);
      });
    }

    public void Init(Transform moveTransform)
    {
      this.moveTransform = moveTransform;
      anim = moveTransform.GetComponentInChildren<AnimationManager>();
    }
  }

  public class PokeInteractionAction : MonoBehaviour, IInteractionAction
  {
    IMover _mover;
    Transform _moveTransform;

    public InteractibleType InteractType => InteractibleType.poke;

    public void Interact(IInteractable interactable, Action callback)
    {
      Vector2 curPosition = _moveTransform.position;
      Vector2 direction = GetDirection(interactable);
      // Half of a unit vector, so the mover steps 0.5 along the direction, activates the target,
      // then returns to curPosition before the delayed callback.
      Vector2 moveBackDir = direction / 2;

      _mover.MoveTo(curPosition + moveBackDir, () =>
      {
        if (interactable is IDirectedInteractable directedInteractable)
          directedInteractable.Activate(_moveTransform, direction);
        else
          interactable.Activate();

        _mover.MoveTo(curPosition, () =>
        {
          Singleton<Utils>.Instance.setTimeOut(() =>
          {
            callback?.Invoke();
          }, 0.2f);
        },3);

      },3);
    }

    /// <summary>
    /// A horizontal gap above 0.8 chooses left or right; otherwise the y values choose down or up.
    /// For example, mover (2,0) and target (1,0.3) give a gap of 1, so left; with mover (1.5,0) the
    /// gap is 0.5 and 0 &lt; 0.3 gives up.
    /// </summary>
    Vector2 GetDirection(IInteractable interactable)
    {
      Vector2 pos2 = interactable.Pos;
      Vector3 pos1 = _moveTransform.position;
      
      if (Mathf.Abs(pos1.x - pos2.x) > 0.8f)
      {
        if (pos1.x > pos2.x)
          return Vector2.left;
        else
          return Vector2.right;
      }
      else
      {
        if (pos1.y > pos2.y)
          return Vector2.down;
        else
          return Vector2.up;
      }
    }

    public void Init(Transform moveTransform)
    {
      _mover = moveTransform.GetComponentInChildren<IMover>();
      _moveTransform = moveTransform;
    }
  }

  public class InteractionsManager : MonoBehaviour, IInteractionsManager
  {
    System.Collections.Generic.Dictionary<InteractibleType, IInteractionAction> _actionsDict;

    public void Interact(IInteractable interactable, Action callback)
    {
      // An interactable whose type has no action gets no reaction, and its callback is not
      // invoked.
      if(_actionsDict.TryGetValue(interactable.InteractType, out IInteractionAction reaction))
      {
        reaction.Interact(interactable, callback);
      }
    }

    public void Init(Transform moveTransform)
    {
      IInteractionAction[] actions = GetComponentsInChildren<IInteractionAction>();

      foreach (var action in actions)
      {
        action.Init(moveTransform);
      }

      // Two child actions with the same InteractType make ToDictionary throw.
      _actionsDict = actions.ToDictionary(interactionAction => interactionAction.InteractType, interactionAction => interactionAction);
    }
  }
}
