/// <summary>
/// Holds achievement identifier strings as compile-time constants, referenced by field name.
/// </summary>
public static class GPGSIds {
    public const string achievement___ = "ACHIEVEMENT_ID_PLACEHOLDER_1";
    public const string achievement_ = "ACHIEVEMENT_ID_PLACEHOLDER_2";
    public const string achievement__ = "ACHIEVEMENT_ID_PLACEHOLDER_3";
}
