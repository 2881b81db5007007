/*
 * Starts the engine on an 80 by 50 console, registers four screens under the names used for
 * switching, opens MainMenu, runs the game loop, then shuts down.
 */
namespace ThePits
{
	class Program
	{
		static void Main(string[] args)
		{
			CGE.Game.Init(80, 50, "ThePits", 4);

			PitScreen pitScreen = new PitScreen();
			MainMenu menu = new MainMenu();
            StartDialog sd = new StartDialog();
            RoundScreen rscreen = new RoundScreen();

			CGE.Game.AddGameScreen("PitScreen", pitScreen);
			CGE.Game.AddGameScreen("MainMenu", menu);
            CGE.Game.AddGameScreen("StartDialog", sd);
            CGE.Game.AddGameScreen("RoundScreen", rscreen);

			CGE.Game.SetGameScreen("MainMenu");
			CGE.Game.Run();

			CGE.Game.Shutdown();
		}
	}
}
