/*
 * Title screen whose untitled menu sits at the window's centre.
 */
namespace ElementalGame {
    public class TitleScreen : GameScreen {
        public TitleScreen() {
            menu = new GameMenu("", ElementalGame.GAME_WINDOW_WIDTH / 2, ElementalGame.GAME_WINDOW_HEIGHT / 2);
        }
    }
}
