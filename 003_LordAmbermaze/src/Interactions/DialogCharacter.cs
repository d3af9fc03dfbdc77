/*
 * Merchant whose interaction runs the sibling DialogAction and opens no window.
 */
using LordAmbermaze.Cutscenes;

namespace LordAmbermaze.Interactions
{
	public class DialogCharacter: SkillsMerchant
	{
		public override string OpenWindow => "";

		public override void Activate()
		{
			GetComponent<DialogAction>().Execute();
		}
	}
}
