/*
 * Turns an integer stat into display text, as TimeResult does.
 */
namespace LordAmbermaze.UI.FinishStat.Formatter
{
    public interface IFormatter
    {
        string Format(int digits);
    }
}
