using System;

namespace Common.Utils
{
    /// <summary>
    /// What a device's secondary tile shows: its name and its image.
    /// </summary>
    public class TileContent
    {
        public TileContent(string text, Uri image)
        {
            TileText = text;
            TileImageUri = image;
        }

        public string TileText { get; private set; }

        public Uri TileImageUri { get; private set; }
    }
}
