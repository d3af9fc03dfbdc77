/*
 * Static properties that each return a fixed string for a prompt; most return identifier-style
 * strings.
 */
using UnityEngine;

namespace LordAmbermaze.LocalizationText
{
    public static class Texts
    {
        //Запустить новую игру
        public static string TryStartGame
        {
            get => "DoYouWantToStartANewGame?AutosaveWillBeUpdated.";
        }

        //Вы хотите выйти из игры?
        public static string WantExitGame
        {
            // Unlike its neighbours, returns the readable phrase itself rather than an
            // identifier-style string.
            get => "Вы хотите выйти из игры?";
        }

        //Купить навык
        public static string BuySkill
        {
            get => "WantBuyThisSkill2";
        }

        //Апгрейд навыка
        public static string BuySkillUpgrade
        {
            get => "WantUpgradeThisSkill";
        }
    }
}
