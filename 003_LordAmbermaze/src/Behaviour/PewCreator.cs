/*
 * Gives each created object a random move direction and selects tower types by difficulty.
 */
namespace LordAmbermaze.Behaviour
{
    using UnityEngine;

    public class PewCreator : SuckCreator
    {
        protected override void InitObj(GameObject obj)
        {
            // Random.Range with ints excludes the upper bound, so the direction is one of the
            // first four EMoveDirection values.
            int randomDir = UnityEngine.Random.Range(0, 4);
            obj.GetComponent<ArcherPewBehaviour>().SetDirection((WELSANIA.Core.EMoveDirection)randomDir);
        }

        public override void SetTowersDifficulty(AttackDifficulty difficulty)
        {
            switch (difficulty)
            {
                case AttackDifficulty.medium:
                    eTowers = new ETower[] { ETower.confuse };
                    break;
                case AttackDifficulty.hard:
                    eTowers = new ETower[] { ETower.bow, ETower.confuse };
                    break;

                default:
                    // A length-one array whose single element holds ETower's zero value.
                    eTowers = new ETower[1];
                    break;
            }
        }
    }
}
