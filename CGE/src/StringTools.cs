using System;

namespace CGE
{
  /// <summary>
  /// Helpers for word-wrapping dialogue text. Lines break only between words, and a word longer
  /// than maxWidth goes on a line of its own without being split.
  /// </summary>
  public static class StringTools
  {
    /// <summary>
    /// Returns a string that will wrap at maxWidth.  Use the '\n' character
    /// to indicate a newline.  If you quickly want to build a generic word wrapper,
    /// this is not it, because it automatically does newline work
    /// </summary>
    /// <param name="str">String to wrap</param>
    /// <param name="maxWidth">Maximum width of output string</param>
    /// <returns>String +"/n"'s</returns>
    public static string GetWrappedString(string str, int maxWidth)
    {
      int index = 0;
      int curWidth = 0;
      bool foundNewLine = false;
      string tempNextWord = null;
      string tempWhiteSpace = null;
      string ret = "";

      while(true)
      {
        // An empty string returned here means there is no whitespace before the next word, which
        // differs from null at the end of the string.
        tempWhiteSpace = SkipWhiteSpace(str, ref index, ref foundNewLine);

        if(tempWhiteSpace == null)
        {
          // At end of string
          break;
        }

        // A newline in the source resets the width, and the whitespace around it is dropped;
        // several blank lines in a row produce only one '\n'.
        if(foundNewLine)
        {
          curWidth = 0;
          ret += '\n';
        }
        else
        {
          curWidth += tempWhiteSpace.Length; // This could be the maxWidth + 1, even though
          // nothing is in front of it.  We don't want this for reasons shown below
          // when we use the GetNextWord
        }

        tempNextWord = GetNextWord(str, ref index);

        if(tempNextWord == null)
        {
          // At end of string
          break;
        }

        // For maxWidth 10, "hello world" gives "hello" plus a space reaching width 6, then 6 + 5 >
        // 10, so a '\n' replaces the space.
        // curWidth is more than the whitespace before the word only when a word is already on the
        // line, so a word too long for an empty line stays on it instead of leaving a blank line.
        if(curWidth + tempNextWord.Length > maxWidth && curWidth > tempWhiteSpace.Length) // Can't add without going past end of display
        {
          // Leading whitespace is dropped at a break, so wrapped lines start with a word.
          ret += '\n';
          curWidth = 0;
        }
        else
        {
          ret += tempWhiteSpace;
        }

        ret += tempNextWord;
        curWidth += tempNextWord.Length;
      }

      return ret;
    }

    /// <summary>
    /// Gets the next word in the given string at the given index, returning null if there are no more words
    /// </summary>
    /// <param name="str">String to find next word in</param>
    /// <param name="index">[In/Out] Index to search from, changed to indicate end of found word</param>
    /// <returns>null if no more words, otherwise the current word</returns>
    public static string GetNextWord(string str, ref int index)
    {
      // Callers must keep index within 0..str.Length; a null str throws.
      if(index == str.Length)
      {
        return null;
      }

      string ret = "";

      // Go through all characters until we get to a whitespace
      while(index < str.Length)
      {
        if(char.IsWhiteSpace(str[index]))
        {
          // Found ending index
          break;
        }

        ret += str[index];
        index++;
      }

      return ret;
    }

    /// <summary>
    /// Skips the white space at a given index in a string, returning all whitespace found
    /// </summary>
    /// <param name="str">String to find whitespace in</param>
    /// <param name="index">[In/Out] Index to find whitespace at and indicates end of whitespace</param>
    /// <param name="foundNewLine">[In/Out] If newline character was found, it returns yes here</param>
    /// <returns>null if at the end of the string, otherwise the whitespace found</returns>
    public static string SkipWhiteSpace(string str, ref int index, ref bool foundNewLine)
    {
      if(index == str.Length)
      {
        return null;
      }

      // The flag is reset only when there is input left, so at the end of the string it keeps its
      // previous value.
      foundNewLine = false;

      string ret = "";

      // Go through all characters until we get to a non-whitespace
      while(index < str.Length)
      {
        // Only '\n' counts as a newline; a '\r' before it is treated as ordinary whitespace.
        if(str[index] == '\n')
        {
          foundNewLine = true;
        }

        if(!char.IsWhiteSpace(str[index]))
        {
          // Found ending index
          break;
        }

        ret += str[index];
        index++;
      }

      return ret;
    }
  }
}
