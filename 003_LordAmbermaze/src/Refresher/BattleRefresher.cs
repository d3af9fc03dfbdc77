/*
 * MonoBehaviour that holds an array of IRefresheable references; its Start and Refresh bodies take
 * no action.
 */
using LordAmbermaze.Monsters.MoveBehaviour;
using UnityEngine;

namespace LordAmbermaze.Refresher
{
    public class BattleRefresher: MonoBehaviour
    {
        private IRefresheable[] _refresheables;


        void Start()
        {
        }
        public void Refresh()
        {
        }
    } 
}
