/*
 * Builds a note as a frequency in hertz and a length in milliseconds, from semitone steps above
 * A440, an octave offset and a duration.
 */
using System;

namespace CSConsoleGame
{
    public struct Note
    {
        int freq;
        int dur;

        public Note (Tone letter, int octaves, Duration len)
        {
            // Tone counts semitones above A, so C with octaves 0 gives 440*2^(3/12) ≈ 523.25,
            // truncated to 523.
            freq = (int) (440 * Math.Pow (2, (int) letter / 12.0 + octaves));
            dur = (int) len;
        }
    }

    // whole = 2000ms
    public enum Duration
    {
        Whole = 2000,
        /// <summary>
        /// Dotted values are one and a half times the undotted length, e.g. DottedHalf = 1500.
        /// </summary>
        DottedHalf = Whole * 3 / 4,
        Half = Whole / 2,
        DottedQuarter = Half * 3 / 4,
        Quarter = Whole / 4,
        DottedEighth = Quarter * 3 / 4,
        QuarterTriplet = Whole / 6,
        Eighth = Whole / 8,
        DottedSixteenth = Whole * 3 / 32,
        EighthTriplet = Whole / 12,
        Sixteenth = Whole / 16
    }

    public enum Tone
    {
        Rest = -1,
        A = 0,
        Asharp = 1, Bflat = 1,
        B = 2,
        C = 3,
        Csharp = 4, Dflat = 4,
        D = 5,
        Dsharp = 6, Eflat = 6,
        E = 7,
        F = 8,
        Fsharp = 9, Gflat = 9,
        G = 10,
        Gsharp = 11, Aflat = 11
    }
}
