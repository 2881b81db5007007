using System;
using System.Collections.Generic;
using System.Media;

namespace CGE
{
  // Keeps the loaded sounds, by file name
  public static class AudioSystem
  {
    static Dictionary<String, SoundPlayer> sounds = new Dictionary<String, SoundPlayer>();

    // Loads a sound file; a null name, or a file already loaded, loads nothing
    public static void LoadSound(String file)
    {
      if(file == null || sounds.ContainsKey(file))
      {
        return;
      }

      SoundPlayer player = new SoundPlayer(file);
      player.Load();
      sounds[file] = player;
    }

    // Unloads a sound file; a null name or a file not loaded does nothing
    public static void UnloadSound(String file)
    {
      if(file == null || !sounds.ContainsKey(file))
      {
        return;
      }

      sounds[file].Dispose();
      sounds.Remove(file);
    }

    public static void UnloadAllSounds()
    {
      foreach(SoundPlayer player in sounds.Values)
      {
        player.Dispose();
      }

      sounds.Clear();
    }
  }
}
