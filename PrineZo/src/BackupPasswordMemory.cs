/*
 * Keeps the backup password of the active church under the "backup-password" key of
 * ChurchSecretStore and reports whether the remember option should start checked. The lookups
 * return false on any error.
 */
namespace PrineZo;

public static class BackupPasswordMemory {
  public static string ReadActive() {
    return ChurchSecretStore.ReadActive("backup-password");
  }

  public static bool SavedForActiveChurch() {
    try {
      return ChurchSecretStore.Has("backup-password", ChurchTenantService.Instance.ActiveTenantId);
    } catch(Exception) {
      return false;
    }
  }

  public static bool ScheduleEnabled() {
    try {
      return BackupScheduleStore.Read(ChurchTenantService.Instance.ActiveTenantId).Enabled;
    } catch(Exception) {
      return false;
    }
  }

  /// <summary>
  /// True when either a password is saved or the schedule is enabled.
  /// </summary>
  public static bool StartsChecked(bool scheduleEnabled, bool passwordSaved) {
    return passwordSaved || scheduleEnabled;
  }

  public static bool TrySave(string password) {
    if(string.IsNullOrEmpty(password)) return false;
    return ChurchSecretStore.TrySaveActive("backup-password", password);
  }

  public static bool TryKeep(bool remember, string password) {
    // Nothing is written when the user does not want it remembered or the stored value already
    // matches.
    if(!remember || string.Equals(ReadActive(), password, StringComparison.Ordinal)) return true;
    return TrySave(password);
  }

  public static bool TryForget() {
    // Forgets by saving an empty value, which TrySave itself refuses.
    return ChurchSecretStore.TrySaveActive("backup-password", string.Empty);
  }
}
