/*
 * Merchant that opens the estus upgrade window and is available while the MaxEstus counter is
 * below 3 or a present can be given.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Depot;


namespace LordAmbermaze.Interactions
{
    public class WitchMerchant : SkillsMerchant
    {
        public override bool Available => (int)Storage.Instance.Get("MaxEstus") < 3 ||
                                          _romancingInteraction.CouldGivePresent();
        public override string OpenWindow => EventList.OpenUpgradeEstus;
    }
}
