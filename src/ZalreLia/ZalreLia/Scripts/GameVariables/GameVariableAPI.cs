using System;
using ZalreLia.Utilities;

namespace ZalreLia.GameVariables {
    public static class GameVariableAPI {
        // Raised with the file's name when a game-balancing file is in and read.
        public static event Action<string> OnFileDownloadComplete;

        internal static void FileDownloadComplete(string fileName) {
            ZalreLiaLogs.Log("GameVariableAPI.FileDownloadComplete()->>" + fileName);
            if (OnFileDownloadComplete != null) {
                OnFileDownloadComplete(fileName);
            }
        }
    }
}
