/*
 * Lists the clip kinds for IAnimManager.Play and IAnimation. idle is 0 and the default, while none
 * is the last member with value 36, not the default.
 */
namespace LordAmbermaze.Core
{
	public enum AnimTypes
	{
		idle,
		attack,
		move,
		damage,
		prepare,
		move_up,
		move_down,
		move_left,
		move_right,
		attack_up,
		attack_down,
		attack_left,
		attack_right,
		kick_left,
		kick_right,
		kick_up,
		kick_down,
		restore,
		fall,
		receive_crystal,
		bow_idle,
		bow_fire,
		explosion,
		spawn_left,
		spawn_right,
		bow_idle_down,
		bow_idle_up,
		bow_fire_down,
		bow_fire_up,
		jump,
		wide_attack_up,
		wide_attack_down,
		wide_attack_left,
		wide_attack_right,
		teleport_in,
		teleport_out,
		none
	}
}
