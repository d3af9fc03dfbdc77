/*
 * Declares no members, so any type can implement it.
 */
namespace LordAmbermaze.UI.ProgressBar
{
    public interface IProgressBarColor
    {
    }
}
