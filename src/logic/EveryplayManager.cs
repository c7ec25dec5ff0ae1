/*
 * Passes calls on to Everyplay, gated by two flags: _initialized, set by initialize when recording
 * is supported, gates starting, metadata and the viewer, while _hasRecorded, set once a recording
 * stops, gates the sharing modal. initialize must run before startRecording, or no recording
 * starts.
 */
namespace logic
{
    // Play recording through Everyplay, only while the record option is on.
    public static class EveryplayManager
    {
        private static bool _initialized = false;
        private static bool _hasRecorded = false;

        public static void initialize()
        {
            _initialized = Everyplay.IsRecordingSupported();
        }

        public static void startRecording()
        {
            // Being already recording also returns early, so a repeated call does not restart the
            // recording.
            if (!_initialized || PlayerData.getOptionRecord() != 1 || Everyplay.IsRecording())
                return;
            Everyplay.StartRecording();
        }

        public static void stopRecording()
        {
            // Stopping checks only the recording state, not _initialized, and _hasRecorded is
            // never cleared once set.
            if (!Everyplay.IsRecording())
                return;
            Everyplay.StopRecording();
            _hasRecorded = true;
        }

        public static bool isRecording()
        {
            return Everyplay.IsRecording();
        }

        public static bool hasRecorded()
        {
            return _hasRecorded;
        }

        public static void setMetadata(string key, int value)
        {
            if (!_initialized)
                return;
            Everyplay.SetMetadata(key, value);
        }

        public static void showShare()
        {
            if (!_hasRecorded)
                return;
            Everyplay.ShowSharingModal();
        }

        public static void show()
        {
            if (!_initialized)
                return;
            Everyplay.Show();
        }
    }
}
