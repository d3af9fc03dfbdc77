/*
 * Turns a count of seconds into "Hh MMm SSs". For example, 3725 becomes 1h 02m 05s, and hours are
 * not capped at 24.
 */
namespace LordAmbermaze.UI.FinishStat.Formatter
{
    public class TimeFormatter : IFormatter
    {
        public string Format(int digits)
        {
            var second = (digits % 60);
            var mins = (digits / 60);
            var hour = (mins / 60);
            var min = (mins % 60);
            return string.Format("{0}h {1:00}m {2:00}s", hour, min, second);
        }
    }
}
