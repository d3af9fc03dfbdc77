// Stand-in for iTween: each tween is an iTween component on its GameObject that runs on the frame clock and sends its callbacks by name.
using System;
using System.Collections;
using System.Linq;
using DG.Tweening.Core.Easing;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack,
        easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

    public enum LoopType { none, loop, pingPong }

    public static class Defaults
    {
        public static float time = 1f;
        public static float delay = 0f;
        public static EaseType easeType = EaseType.easeOutExpo;
        public static LoopType loopType = LoopType.none;
        public static bool isLocal = false;
        public static bool useRealTime = false;
    }

    private static int _nextId;

    public string id, type, method;
    public EaseType easeType;
    public float time, delay;
    public LoopType loopType;
    public bool isRunning, isPaused;

    private Hashtable _args;
    private bool _stopped, _reverse, _isLocal, _useRealTime;
    private float _elapsedDelay, _runningTime, _percentage;
    private Vector3 _fromV, _toV;
    private Color _fromC, _toC;
    private object _fromValue, _toValue;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
            table.Add(args[i], args[i + 1]);
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) => MoveTo(target, Hash("position", position, "time", time));
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, "move", "to");
    public static void MoveAdd(GameObject target, Vector3 amount, float time) => MoveAdd(target, Hash("amount", amount, "time", time));
    public static void MoveAdd(GameObject target, Hashtable args) => Launch(target, args, "move", "add");
    public static void ScaleTo(GameObject target, Vector3 scale, float time) => ScaleTo(target, Hash("scale", scale, "time", time));
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, "scale", "to");
    public static void ColorTo(GameObject target, Color color, float time) => ColorTo(target, Hash("color", color, "time", time));

    /// <summary>Tweens the colour of the renderer's material, and of the children's unless "includechildren" is false; linear unless eased.</summary>
    public static void ColorTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("includechildren") || (bool)args["includechildren"])
            foreach (Transform child in target.transform)
            {
                var copy = (Hashtable)args.Clone();
                copy["ischild"] = true;
                ColorTo(child.gameObject, copy);
            }
        if (!args.Contains("easetype"))
            args["easetype"] = EaseType.linear;
        Launch(target, args, "color", "to");
    }

    /// <summary>Tweens a value from "from" to "to" (float, Vector2, Vector3, Color) and sends it to "onupdate" each step.</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        Launch(target, args, "value", args["from"] is float ? "float" : args["from"].GetType().Name.ToLowerInvariant());
    }

    public static void Stop()
    {
        foreach (var item in FindObjectsOfType<iTween>(true))
            item.Dispose();
    }

    public static void Stop(GameObject target)
    {
        foreach (var item in target.GetComponents<iTween>())
            item.Dispose();
    }

    public static void Stop(GameObject target, bool includechildren)
    {
        Stop(target);
        if (includechildren)
            foreach (Transform child in target.transform)
                Stop(child.gameObject, true);
    }

    private static Hashtable CleanArgs(Hashtable args)
    {
        var clean = new Hashtable(args.Count);
        foreach (DictionaryEntry e in args)
            clean[e.Key] = e.Value is int || e.Value is double ? Convert.ToSingle(e.Value) : e.Value;
        return clean;
    }

    private static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        args = CleanArgs(args);
        if (!args.Contains("id"))
            args["id"] = "iTween" + ++_nextId;
        var tween = target.AddComponent<iTween>();
        tween._args = args;
        tween.id = (string)args["id"];
        tween.type = type;
        tween.method = method;
        // Only "time" sets the duration; a "speed" argument, which real iTween turns into a time
        // from the distance to cover, is ignored here.
        tween.time = args.Contains("time") ? (float)args["time"] : Defaults.time;
        tween.delay = args.Contains("delay") ? (float)args["delay"] : Defaults.delay;
        tween.loopType = args["looptype"] is LoopType lt ? lt : args["looptype"] is string ls ? (LoopType)Enum.Parse(typeof(LoopType), ls, true) : Defaults.loopType;
        tween.easeType = args["easetype"] is EaseType et ? et : args["easetype"] is string es ? (EaseType)Enum.Parse(typeof(EaseType), es, true) : Defaults.easeType;
        tween._isLocal = args.Contains("islocal") ? (bool)args["islocal"] : Defaults.isLocal;
        tween._useRealTime = args.Contains("ignoretimescale") ? (bool)args["ignoretimescale"] : Defaults.useRealTime;
    }

    private void Update()
    {
        if (_stopped || isPaused || _args == null)
            return;
        float dt = _useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!isRunning)
        {
            _elapsedDelay += dt;
            if (_elapsedDelay < delay - 0.00001f)
                return;
            TweenStart();
            if (_stopped || delay > 0f)
                return;
        }
        _runningTime += dt;
        _percentage = time <= 0f ? 1f : Mathf.Clamp01(_runningTime / time);
        Apply(_reverse ? 1f - _percentage : _percentage);
        if (_percentage >= 1f)
            TweenComplete();
    }

    private void TweenStart()
    {
        CallBack("onstart");
        if (_stopped)
            return;
        ConflictCheck();
        if (_stopped)
            return;
        GenerateTargets();
        isRunning = true;
    }

    /// <summary>A running iTween of the same type and method gives way to this one; an identical one makes this one go.</summary>
    private void ConflictCheck()
    {
        foreach (var item in GetComponents<iTween>())
        {
            if (item == this || item._stopped)
                continue;
            if (item.type == "value")
                return;
            if (!item.isRunning || item.type != type)
                continue;
            if (item.method != method)
                return;
            bool same = item._args.Count == _args.Count && _args.Cast<DictionaryEntry>()
                .All(e => (string)e.Key == "id" || (item._args.Contains(e.Key) && Equals(item._args[e.Key], e.Value)));
            if (!same)
            {
                item.Dispose();
                return;
            }
            Dispose();
            return;
        }
    }

    private Vector3 Axes(Vector3 v)
    {
        if (_args.Contains("x"))
            v.x = (float)_args["x"];
        if (_args.Contains("y"))
            v.y = (float)_args["y"];
        if (_args.Contains("z"))
            v.z = (float)_args["z"];
        return v;
    }

    private Renderer TargetRenderer => GetComponent<Renderer>();

    private void GenerateTargets()
    {
        switch (type)
        {
            case "move" when method == "to":
                _fromV = _isLocal ? transform.localPosition : transform.position;
                _toV = _args["position"] is Transform pt ? (_isLocal ? pt.localPosition : pt.position)
                    : _args["position"] is Vector3 pv ? pv : Axes(_fromV);
                break;
            case "move":
                _isLocal = false;
                _fromV = transform.position;
                // The amount is always turned by the object's rotation; real iTween reads a
                // "space" argument (Self by default) and moves along world axes when it is
                // Space.World.
                _toV = _fromV + transform.rotation * (_args["amount"] is Vector3 a ? a : Axes(Vector3.zero));
                break;
            case "scale":
                _fromV = transform.localScale;
                _toV = _args["scale"] is Transform st ? st.localScale : _args["scale"] is Vector3 sv ? sv : Axes(_fromV);
                break;
            case "color":
                // Only this Renderer's main material colour is read and written, starting from
                // white with no Renderer; real iTween covers all of a Renderer's materials and
                // also a Light's colour.
                var r = TargetRenderer;
                _fromC = r != null ? r.material.color : Color.white;
                _toC = _args["color"] is Color c ? c
                    : new Color(_args.Contains("r") ? (float)_args["r"] : _fromC.r, _args.Contains("g") ? (float)_args["g"] : _fromC.g,
                        _args.Contains("b") ? (float)_args["b"] : _fromC.b, _args.Contains("a") ? (float)_args["a"] : _fromC.a);
                break;
            case "value":
                _fromValue = _args["from"];
                _toValue = _args["to"];
                break;
        }
    }

    private float Ease(float t)
    {
        switch (easeType)
        {
            case EaseType.linear:
            // Punch is eased as linear here; real iTween's punch curve swings out and returns to
            // the start value.
            case EaseType.punch:
                return t;
            case EaseType.spring:
                t = Mathf.Clamp01(t);
                return ((float)Math.Sin(t * Math.PI * (0.2f + 2.5f * t * t * t)) * (float)Math.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            default:
                // Curves other than linear, punch and spring come from DOTween's EaseManager by
                // dropping the "ease" prefix (easeOutQuad gives OutQuad), not from iTween's own
                // easing functions.
                var ease = (DG.Tweening.Ease)Enum.Parse(typeof(DG.Tweening.Ease), easeType.ToString().Substring(4));
                return EaseManager.Evaluate(ease, null, t, 1f, 1.70158f, 0f);
        }
    }

    private void Apply(float percentage)
    {
        float e = percentage >= 1f ? 1f : percentage <= 0f ? 0f : Ease(percentage);
        switch (type)
        {
            case "move":
                var p = e >= 1f ? _toV : Vector3.LerpUnclamped(_fromV, _toV, e);
                if (_isLocal)
                    transform.localPosition = p;
                else
                    transform.position = p;
                break;
            case "scale":
                transform.localScale = e >= 1f ? _toV : Vector3.LerpUnclamped(_fromV, _toV, e);
                break;
            case "color":
                var r = TargetRenderer;
                if (r != null)
                    r.material.color = e >= 1f ? _toC : new Color(_fromC.r + (_toC.r - _fromC.r) * e, _fromC.g + (_toC.g - _fromC.g) * e,
                        _fromC.b + (_toC.b - _fromC.b) * e, _fromC.a + (_toC.a - _fromC.a) * e);
                break;
            case "value":
                _args["onupdateparams"] = Value(e);
                break;
        }
        CallBack("onupdate");
    }

    private object Value(float e)
    {
        if (e >= 1f)
            return _toValue;
        switch (_fromValue)
        {
            case float f:
                return f + ((float)_toValue - f) * e;
            case Vector2 v2:
                return Vector2.LerpUnclamped(v2, (Vector2)_toValue, e);
            case Vector3 v3:
                return Vector3.LerpUnclamped(v3, (Vector3)_toValue, e);
            case Color c:
                var to = (Color)_toValue;
                return new Color(c.r + (to.r - c.r) * e, c.g + (to.g - c.g) * e, c.b + (to.b - c.b) * e, c.a + (to.a - c.a) * e);
            default:
                return _toValue;
        }
    }

    private void TweenComplete()
    {
        isRunning = false;
        if (loopType == LoopType.none)
            Dispose();
        else
        {
            if (loopType == LoopType.pingPong)
                _reverse = !_reverse;
            _runningTime = 0f;
            isRunning = true;
        }
        CallBack("oncomplete");
    }

    private void CallBack(string callbackType)
    {
        if (!_args.Contains(callbackType) || _args.Contains("ischild"))
            return;
        var target = _args[callbackType + "target"] as GameObject ?? gameObject;
        switch (_args[callbackType])
        {
            case string name:
                target.SendMessage(name, _args[callbackType + "params"], SendMessageOptions.DontRequireReceiver);
                break;
            case Action<object> action:
                action(_args[callbackType + "params"]);
                break;
            default:
                Debug.LogError("iTween Error: Callback method references must be passed as a String!");
                Dispose();
                break;
        }
    }

    private void Dispose()
    {
        _stopped = true;
        isRunning = false;
        Destroy(this);
    }
}
