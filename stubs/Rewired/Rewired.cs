// Stand-in for the Rewired input plug-in: one player whose actions the start (and tests) press through
// Host.Press and hold through Host.Hold. Rewired is ready while an InputManager component is alive, as in the game's scenes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public sealed class InputManager : MonoBehaviour
    {
        private void Awake() => ReInput.managers++;
        private void OnDestroy() => ReInput.managers--;
    }

    public sealed class Joystick
    {
        public Guid hardwareTypeGuid { get; set; }
        public string name { get; set; }
        public int id { get; set; }
    }

    public sealed class Player
    {
        internal readonly HashSet<string> down = new HashSet<string>();
        internal readonly HashSet<string> held = new HashSet<string>();
        internal readonly HashSet<string> up = new HashSet<string>();
        internal readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public int id { get; internal set; }
        public string name { get; internal set; }
        public ControllerHelper controllers { get; } = new ControllerHelper();

        public bool GetButtonDown(string actionName) => down.Contains(actionName);
        public bool GetButtonUp(string actionName) => up.Contains(actionName);
        public bool GetButton(string actionName) => held.Contains(actionName);
        public bool GetAnyButtonDown() => down.Count > 0;
        public bool GetAnyButton() => held.Count > 0;
        /// <summary>
        /// The raw and plain reads give the same stored value here, whereas in Rewired GetAxis
        /// applies the action's input behaviour (sensitivity, digital axis simulation), which
        /// GetAxisRaw skips.
        /// </summary>
        public float GetAxis(string actionName) => axes.TryGetValue(actionName, out var v) ? v : 0f;
        public float GetAxisRaw(string actionName) => GetAxis(actionName);

        public sealed class ControllerHelper
        {
            public IList<Joystick> Joysticks { get; } = new List<Joystick>();
            public int joystickCount => Joysticks.Count;
            /// <summary>
            /// Both are fixed true here, whereas in Rewired they report whether a keyboard or mouse
            /// is assigned to this player.
            /// </summary>
            public bool hasKeyboard => true;
            public bool hasMouse => true;
        }
    }

    public static class ReInput
    {
        internal static int managers;
        private static readonly List<string> Queued = new List<string>();
        private static readonly List<string> Released = new List<string>();
        private static readonly List<string> Tilted = new List<string>();
        private static readonly Dictionary<string, int> Holding = new Dictionary<string, int>();
        private static readonly PlayerHelper Helper = new PlayerHelper();
        private static bool _hooked;

        public static bool isReady => managers > 0;
        public static PlayerHelper players => Helper;

        /// <summary>Queues a press for the next frame: down and held in it, up in the frame after. "Axis+" / "Axis-" hold an axis at 1 / -1 for that frame.</summary>
        internal static void Press(string action)
        {
            if (!_hooked)
            {
                _hooked = true;
                Host.EarlyFrame += NextFrame;
            }
            Queued.Add(action);
        }

        /// <summary>Queues a press held for that many frames: down in the first, held through them, up in the frame after.</summary>
        internal static void Hold(string action, int frames)
        {
            Press(action);
            Holding[action] = frames;
        }

        private static void NextFrame()
        {
            var p = Helper.GetPlayer(0);
            p.down.Clear();
            p.up.Clear();
            foreach (var a in Tilted)
                p.axes.Remove(a);
            Tilted.Clear();
            foreach (var a in Released.ToArray())
            {
                if (Holding.TryGetValue(a, out var left) && --left > 0)
                {
                    Holding[a] = left;
                    continue;
                }
                Holding.Remove(a);
                Released.Remove(a);
                p.held.Remove(a);
                p.up.Add(a);
            }
            foreach (var a in Queued)
            {
                if (a.EndsWith("+") || a.EndsWith("-"))
                {
                    var axis = a.Substring(0, a.Length - 1);
                    p.axes[axis] = a.EndsWith("+") ? 1f : -1f;
                    Tilted.Add(axis);
                    continue;
                }
                p.down.Add(a);
                p.held.Add(a);
                Released.Add(a);
            }
            Queued.Clear();
        }

        internal static void ResetInput()
        {
            Queued.Clear();
            Released.Clear();
            Tilted.Clear();
            Holding.Clear();
            Helper.Clear();
            managers = 0;
        }

        public sealed class PlayerHelper
        {
            private readonly List<Player> _players = new List<Player>();

            public Player GetPlayer(int playerId)
            {
                // Any id gets a player here, made on first request; asking for id 2 first also
                // makes ids 0 and 1, named "Player0" to "Player2". Rewired only has the players
                // defined in its input manager.
                while (_players.Count <= playerId)
                    _players.Add(new Player { id = _players.Count, name = "Player" + _players.Count });
                return _players[playerId];
            }

            public Player GetPlayer(string playerName) => _players.Find(p => p.name == playerName);
            public IList<Player> AllPlayers => _players;
            public int playerCount => _players.Count;

            internal void Clear()
            {
                foreach (var p in _players)
                {
                    p.down.Clear();
                    p.held.Clear();
                    p.up.Clear();
                    p.axes.Clear();
                    p.controllers.Joysticks.Clear();
                }
            }
        }
    }
}
