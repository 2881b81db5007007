/*
 * Declares an empty Music class whose constructor sets no state.
 */
namespace CSConsoleGame
{
    public class Music
    {
        public Music ()
        {
        }
    }
}
