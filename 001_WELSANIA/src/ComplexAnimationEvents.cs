/*
 * Lets animation events drive scene logic. Start caches the Animator and turns the serialized
 * name/event pairs into a lookup, so an animation event can set a trigger, invoke a named
 * UnityEvent or report that a cutscene step has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using UnityEngine.Events;
using UnityEngine;

[Serializable]
public class EventAction
{
    public string name;
    public UnityEvent event_;
}

public class ComplexAnimationEvents: MonoBehaviour
{
    [SerializeField] private EventAction[] _actions;
    
    private Dictionary<string, UnityEvent> _acionsDict = new Dictionary<string, UnityEvent>();
    
    private Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();
        // Duplicate names make ToDictionary throw, and lookups made before Start find nothing.
        _acionsDict = _actions.ToDictionary(action => action.name, action => action.event_);
    }

    public void set_anim_trigger(string name)
    {
        anim.SetTrigger(name);
    }

    public void call_complex_event(string name)
    {
        if (_acionsDict.TryGetValue(name, out var action))
        {
            action?.Invoke();
        }
    }

    public void finishCutscene()
    {
        EventManager.TriggerEvent("CutsceneStepFinished");
    }
}
