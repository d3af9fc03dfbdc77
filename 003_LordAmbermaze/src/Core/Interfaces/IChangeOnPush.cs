namespace LordAmbermaze.Core.Interfaces
{
	/// <summary>
	/// A unit part that redraws what it prepares when its unit is about to be pushed; the members
	/// are those of IPrepareAttackPushable.
	/// </summary>
	public interface IChangeOnPush : IPrepareAttackPushable
	{
	}
}
