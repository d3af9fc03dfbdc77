/*
 * Merchant with an empty window name whose Start skips base setup.
 */
namespace LordAmbermaze.Interactions
{
	public class EmptyMerchant: SkillsMerchant
	{
		public override string OpenWindow => "";

		protected override void Start() { }
	}
}
