/*
 * Skills merchant that opens the statues shop instead; all other behaviour is inherited.
 */
using LordAmbermaze.Core;

namespace LordAmbermaze.Interactions
{
    public class StatuesMerchant : SkillsMerchant
    {
        public override string OpenWindow => EventList.OpenStatuesShop;
    }
}
