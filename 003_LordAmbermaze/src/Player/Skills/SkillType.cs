/*
 * Names the kinds of skill an ISkillAction reports through its SkillType property.
 */
namespace LordAmbermaze.Player.Skills
{
    public enum SkillType
    {
        None,
        Common,
        Sword,
        Bow
    }
}
