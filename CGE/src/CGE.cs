using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Permissions;

namespace CGE
{
  // Game system used to create the game screens and to update them in the 
  // game loop
  public static class Game
  {
    /// <summary>
    /// Screens are keyed by name; adding under an existing name replaces the earlier screen without
    /// shutting it down.
    /// </summary>
    private static Dictionary<String, GameScreen> gameScreens = new Dictionary<String,GameScreen>();
    private static String curGameScreen;
    private static bool quitFlag = false;
    private static int lastTicks, curTicks;
    private static float deltaTime = 0;

    // Adds a new game screen with the named passed in
    public static void AddGameScreen(String name, GameScreen screen)
    {
      // An existing entry under the same name is overwritten silently.
      gameScreens[name] = screen;
    }

    // Gets the screen object for the name passed in
    public static GameScreen GetGameScreen(String name)
    {
      // An unknown name throws KeyNotFoundException rather than returning null.
      return gameScreens[name];
    }

    // Sets the current game screen.  It shuts down the previous game screen
    // before it sets the new one, and then calls its Init function.
    // This allows you to change when screens are shut down and initialized
    // independently of the main game loop
    public static void SetGameScreen(String name)
    {
      // Setting the screen that is already current does nothing, so it is neither shut down nor
      // initialized again.
      if(name != curGameScreen)
      {
        if(curGameScreen != null)
        {
          // The old screen is looked up before curGameScreen changes, because the name is
          // overwritten just below.
          GameScreen oldScreen = gameScreens[curGameScreen];

          if(oldScreen != null)
          {
            oldScreen.Shutdown();
          }
        }
        
        // The new name is stored before Init runs, so an Init that calls SetGameScreen again ends
        // up with its own target as the current screen.
        curGameScreen = name;

        // An unregistered name throws here after curGameScreen has already changed and the old
        // screen has been shut down.
        GameScreen screen = gameScreens[curGameScreen];

        if(screen != null)
        {
          screen.Init();
        }
      }
    }

    // Returns if the program should quit
    public static bool QuitFlag
    {
      get
      {
        return quitFlag;
      }

      set
      {
        quitFlag = value;
      }
    }

    // Initializes the game, starting with the console window
    public static void Init(int width, int height, String name, int numLayers)
    {
      // The window is sized before any layer exists, because every VideoLayer takes its size from
      // Console.BufferWidth and BufferHeight at construction.
      ConsoleWindow.Init(width, height, false, name);
      // Renderer.Init adds layer 0, so numLayers extra layers give numLayers + 1 in total;
      // MenuScreen draws on layers 1 and 2, so it needs numLayers of at least 2.
      Renderer.Init();

      for(int i = 0;i < numLayers;i++)
      {
        Renderer.AddLayer();
      }
    }

    // Runs the game until the need to quit has been determined by the
    // currently running game screen
    public static void Run()
    {
      // Seeding curTicks before the loop makes the first frame's delta close to zero instead of
      // the whole uptime.
      curTicks = Environment.TickCount;
      do
      {
        lastTicks = curTicks;
        curTicks = Environment.TickCount;
        // Environment.TickCount is in milliseconds and wraps around; subtracting int values keeps
        // the difference correct across one wrap.
        int deltaTicks = curTicks - lastTicks;

        // One millisecond is 10000 TimeSpan ticks, so 16 ms gives 160000 ticks, which is 0.016
        // seconds.
        TimeSpan ts = new TimeSpan(deltaTicks * 10000L);
        deltaTime = (float)ts.TotalSeconds;

        // SetGameScreen must have been called before Run, otherwise curGameScreen is null and the
        // lookup throws.
        gameScreens[curGameScreen].Update(deltaTime);

        // The cursor is parked on the bottom row after each frame, away from drawn content, so
        // echoed keys land there.
        Console.SetCursorPosition(1, Console.BufferHeight - 1);
      }while(!quitFlag);

      // Only the screen that is current when the loop ends gets shut down here; screens left
      // earlier were already shut down by SetGameScreen.
      gameScreens[curGameScreen].Shutdown();
    }

    // Shuts down the game, restoring the console window to its original state
    public static void Shutdown()
    {
      ConsoleWindow.Shutdown();
    }

    // This quits the game, setting the program up to exit
    public static void Quit()
    {
      QuitFlag = true;
    }
    
  }

  // Base class for the objects that are capable of drawing into the screen
  // buffer.  This currently would not be a usable class unless in the
  // framework provided
  public abstract class ScreenObject 
  {
    /// <summary>
    /// Derived Update methods copy posX/posY into oldPosX/oldPosY after drawing, so ClearObject
    /// erases the position that was last drawn.
    /// </summary>
    protected int posX, posY;
    protected int oldPosX, oldPosY;
    protected bool needRedraw = true;
    protected int layer = 0;

    public int Layer
    {
      get
      {
        return layer;
      }

      set
      {
        // The object is cleared from the layer it was drawn on, but only on the renderer's current
        // layer, so the caller must select the right layer first.
        if(value != layer)
        {
          // Clear out the old layer
          ClearObject();

          // Draw into new layer on next update call
          layer = value;
        }
      }
    }

    public int PosX
    {
      get
      {
        return posX;
      }

      set
      {
        if(value != posX)
        {
          // Only a real change marks the object dirty, so assigning the same position every frame
          // does not force a redraw.
          posX = value;
          needRedraw = true;
        }
      }
    }

    public int PosY
    {
      get
      {
        return posY;
      }

      set
      {
        if(value != posY)
        {
          posY = value;
          needRedraw = true;
        }
      }
    }

    // Updates the object.  This is the only function a derived class is
    // actually required to implement
    public abstract void Update(float deltaTime);
    
    // Clears the object out of the current location, used by the Update
    // class as well as when moving the object through the game loop
    protected abstract void ClearObject();
  }

  // An object that will draw a pre-defined set of text into the screen buffer.
  // The text can be drawn as a whole, or blink out one char at a time with
  // a set amount of time between each character draw
  public class TextObject : ScreenObject
  {
    /// <summary>
    /// numChars counts how many leading characters of text are shown; it stays between 0 and
    /// text.Length.
    /// </summary>
    private String text;
    private int numChars = 0;
    /// <summary>
    /// curCharTime resets to 0 whenever a character is revealed, so leftover time is dropped and at
    /// most one character appears per update.
    /// </summary>
    private float curCharTime = 0;
    /// <summary>
    /// A delay of zero shows the whole text at once instead of revealing it one character at a
    /// time.
    /// </summary>
    private float charDelayTime = 0;
    public ConsoleColor BackgroundColor;
    public ConsoleColor ForegroundColor;
    
    // Create a new text object
    public TextObject(String text, ConsoleColor backgroundColor, ConsoleColor foregroundColor, float charDelayTime)
    {
      this.text = text;
      this.BackgroundColor = backgroundColor;
      this.ForegroundColor = foregroundColor;
      this.charDelayTime = charDelayTime;
    }

    // If there should be a delay between each character draw
    public float CharDelayTime
    {
      get
      {
        return charDelayTime;
      }

      set
      {
        charDelayTime = value;
        needRedraw = true;
      }
    }

    // Ensures that all characters of the string are drawn this update call
    public void Finish()
    {
      // Finish only takes effect on the next Update, which does the drawing.
      numChars = text.Length; // Use all the characters
      needRedraw = true;
    }

    // The text that the object contains
    public String Text
    {
      get
      {
        return text;
      }
      
      set
      {
        text = value;
        // Changing the text restarts the reveal from the first character; the old text is not
        // cleared from the screen here.
        numChars = 0;
        needRedraw = true;
        curCharTime = 0;
      }
    }

    // Clear the object out of the buffer from its old draw position
    protected override void ClearObject()
    {
      // Throws if text is null, because Substring is called on it.
      Renderer.ClearText(oldPosX, oldPosY, text.Substring(0, numChars));
    }

    // The update function for the object that does the drawing in the
    // buffer
    public override void Update(float deltaTime)
    {
      // A null text draws nothing and also leaves oldPosX/oldPosY unchanged.
      if(text == null)
      {
        return;
      }

      // newChar is decided before the redraw check because the character count only grows inside
      // the redraw branch.
      bool newChar = false;

      // Check if we are blinking out text
      if(charDelayTime != 0)
      {
        // Get current char time
        curCharTime += deltaTime;

        // If the char time is big enough, we should show a new character
        if(curCharTime >= charDelayTime)
        {
          newChar = true;
          curCharTime = 0;

          // Set the need to redraw flag
          needRedraw = true;
        }
      }
      else
      {
        // We aren't blinking out each character in the string, 
        // so just use it all now
        numChars = text.Length;
      }

      // If we need to redraw at all and numChars is big enough (even if they
      // don't want to blink out the text)
      if(needRedraw)
      {
        // Fix the old position of the object
        if(oldPosX != posX || oldPosY != posY)
        {
          // The clear uses the characters shown before this update's increment, matching what is
          // on screen.
          ClearObject();
        }

        // If the variable is set, increment the number of things to draw on
        // the screen
        if(newChar)
        {
          // The count grows by one per elapsed delay, so a 10-character text at 0.05 s per
          // character is fully shown after about 0.5 s.
          numChars++;

          // Check that we didn't overstep the bounds of text for this
          // string
          if(numChars > text.Length)
          {
            numChars = text.Length;
          }
        }

        // Draw numChar's number of characters into the string
        Renderer.DrawText(posX, posY, BackgroundColor, ForegroundColor, text.Substring(0, numChars));
      }

      // Store the position
      oldPosX = posX;
      // needRedraw is never reset here, so the text is redrawn on every update once it has been
      // set.
      oldPosY = posY;
    }

    // Whether or not the text has been fully displayed
    public bool IsDone
    {
      get
      {
        // A null text counts as not done, so a DialogScreen created with null text stays busy
        // until Init loads its file.
        return text != null && numChars == text.Length;
      }
    }
  }
  
  // Game screens are used to separate the different parts of the game from
  // each other and clean them up from memory
  public abstract class GameScreen
  {
    /// <summary>
    /// Function that sets up everything the screen needs to run, and perform
    /// any pre-drawing that needs to be performed
    /// </summary>
    public abstract void Init();

    /// <summary>
    /// Function that cleans up all resources used by the game, along with
    /// other cleanup that needs to occur.  Base classes will not usually
    /// have to worry about calling their base class version of this function
    /// </summary>
    public abstract void Shutdown();

    /// <summary>
    /// Every game frame, this function will be called to allow a screen
    /// to perform complicated tasks that are frame-dependant.
    /// </summary>
    /// <param name="deltaTime">The time that has passed since the last frame</param>
    public abstract void Update(float deltaTime);
  }
  
  // Class used to control the console window.  The console window is not
  // a Windows window in any shape or form, but a file handle the OS gives
  // us to draw text-based games.
  public static class ConsoleWindow
  {
    // Old console settings
    static int oldWidth, oldHeight;
    /// <summary>
    /// Every setting that Init changes is saved here so that Shutdown can restore it.
    /// </summary>
    static int oldBufferWidth, oldBufferHeight;
    static ConsoleColor oldForegroundColor, oldBackgroundColor;
    static bool oldShowCursor;
    static String oldTitle;

    // If the class has been initialized
    static bool wasInitialized = false;

    // Initializes the console window with the width and height as well
    // as the showCursor and the title
    public static void Init(int width, int height, bool showCursor, String title)
    {
      // Throw exception for Init called twice
      if(wasInitialized)
      {
        throw new Exception("Console window has attempted two successive initializations.  Window must be shut down before being initialized again");
      }

      // Check width and height boundaries
      if(width < 1 || width > Console.LargestWindowWidth)
      {
        // Console.WindowWidth throws if it is set larger than LargestWindowWidth, so the size is
        // checked before any state is changed.
        throw new ArgumentOutOfRangeException("width");
      }

      if(height < 1 || height > Console.LargestWindowHeight)
      {
        throw new ArgumentOutOfRangeException("height");
      }

      // Otherwise, store old information
      oldWidth = Console.WindowWidth;
      // The old values are saved before any setter runs, so an exception during setup does not
      // leave half-saved settings.
      oldHeight = Console.WindowHeight;
      oldBufferWidth = Console.BufferWidth;
      oldBufferHeight = Console.BufferHeight;
      oldForegroundColor = Console.ForegroundColor;
      oldBackgroundColor = Console.BackgroundColor;
      oldShowCursor = Console.CursorVisible;
      oldTitle = Console.Title;

      // Set the new options on the console window
      try
      {
        Console.WindowWidth = width;
        // The window is set before the buffer; the buffer may not be smaller than the window, so
        // shrinking the window first lets the buffer shrink to the same size.
        Console.WindowHeight = height;
        // A buffer exactly the window's size means no scrollback, so Renderer coordinates match
        // screen cells.
        Console.BufferWidth = width;
        Console.BufferHeight = height;
      }
      catch(NotSupportedException)
      {
        // A terminal that can't be resized (Mono on Linux) keeps its own size
      }
      Console.CursorVisible = showCursor;
      Console.Title = title;

      // Clear the window and reset all colors
      Console.ResetColor();
      // ResetColor comes first so that Clear fills the screen with the default colours.
      Console.Clear();
      
      wasInitialized = true;
    }

    // Shuts down the console window, restoring all console settings from
    // before the window was initialized
    public static void Shutdown()
    {
      // Throw error if not initialized
      if(!wasInitialized)
      {
        throw new Exception("Console window has attempted to shut down without first being initialized.");
      }

      // Otherwise, restore all old settings
      try
      {
        // The buffer is restored before the window, in the reverse of Init's order, because the
        // window may not grow past the buffer.
        Console.BufferWidth = oldBufferWidth;
        Console.BufferHeight = oldBufferHeight;
        Console.WindowWidth = oldWidth;
        Console.WindowHeight = oldHeight;
      }
      catch(NotSupportedException)
      {
        // A terminal that can't be resized kept its own size in Init
      }
      Console.ForegroundColor = oldForegroundColor;
      Console.BackgroundColor = oldBackgroundColor;
      Console.CursorVisible = oldShowCursor;
      Console.Title = oldTitle;

      // Clearing the flag allows Init to be called again later.
      wasInitialized = false;
    }
  }

  // You can use this type of game screen to handle the intro text as well
  // as hint text, or maybe a cut scene
  public class DialogScreen : GameScreen
  {
    public delegate void OnFinishDelegate();

    TextObject textObject;
    string textFile;
    string nextScreen;
    bool isDone;
    OnFinishDelegate onFinishDelegate;
    AnimatedObject continuePrompt;
    Animation continuePromptAnim;

    public DialogScreen(String textFile, ConsoleColor backgroundColor, ConsoleColor textColor, 
      float charDelay, Animation continuePromptAnim, OnFinishDelegate onFinishDelegate, String nextScreen)
    {
      this.textFile = textFile;
      this.nextScreen = nextScreen;
      this.onFinishDelegate = onFinishDelegate;
      this.continuePromptAnim = continuePromptAnim;

      // The text starts as null and is loaded in Init, so the file is read each time the screen
      // becomes current.
      textObject = new TextObject(null, backgroundColor, textColor, charDelay);
    }

    public override void Init()
    {
      isDone = false;

      // The file is read on every Init; a missing file throws FileNotFoundException from here.
      String str = File.ReadAllText(textFile);

      // Wrapping uses the buffer width, which Game.Init has set to the window width.
      textObject.Text = StringTools.GetWrappedString(str, Console.BufferWidth);

      Renderer.SetLayer(0);
      // Layer 0 is filled with the text's background colour so that cleared cells show it instead
      // of the default console colour.
      Renderer.Flush(textObject.BackgroundColor, textObject.BackgroundColor, ' ');

      if(continuePromptAnim != null)
      {
        // A new prompt object is created on each Init, so no stale position or frame carries over
        // from a previous visit.
        continuePrompt = new AnimatedObject();
        continuePrompt.PlayAnimation(continuePromptAnim);
      }
    }

    public override void Shutdown()
    {

    }

    public override void Update(float deltaTime)
    {
      // Update text object every frame
      textObject.Update(deltaTime);
     
      // Set done flag
      if(!isDone)
      {
        // isDone stays latched once true, even if the text object later reports otherwise.
        isDone = textObject.IsDone;
      }

      if(isDone && (continuePromptAnim != null))
      {
        continuePrompt.Update(deltaTime);
      }
      
      // Check for input
      if(Console.KeyAvailable)
      {
        // ReadKey without intercept echoes the key, which Game.Run's cursor parking keeps on the
        // bottom row.
        ConsoleKeyInfo key = Console.ReadKey();

        if(!isDone)
        {
          // The first key press while text is still typing only completes the text; a second press
          // is needed to leave.
          textObject.Finish();
          isDone = true;
        }
        else
        {
          // Call delegate
          if(onFinishDelegate != null)
          {
            onFinishDelegate();
          }

          // If there is a next screen, jump to it
          if(nextScreen != null)
          {
            // The delegate runs before the screen switch, so it can still act while this screen is
            // current.
            Game.SetGameScreen(nextScreen);
          }
        }
      }
    }
  }
  
  // A class that handles the display of a menu
  public class MenuScreen : GameScreen
  {
    // Used to store pre-defined items that should be shown on the menu screen.
    // Items can be selected, text can be changed, or if the item has a delegate,
    // then the screen can be changed
    class MenuItem
    {
      public String Text;
      public int PosX, PosY;
      public String GameScreen;
      public Animation CustomLeftSelectAnim;
      public Animation CustomRightSelectAnim;
      /// <summary>
      /// These fields are filled by the MenuItem constructors and read by MenuScreen.Update.
      /// </summary>
      public OnLeftRightKeyDelegate OnLeftRightKeyDelegate;
      public OnSelectDelegate OnSelectDelegate;

      public MenuItem(String text, String screen, OnLeftRightKeyDelegate leftRightDel, OnSelectDelegate selectDel)
      {
        this.Text = text;
        this.GameScreen = screen;
        this.OnLeftRightKeyDelegate = leftRightDel;
        this.OnSelectDelegate = selectDel;
      }

      public MenuItem(String text, String screen, 
        Animation leftSelectAnim, Animation rightSelectAnim, 
        OnLeftRightKeyDelegate leftRightDel, OnSelectDelegate selectDel)
      {
        this.Text = text;
        this.GameScreen = screen;
        // Custom selector animations are kept only when a left one is given; a right animation
        // passed alone is ignored.
        if(leftSelectAnim != null)
        {
          CustomLeftSelectAnim = leftSelectAnim;
          CustomRightSelectAnim = rightSelectAnim;
        }
        this.OnLeftRightKeyDelegate = leftRightDel;
        this.OnSelectDelegate = selectDel;
      }
    }

    // Used to contain all options for the menu, including text colors,
    // animations for both selectors, menu alignment, sound effects, etc.
    public class MenuStyle
    {
      public ConsoleColor BackgroundColor;
      public Animation LeftSelectorIdleAnim;
      public Animation LeftSelectorSelectionAnim;
      public Animation RightSelectorIdleAnim;
      public Animation RightSelectorSelectionAnim;
      public HorizontalAlignment HorizontalAlign;
      public VerticalAlignment VerticalAlign;
      public String ItemChangeSound;
      public String SelectSound;
      public String MusicSound;
      /// <summary>
      /// Each colour pair is indexed as background first and foreground second, matching the
      /// DrawText parameter order.
      /// </summary>
      public ConsoleColor[] TitleColors = new ConsoleColor[2];
      public ConsoleColor[] TextColors = new ConsoleColor[2];
      public ConsoleColor[] HighlightedTextColors = new ConsoleColor[2];
      /// <summary>
      /// Item rows are spaced NumLinesBetweenItems + 1 apart; with 1, items fall on every second
      /// row.
      /// </summary>
      public int NumLinesBetweenItems = 1;
      public int BorderSize = 1;
      public int NumLinesUnderTitle = 2;
    }

    // Used to store the list of items that should be shown on the menu screen
    List<MenuItem> items = new List<MenuItem>();

    // Store a bunch of settings for the menu
    MenuStyle style;

    // The element that is currently selected
    int curItem;

    // The left and right selector graphics show around your chosen option since
    // you cannot change the font size of the console window
    AnimatedObject leftSelector = new AnimatedObject();
    AnimatedObject rightSelector = new AnimatedObject();

    public enum LeftRightKey { Left, Right };
    public enum HorizontalAlignment { LEFT, CENTER, RIGHT };
    public enum VerticalAlignment { TOP, CENTER, BOTTOM };
    public delegate void OnSelectDelegate();
    public delegate void OnLeftRightKeyDelegate(LeftRightKey key);

    int titlePosX, titlePosY;
    String title;
    String previousScreen;

    #region Getters and Setters
    public String PreviousScreen
    {
      get
      {
        return previousScreen;
      }

      set
      {
        previousScreen = value;
      }
    }

    public MenuStyle Style
    {
      get
      {
        return style;
      }

      set
      {
        style = value;
      }
    }

    public String Title
    {
      get
      {
        return title;
      }

      set
      {
        title = value;
      }
    }

    #endregion

    // Call this function to append an item onto the menu.  The items will be organized
    // on the list for you initially, and you shouldn't need to worry about their
    // location on the screen
    public void AppendItem(String text, String screen, OnLeftRightKeyDelegate leftRightDelegate, OnSelectDelegate selectDelegate)
    {
      // Style must be set before any item is appended, because ResortItems reads it and a null
      // style throws.
      items.Add(new MenuItem(text, screen, leftRightDelegate, selectDelegate));
      ResortItems();
    }

    // Appends an item with a custom selection graphics
    public void AppendItem(String text, String screen, Animation customLeftSelectAnim, 
      Animation customRightSelectAnim, OnLeftRightKeyDelegate leftRightDelegate, OnSelectDelegate selectDelegate)
    {
      items.Add(new MenuItem(text, screen, customLeftSelectAnim, customRightSelectAnim, leftRightDelegate, selectDelegate));
      ResortItems();
    }

    public override void Init()
    {
      curItem = 0;
      // The layout is computed again here because the console size may have changed since the
      // items were appended.
      ResortItems();

      // Draw the menu
      Draw();

      // ChangeSelectorAnims indexes items[0], so a menu with no items throws here.
      ChangeSelectorAnims();

      // Null sound names are passed on unchanged; how AudioSystem handles them is up to that
      // class.
      AudioSystem.LoadSound(style.ItemChangeSound);
      AudioSystem.LoadSound(style.SelectSound);
      AudioSystem.LoadSound(style.MusicSound);
    }

    public override void Shutdown()
    {
      AudioSystem.UnloadSound(style.ItemChangeSound);
      AudioSystem.UnloadSound(style.SelectSound);
      AudioSystem.UnloadSound(style.MusicSound);
    }

    public override void Update(float deltaTime)
    {
      // Check for game input
      if(Console.KeyAvailable)
      {
        // Find out what key was pressed
        int oldItem = curItem;
        // Passing false echoes the key.
        ConsoleKeyInfo key = Console.ReadKey(false);

        if(key.Key == ConsoleKey.Enter || key.Key == ConsoleKey.Spacebar)
        {
          // Call delegate
          if(items[curItem].OnSelectDelegate != null)
          {
            // The select delegate runs before any screen change, so it sees this menu as the
            // current screen.
            items[curItem].OnSelectDelegate();
          }

          // If there is a screen to go to, go to it
          if(items[curItem].GameScreen != null)
          {
            Game.SetGameScreen(items[curItem].GameScreen);
            // Returning skips the selector update, so this menu does not draw its selectors after
            // its replacement has been initialized.
            return;
          }
        }
        else if(key.Key == ConsoleKey.Escape)
        {
          if(previousScreen != null)
          {
            // Escape goes back to PreviousScreen when one is set; on a top-level menu it ends the
            // game loop.
            Game.SetGameScreen(previousScreen);
          }
          else
          {
            Game.QuitFlag = true;
          }
          return;
        }
        else if(key.Key == ConsoleKey.DownArrow)
        {
          // Moving down past the last item wraps to the first, and moving up past the first wraps
          // to the last.
          curItem++;
          if(curItem >= items.Count)
          {
            curItem = 0;
          }
          
          ChangeSelectorAnims();
          UpdateSelectionGraphics(oldItem);
        }
        else if(key.Key == ConsoleKey.UpArrow)
        {
          curItem--;
          if(curItem < 0)
          {
            curItem = items.Count - 1;
          }
          ChangeSelectorAnims();
          UpdateSelectionGraphics(oldItem);
        }
        else if(key.Key == ConsoleKey.LeftArrow)
        {
          if(items[curItem].OnLeftRightKeyDelegate != null)
          {
            items[curItem].OnLeftRightKeyDelegate(MenuScreen.LeftRightKey.Left);
          }
        }
        else if(key.Key == ConsoleKey.RightArrow)
        {
          if(items[curItem].OnLeftRightKeyDelegate != null)
          {
            items[curItem].OnLeftRightKeyDelegate(MenuScreen.LeftRightKey.Right);
          }
        }
      }

      // The selectors are placed around the current item's text: the left one two columns before
      // it, the right one a column after its last character.
      if(items.Count > 0)
      {
        // For an item at column 10 with 5 characters, the left selector is at column 8 and the
        // right one at column 16.
        leftSelector.PosX = items[curItem].PosX - 2;
        leftSelector.PosY = items[curItem].PosY;
        rightSelector.PosX = items[curItem].PosX + items[curItem].Text.Length + 1;
        rightSelector.PosY = items[curItem].PosY;
        leftSelector.Update(deltaTime);
        rightSelector.Update(deltaTime);
      }
    }

    private void ChangeSelectorAnims()
    {
      // An item's custom animation restarts each time the item is selected; the idle animation
      // only restarts when it is not already playing.
      if(items[curItem].CustomLeftSelectAnim != null)
      {
        leftSelector.PlayAnimation(items[curItem].CustomLeftSelectAnim);
      }
      else if(leftSelector.Animation != style.LeftSelectorIdleAnim)
      {
        leftSelector.PlayAnimation(style.LeftSelectorIdleAnim);
      }

      if(items[curItem].CustomRightSelectAnim != null)
      {
        rightSelector.PlayAnimation(items[curItem].CustomRightSelectAnim);
      }
      else if(rightSelector.Animation != style.RightSelectorIdleAnim)
      {
        rightSelector.PlayAnimation(style.RightSelectorIdleAnim);
      }
    }
    
    private void UpdateSelectionGraphics(int oldItem)
    {
      // Item text lives on layer 1, the same layer Draw uses for it.
      Renderer.SetLayer(1);
      if(oldItem != curItem)
      {
        // Only the item left and the item entered are redrawn, not the whole menu.
        Renderer.DrawText(items[oldItem].PosX, items[oldItem].PosY, 
          style.TextColors[0], style.TextColors[1], 
          items[oldItem].Text);
        Renderer.DrawText(items[curItem].PosX, items[curItem].PosY, 
          style.HighlightedTextColors[0], style.HighlightedTextColors[1],
          items[curItem].Text);
      }
    }

    // Renders all the text on the screen
    private void Draw()
    {
      Renderer.SetLayer(0);
      // Layer 0 carries the menu background; layers 1 and 2 start out as black blanks.
      Renderer.Flush(style.BackgroundColor, style.BackgroundColor, ' ');
      Renderer.SetLayer(1);
      Renderer.Flush(ConsoleColor.Black, ConsoleColor.Black, ' ');
      Renderer.SetLayer(2);
      Renderer.Flush(ConsoleColor.Black, ConsoleColor.Black, ' ');

      // Title and item text go on layer 1.
      Renderer.SetLayer(1);
      // Draw the menu title, at the specified position
      Renderer.DrawText(titlePosX, titlePosY, 
        style.TitleColors[0], style.TitleColors[1], title);

      for(int i = 0;i < items.Count;i++)
      {
        if(i == curItem)
        {
          Renderer.DrawText(items[i].PosX, items[i].PosY, 
            style.HighlightedTextColors[0], style.HighlightedTextColors[1],
            items[i].Text);
        }
        else
        {
          Renderer.DrawText(items[i].PosX, items[i].PosY, 
            style.TextColors[0], style.TextColors[1],
            items[i].Text);
        }
      }
    }

    // Recalculates the title position, which is determined by item position
    private void RecalcTitlePos()
    {
      switch (style.VerticalAlign)
      {
        case VerticalAlignment.BOTTOM: // title is above all items
          // The title goes above the bottom-aligned block: for height 25, border 1, 3 items spaced
          // 2 apart and 2 lines under the title, titlePosY = 25 - 1 - 6 - 2 = 16.
          titlePosY = Console.BufferHeight - style.BorderSize
            - (items.Count * (style.NumLinesBetweenItems + 1))
            - style.NumLinesUnderTitle;
          break;

        case VerticalAlignment.CENTER: // y position is at center, minus the total height of the items,
          // then minus offset

          int totalMenuHeight = items.Count * (style.NumLinesBetweenItems + 1);
          // For height 25 with 3 items spaced 2 apart, the items begin at row 9 and the title goes
          // at (25 - 6) / 2 - 2 - 1 = 6.
          titlePosY = (Console.BufferHeight - totalMenuHeight) / 2 - style.NumLinesUnderTitle - 1;
          break;

        case VerticalAlignment.TOP: // Title is at top plus index affset
          titlePosY = style.BorderSize;
          break;
      }

      switch (style.HorizontalAlign)
      {
        case HorizontalAlignment.LEFT: // at left with border size offset
          titlePosX = style.BorderSize;
          break;

        case HorizontalAlignment.CENTER: // At center minus half length of title
          // A title longer than the buffer gives a negative position, which DrawText clamps to
          // column 0.
          titlePosX = (Console.BufferWidth - title.Length) / 2;
          break;

        case HorizontalAlignment.RIGHT: // at right minus index offset
          // A null title throws on this line in both the CENTER and RIGHT cases.
          titlePosX = Console.BufferWidth - title.Length - 1;
          break;
      }
    }

    // Resorts the items to alignment options, and auto-fleshes-out link lengths
    // and size offsets
    private void ResortItems()
    {
      int endPosY = 0, tempPosY = 0;

      // ResortItems runs from AppendItem as well as Init, so Style must already be set when items
      // are appended.
      VerticalAlignment valign = style.VerticalAlign;

      switch(valign)
      {
        case VerticalAlignment.BOTTOM:
          tempPosY = style.NumLinesBetweenItems + 1;
          // With a buffer height of 25, border 1 and 3 items spaced 2 apart, the first item goes
          // at row 25 - 1 - 6 + 1 = 19, and the items fill rows 19, 21 and 23.
          endPosY = Console.BufferHeight - style.BorderSize - (items.Count * tempPosY) + 1;
          break;
        case VerticalAlignment.CENTER:
          int menuHeight = items.Count * (style.NumLinesBetweenItems + 1);
          endPosY = (Console.BufferHeight - menuHeight) / 2;
          
          tempPosY = style.NumLinesBetweenItems + 1;
          break;
        case VerticalAlignment.TOP:
          // Top-aligned items begin below the title row and its blank lines: with border 1 and 2
          // lines under the title, the first item is at row 4.
          endPosY = style.BorderSize + style.NumLinesUnderTitle + 1;
          tempPosY = style.NumLinesBetweenItems + 1;
          break;
      }

      foreach(MenuItem item in items)
      {
        int itemLength = item.Text.Length;
        int endPosX = 0;

        switch(style.HorizontalAlign)
        {
        case HorizontalAlignment.LEFT:
          endPosX = style.BorderSize;
          break;
        case HorizontalAlignment.CENTER:
          endPosX = (Console.BufferWidth - itemLength) / 2;
          break;
        case HorizontalAlignment.RIGHT:
          // Right alignment leaves one column beyond the border, which is where the right selector
          // is drawn.
          endPosX = Console.BufferWidth - itemLength - 1 - style.BorderSize;
          break;
        }

        item.PosX = endPosX;
        item.PosY = endPosY;

        endPosY += tempPosY;
      }

      RecalcTitlePos();
    }
  }

  public static class Renderer
  {
    // Internal class contains a buffer of cells at a specified width and height
    private class VideoLayer
    {
      public Cell[,] Buffer;

      public VideoLayer()
      {
        // The layer takes the buffer size at the moment it is created; resizing the console later
        // leaves existing layers with their old dimensions.
        Buffer = new Cell[Console.BufferWidth, Console.BufferHeight];

        for(int j = 0;j < Console.BufferHeight;j++)
        {
          for(int i = 0;i < Console.BufferWidth;i++)
          {
            // Fill the buffer with default cells
            Buffer[i, j] = new Cell();
          }
        }
      }
    }

    // Stores the list of layers to draw
    static List<VideoLayer> layers = new List<VideoLayer>();

    // Current layer that draw functions will go into
    static int curLayer = 0;

    /// <summary>
    /// Represents a "cell" in the screen's buffer, which is really
    /// just a character with a background and foreground color
    /// </summary>
    public class Cell
    {
      public char Character;
      public ConsoleColor ForegroundColor;
      public ConsoleColor BackgroundColor;

      public Cell()
      {
      }

      public Cell(ConsoleColor background, ConsoleColor foreground, char character)
      {
        this.BackgroundColor = background;
        this.ForegroundColor = foreground;
        this.Character = character;
      }
    }

    public static void Init()
    {
      // Add the base layer and make it the current one
      curLayer = AddLayer();
    }

    /// <summary>
    /// Returns the index of the new layer; indices start at 0 and increase in the order layers are
    /// added.
    /// </summary>
    public static int AddLayer()
    {
      VideoLayer layer = new VideoLayer();

      // Add to the layers list
      layers.Add(layer);

      // Return index of new item
      return layers.Count - 1;
    }

    public static void SetLayer(int newLayer)
    {
      curLayer = newLayer;
    }

    /// <summary>
    /// Draws a cell into the buffer at a specific location
    /// </summary>
    /// <param name="x">X position of where to draw it</param>
    /// <param name="y">Y position of where to draw it</param>
    /// <param name="cell">Cell to draw into the buffer</param>
    public static void DrawCell(int x, int y, Cell cell)
    {
      // Out-of-range coordinates are clamped to the nearest edge cell, not skipped, so off-screen
      // drawing piles up on the border.
      if(x < 0)
      {
        x = 0;
      }
      else if(x > Console.BufferWidth - 1)
      {
        x = Console.BufferWidth - 1;
      }

      if(y < 0)
      {
        y = 0;
      }
      else if(y > Console.BufferHeight - 1)
      {
        y = Console.BufferHeight - 1;
      }

      VideoLayer layer = layers[curLayer];

      // Stores the cell into the buffer so that it can be recalled when necessary
      layer.Buffer[x, y].BackgroundColor = cell.BackgroundColor;
      layer.Buffer[x, y].ForegroundColor = cell.ForegroundColor;
      layer.Buffer[x, y].Character = cell.Character;

      Console.SetCursorPosition(x, y);
      Console.BackgroundColor = cell.BackgroundColor;
      Console.ForegroundColor = cell.ForegroundColor;
      Console.Write(cell.Character);
    }

    /// <summary>
    /// Clears out a cell, essentially drawing a blank into the buffer
    /// </summary>
    /// <param name="x">X position of where to clear the cell from</param>
    /// <param name="y">Y position of where to clear the cell from</param>
    public static void ClearCell(int x, int y)
    {
      if(x < 0)
      {
        x = 0;
      }
      else if(x > Console.BufferWidth - 1)
      {
        x = Console.BufferWidth - 1;
      }

      if(y < 0)
      {
        y = 0;
      }
      else if(y > Console.BufferHeight - 1)
      {
        y = Console.BufferHeight - 1;
      }

      VideoLayer layer = layers[curLayer];

      // Only the character is cleared; the cell keeps its old colours.
      layer.Buffer[x, y].Character = ' ';

      Console.SetCursorPosition(x, y);
      // The cell is redrawn from the layer directly below, not from the topmost layer underneath
      // it that has something drawn.
      if(curLayer == 0) // No layer below level 0, so draw a plain blank
      {
        Console.ResetColor();
        Console.Write(' ');
      }
      else
      {
        Console.BackgroundColor = layers[curLayer - 1].Buffer[x, y].BackgroundColor;
        Console.ForegroundColor = layers[curLayer - 1].Buffer[x, y].ForegroundColor;
        Console.Write(layers[curLayer - 1].Buffer[x, y].Character);
      }
    }

    /// <summary>
    /// Fills a rectangle with the color specified
    /// </summary>
    /// <param name="rect">Area to fill</param>
    /// <param name="color">Color to fill with</param>
    public static void FillRect(Rect rect, ConsoleColor color)
    {
      Console.BackgroundColor = color;
      Console.ForegroundColor = color;

      // Right and Bottom are exclusive; the rectangle is not clamped, so coordinates outside the
      // buffer throw.
      for(int y = rect.Top;y < rect.Bottom;y++)
      {
        for(int x = rect.Left;x < rect.Right;x++)
        {
          layers[curLayer].Buffer[x, y].Character = ' ';
          layers[curLayer].Buffer[x, y].BackgroundColor = color;
          layers[curLayer].Buffer[x, y].ForegroundColor = color;
          
          Console.SetCursorPosition(x, y);
          Console.Write(' ');
        }
      }
    }

    /// <summary>
    /// Draws text into the buffer, automatically handling the newlines
    /// </summary>
    /// <param name="x">Starting position of first letter</param>
    /// <param name="y">Starting position of first letter</param>
    /// <param name="backgroundColor">Background color to fill text into</param>
    /// <param name="foregroundColor">Text color</param>
    /// <param name="text">The text to be drawn</param>
    public static void DrawText(int x, int y, ConsoleColor backgroundColor, ConsoleColor foregroundColor, String text)
    {
      // A null text is ignored, which also covers TextObject before its text is loaded.
      if(text == null)
      {
        return;
      }

      if(x < 0)
      {
        x = 0;
      }
      else if(x > Console.BufferWidth - 1)
      {
        x = Console.BufferWidth - 1;
      }

      if(y < 0)
      {
        y = 0;
      }
      else if(y > Console.BufferHeight - 1)
      {
        y = Console.BufferHeight - 1;
      }

      // The starting position is clamped, but later characters are not.
      Console.BackgroundColor = backgroundColor;
      Console.ForegroundColor = foregroundColor;

      Console.SetCursorPosition(x, y);

      // Each character is also stored in the layer buffer, so ClearCell and ClearText on the layer
      // above can restore this text.
      VideoLayer layer = layers[curLayer];

      for(int i = 0;i < text.Length;i++)
      {
        // Check to worry about newlines
        if(text[i] == '\n')
        {
          // A newline goes back to the starting column x, not to column 0, so wrapped text keeps
          // its left edge.
          Console.CursorTop += 1;
          Console.CursorLeft = x;
          continue;
        }

        // Write the character normally
        layer.Buffer[Console.CursorLeft, Console.CursorTop] = new Cell(backgroundColor, foregroundColor, text[i]);
        Console.Write(text[i]);
      }
    }

    /// <summary>
    /// Clears a word of text out of the buffer
    /// </summary>
    /// <param name="x">Starting position to clear</param>
    /// <param name="y">Starting position to clear</param>
    /// <param name="text">The string of text to clear</param>
    public static void ClearText(int x, int y, String text)
    {
      // Check for NULLs first
      if(text == null)
      {
        return;
      }

      // Move the cursor to the location they suggested
      if(x < 0)
      {
        x = 0;
      }
      else if(x > Console.BufferWidth - 1)
      {
        x = Console.BufferWidth - 1;
      }

      if(y < 0)
      {
        y = 0;
      }
      else if(y > Console.BufferHeight - 1)
      {
        y = Console.BufferHeight - 1;
      }

      Console.SetCursorPosition(x, y);

      VideoLayer layer = layers[curLayer];

      // Every character, blanks included, is replaced by what the layer below holds at the cursor
      // position.
      for(int i = 0;i < text.Length;i++)
      {
        // Check for newline
        if(text[i] == '\n')
        {
          Console.CursorTop += 1;
          Console.CursorLeft = x;
          continue;
        }

        // Draw blank, clearing the character from this layer's buffer as ClearCell does
        layer.Buffer[Console.CursorLeft, Console.CursorTop].Character = ' ';
        if(curLayer == 0) // No layer below level 0, so draw a plain blank
        {
          Console.ResetColor();
          Console.Write(' ');
        }
        else
        {
          // The lookup uses the cursor position, which Console.Write has already moved for earlier
          // characters on the same line.
          Console.BackgroundColor = layers[curLayer - 1].Buffer[Console.CursorLeft, Console.CursorTop].BackgroundColor;
          Console.ForegroundColor = layers[curLayer - 1].Buffer[Console.CursorLeft, Console.CursorTop].ForegroundColor;
          Console.Write(layers[curLayer - 1].Buffer[Console.CursorLeft, Console.CursorTop].Character);
        }
      }
    }

    /// <summary>
    /// Flushes the entire screen back to a clear state, overwriting every cell in
    /// the buffer
    /// </summary>
    /// <param name="backgroundColor">The background color to flush with</param>
    /// <param name="foregroundColor">The foreground color to flush with</param>
    /// <param name="character">Character to fill entire screen with</param>
    /// <remarks>
    /// If the character is not a blank character, you may need to call Console.Clear
    /// first to avoid any overwriting
    /// </remarks>
    public static void Flush(ConsoleColor backgroundColor, ConsoleColor foregroundColor, char character)
    {
      Console.BackgroundColor = backgroundColor;
      Console.ForegroundColor = foregroundColor;

      // For a blank fill, one Console.Clear in the current background colour paints the whole
      // screen, so the per-cell writes are skipped.
      if(character == ' ')
      {
        Console.Clear(); // Should help with cleanup speeds
        for(int y = 0;y < Console.BufferHeight;y++)
        {
          for(int x = 0;x < Console.BufferWidth;x++)
          {
            layers[curLayer].Buffer[x, y].BackgroundColor = backgroundColor;
            layers[curLayer].Buffer[x, y].ForegroundColor = foregroundColor;
            layers[curLayer].Buffer[x, y].Character = character;
          }
        }
      }
      else
      {
        for(int y = 0;y < Console.BufferHeight;y++)
        {
          for(int x = 0;x < Console.BufferWidth;x++)
          {
            layers[curLayer].Buffer[x, y].BackgroundColor = backgroundColor;
            layers[curLayer].Buffer[x, y].ForegroundColor = foregroundColor;
            layers[curLayer].Buffer[x, y].Character = character;
            Console.SetCursorPosition(x, y);
            Console.Write(character);
          }
        }
      }
    }

    /// <summary>
    /// Flushes the entire screen back to a clear state, and clears each cell
    /// out of the buffer.
    /// </summary>
    public static void Clear()
    {
      // Layer 0 has nothing beneath it, so clearing it resets the whole console; its buffer
      // contents are left as they were.
      if(curLayer == 0) // Layer 0 acts as the background, so just clear the console
      {
        Console.ResetColor();
        Console.Clear();
        return;
      }

      for(int y = 0;y < Console.BufferHeight;y++)
      {
        for(int x = 0;x < Console.BufferWidth;x++)
        {
          layers[curLayer].Buffer[x, y].Character = ' ';
          Console.SetCursorPosition(x, y);
          // Each cleared cell shows the layer directly below it.
          Console.BackgroundColor = layers[curLayer - 1].Buffer[x, y].BackgroundColor;
          Console.ForegroundColor = layers[curLayer - 1].Buffer[x, y].ForegroundColor;
          Console.Write(layers[curLayer - 1].Buffer[x, y].Character);
        }
      }
    }
  }

  // This helper class is used to manage an animated object, so that you don't
  // have to.  It handles the drawing and clearing of the object, but that is
  // pretty much all it does.  If you want to use this animated object, you should
  // call its Update() function every frame, and it will automatically manage the
  // object.
  public class AnimatedObject : ScreenObject
  {
    /// <summary>
    /// Cells holds the frame drawn last, so the next redraw can erase exactly those cells.
    /// </summary>
    public List<PositionedCell> Cells;
    public Animation Animation;
    int curFrame;
    float curFrameTime;
    bool animDone;

    // Starts playing an animation, restarting it if it was already going
    public void PlayAnimation(Animation anim)
    {
      this.Animation = anim;
      curFrameTime = 0;
      curFrame = 0;
      animDone = false;
      needRedraw = true;
    }

    // Updates the animation, clearing it and drawing it to the screen
    public override void Update(float deltaTime)
    {
      // The renderer's current layer is switched to this object's layer on every update, so
      // anything drawn afterwards goes to that layer unless the caller sets it again.
      Renderer.SetLayer(layer);

      if(Animation != null)
      {
        curFrameTime += deltaTime;

        // One frame advances at most per update, so a long pause does not skip frames.
        if(curFrameTime >= Animation.FrameTime)
        {
          curFrame++;
          curFrameTime = 0;
          needRedraw = true;

          // A looping animation wraps to frame 0; a one-shot animation stays on its last frame and
          // sets AnimDone.
          if(curFrame >= Animation.FrameCount)
          {
            if(Animation.Loop)
            {
              curFrame = 0;
            }
            else
            {
              curFrame = Animation.FrameCount - 1;
              animDone = true;
            }
          }
        }
      }

      // Handle changes in position, clearing out the old positions while writing the new ones
      if(needRedraw)
      {
        if(Cells != null)
        {
          for(int i = 0;i < Cells.Count;i++)
          {
            // The old frame is erased at its old position before the new frame is fetched.
            Renderer.ClearCell(Cells[i].X + oldPosX, Cells[i].Y + oldPosY);
          }
        }

        if(Animation != null)
        {
          // With no animation the previous cells are redrawn, which still lets a moved object
          // follow its position.
          Cells = Animation.GetCellList(curFrame);
        }

        if(Cells != null)
        {
          for(int i = 0;i < Cells.Count;i++)
          {
            Renderer.DrawCell(Cells[i].X + posX, Cells[i].Y + posY, Cells[i].Cell);
          }
        }

        // The flag is cleared here, so the object is redrawn only when its frame, position or
        // animation changes.
        needRedraw = false;
      }

      // The drawn position is recorded for the next clear, even when nothing was redrawn.
      oldPosX = posX;
      oldPosY = posY;
    }

    // Clears the object out of the video buffer
    protected override void ClearObject()
    {
      if(Cells != null)
      {
        for(int i = 0;i < Cells.Count;i++)
        {
          Renderer.ClearCell(Cells[i].X + oldPosX, Cells[i].Y + oldPosY);
        }
      }
    }

    public bool AnimDone
    {
      get
      {
        return animDone;
      }
    }
  }
}
