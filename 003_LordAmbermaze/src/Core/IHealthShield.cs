/*
 * Exposes a float CurrentShield, whereas IShield's CurrentShield is an int.
 */
namespace LordAmbermaze.Core
{
	public interface IHealthShield
	{
		float CurrentShield { get; }
	}
}
