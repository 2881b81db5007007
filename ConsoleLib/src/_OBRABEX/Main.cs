/*
 * Declares an empty class in the _OBRABEX namespace, importing ConsoleLib.
 */
using ConsoleLib;

namespace _OBRABEX
{
    class Main
    {
    }
}
