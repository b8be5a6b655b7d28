/*
 * Gives numbered outcomes of a device login, with 0 meaning success and every other value naming a
 * cause of failure.
 */
using static DahuaUnitDriver.DahuaSdk.DahuaNetSdk;

namespace DahuaUnitDriver.DahuaSdk
{
  public enum LoginResult
  {
    Success = 0,
    WrongPassword = 1,
    WrongUsername = 2,
    LoginTimeout = 3,
    AccountAlreadyLoggedIn = 4,
    AccountLocked = 5,
    AccountBlacklisted = 6,
    SystemBusy = 7,
    SubConnectionFailed = 8,
    MainConnectionFailed = 9,
    ExceedMaxUserConnection = 10
  }
}
