using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public static class DebounceManager
{
    private static readonly Dictionary<object, Coroutine> _debounceCoroutines = new();
    private static MonoBehaviour _coroutineRunner;

    /// <summary>
    /// The runner is created on first use and survives scene loads. Unity's null check makes a
    /// destroyed runner get rebuilt.
    /// </summary>
    private static MonoBehaviour CoroutineRunner
    {
        get
        {
            if (_coroutineRunner == null)
            {
                var go = new GameObject("DebounceManager");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _coroutineRunner = go.AddComponent<DebounceRunner>();
            }
            return _coroutineRunner;
        }
    }

    /// <summary>
    /// Запускает дебаунс: выполнит действие через delaySeconds, сбросив предыдущее.
    /// </summary>
    /// <param name="key">Ключ, по которому идентифицируется задержка</param>
    /// <param name="action">Действие, которое будет вызвано</param>
    /// <param name="delaySeconds">Задержка в секундах</param>
    public static void Debounce(object key, Action action, float delaySeconds)
    {
        // A new call with the same key cancels the pending one, so only the latest action runs,
        // delaySeconds after the last call.
        if (_debounceCoroutines.TryGetValue(key, out var existing))
        {
            CoroutineRunner.StopCoroutine(existing);
        }

        _debounceCoroutines[key] = CoroutineRunner.StartCoroutine(DebounceRoutine(key, action, delaySeconds));
    }

    /// <summary>
    /// Отменяет активный дебаунс по ключу.
    /// </summary>
    public static void Clear(object key)
    {
        if (_debounceCoroutines.TryGetValue(key, out var existing))
        {
            CoroutineRunner.StopCoroutine(existing);
        }
    }

    private static IEnumerator DebounceRoutine(object key, Action action, float delaySeconds)
    {
        // WaitForSeconds uses scaled time, so while timeScale is 0 the action does not fire.
        yield return new WaitForSeconds(delaySeconds);
        action.Invoke();
        _debounceCoroutines.Remove(key);
    }

    // Пустой MonoBehaviour, чтобы StartCoroutine работал
    private class DebounceRunner : MonoBehaviour
    {
    }
}
