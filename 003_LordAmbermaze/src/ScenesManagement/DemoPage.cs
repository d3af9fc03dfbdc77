/*
 * An empty MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using LordAmbermaze.Player;
using LordAmbermaze.Player.State;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LordAmbermaze.ScenesManagement
{
    public class DemoPage : MonoBehaviour
    {

    }
}
