namespace logic
{
    // Network switches: the test notice endpoint is off in a normal game.
    public static class SettingsForNetwork
    {
        public static bool isTestNotice = false;
    }
}
