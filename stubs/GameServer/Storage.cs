// Stand-in for the game's file storage (https://storage.example/<container>/<name>): the data container that holds
// config.xml (put there by the web API's data/config/ upload) and the image container of profile pictures (<name>.png),
// served under /storage/<container>/<name>. State in memory.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public partial class Server
    {
        readonly Dictionary<string, byte[]> storedFiles = new Dictionary<string, byte[]>();

        /// <summary>The address of the storage, as the game's container fields take it (".../storage/").</summary>
        public string StorageUrl { get { return ApiBaseUrl + "/storage/"; } }

        partial void MapStorage()
        {
            Map("GET", "/storage/{container}/{name}", r =>
            {
                if (!storedFiles.TryGetValue(r["container"] + "/" + r["name"], out var data)) return null;
                r.file = data;
                r.fileType = r["name"].EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png"
                    : r["name"].EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? "text/xml" : "application/octet-stream";
                return "";
            });
        }

        /// <summary>Puts a file in a container, as the studio uploads it (e.g. "imagecontainer", "avatar_3.png").</summary>
        public void PutFile(string container, string name, byte[] data) { lock (gate) PutFileLocked(container, name, data); }

        void PutFileLocked(string container, string name, byte[] data) { storedFiles[container + "/" + name] = data; }
    }
}
