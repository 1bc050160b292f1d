/*
 * Gives the credits screen a GameMenu with an empty title and both numeric arguments zero, and
 * nothing more.
 */
namespace ElementalGame
{
    public class CreditsScreen : GameScreen
    {
        public CreditsScreen()
        {
            this.menu = new GameMenu("", 0, 0);
        }
    }
}
