/*
 * A sound that callers start with Play, with no arguments.
 */
namespace LordAmbermaze.Sounds
{
    public interface ISound
    {
        void Play();
    }
}
