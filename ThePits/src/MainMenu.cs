using System;
using CGE;

namespace ThePits
{
	/// <summary>
	/// Main menu with a start entry leading to the intro dialog and a quit entry.
	/// </summary>
	public class MainMenu  : MenuScreen
	{
		public MainMenu()
		{
		}
		
		public override void Init()
		{
			// Create the menu style
			MenuStyle style = new MenuScreen.MenuStyle();
			
			// Title is black on cyan
			style.TitleColors[0] = ConsoleColor.Black;
			style.TitleColors[1] = ConsoleColor.Cyan;
			
			// Menu text is black on gray
			style.TextColors[0] = ConsoleColor.Black;
			style.TextColors[1] = ConsoleColor.Gray;
			
			// Highlighted text is black on white
			style.HighlightedTextColors[0] = ConsoleColor.Black;
			style.HighlightedTextColors[1] = ConsoleColor.White;
			
			// We want a fancy animation for the selector on the left and right
			style.LeftSelectorIdleAnim = new Animation("..\\..\\Data\\Animations\\testLeftSelect.xml");
            style.RightSelectorIdleAnim = new Animation("..\\..\\Data\\Animations\\testRightSelect.xml");
			
			// Put a border around the menu
			style.BorderSize = 4;

			// Put two blank lines under the title
			style.NumLinesUnderTitle = 2;
			
			// Init runs again each time the menu comes back, so the items are appended only
			// when no style has been set yet
			bool firstInit = (Style == null);

			// Apply all of the menu style changes
			Title = "The Pits";
			this.Style = style;
			
			// Add a start game text and a quit game entry
			if(firstInit)
			{
				AppendItem("Start Game", "StartDialog", null, null);
				// Quit has no target screen; it only runs Game.Quit.
				AppendItem("Quit Game", null, null, Game.Quit);
			}
		
			// Call init to force these entries to refresh
			base.Init();
		}
	}
}
