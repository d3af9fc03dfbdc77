/*
 * Empty MonoBehaviour with no members; attaching it adds no behaviour.
 */
using LordAmbermaze.Player.Skills;
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    public class SkillsUIManager : MonoBehaviour
    {
    }
}
