/*
 * Forwards log text to the card core passed to Start, prefixing each message by level. Until Start
 * is given a non-null card, every call is dropped without output.
 */
using Semc.MobileComputing.Pcsw.Card;
using Semc.MobileComputing.Pcsw.GPS;

namespace F3507gAPI
{
  /// <summary>
  /// Internal class for log functions
  /// </summary>
  internal static class Log
  {
    internal static ICardCore myCard = null;

    internal static void Start(ICardCore card)
    {
      myCard = card;
    }

    internal static void LogString(LogLevels level, string text)
    {
      if(myCard != null)
      {
        myCard.LogString(level,text);
      }
    }

    internal static void API(string text)
    {
      LogString(LogLevels.API,"API " + text);
    }

    internal static void Warning(string text)
    {
      LogString(LogLevels.Warning,"WARNING API " + text);
    }

    internal static void Error(string text)
    {
      LogString(LogLevels.Error,"**ERROR** API " + text);
    }
  }
}
