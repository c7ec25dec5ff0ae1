namespace logic
{
    // Test and cheat switches, all off in a normal game (Networks and the option popup's secret button turn some on).
    public static class Settings
    {
        public static bool superSpeed = false;
        public static bool invincibleMode = false;
        public static bool infiniteHearts = false;
        public static bool unlimitedDoubleJump = false;
        public static bool infinitePower = false;
        public static bool infiniteDurability = false;
        public static bool infiniteRefillHearts = false;
        public static bool changeHero = false;
        public static bool unlockAll = false;
        public static bool stageTest = false;
    }
}
