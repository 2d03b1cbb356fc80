/*
 * Filter enums for game build type, hardware, platform and store. AndOr chooses how several
 * conditions combine, and OnlyInExcludeFrom chooses whether a match includes or excludes.
 */
namespace Code.com.dravevik.general
{
  public enum AndOr
  {
    AND = 0,
    OR = 1
  }

  public enum GameTypeFilter
  {
    FULL = 0,
    DEMO = 1,
    SHOW_DEMO = 2,
    KIOSK_DEMO = 3,
    COLLECTION = 4
  }

  public enum HardwareTypeFilter
  {
    DESKTOP = 0,
    CONSOLE = 1,
    MOBILE = 2
  }

  public enum OnlyInExcludeFrom
  {
    ONLY_IN = 0,
    EXCLUDE_FROM = 1
  }

  public enum PlatformTypeFilter
  {
    WINDOWS = 0,
    MAC = 1,
    PLAYSTATION = 2,
    SWITCH = 3,
    XBOX = 4,
    IOS = 5,
    ANDROID = 6
  }

  public enum StoreTypeFilter
  {
    STEAM = 0,
    EPIC = 1,
    GOG = 2,
    ITCH = 3
  }
}
