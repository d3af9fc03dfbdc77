/*
 * Lists the Animator parameter keys that IAnimManager.SetParameter takes, from agro to wide.
 */
namespace LordAmbermaze.Core
{
	public enum AnimParam
	{
		agro,
		move,
		bow,
		x,
		y,
		stun,
		blocked,
		sleep,
		fishing,
		prepare,
		wide
	}
}
