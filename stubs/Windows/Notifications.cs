// Stand-in for the platform's Windows.UI.Notifications (toasts and the app tile), Windows.Data.Xml.Dom (the
// notification XML, over System.Xml) and Windows.UI.StartScreen (secondary tiles). A toast or tile update
// prints one line (what the phone shows outside the page); pinned secondary tiles are files
// root/tiles/<tile id>.json under the phone root, so Exists and FindAllAsync, in this run, a later one or the
// task host, see what was pinned.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DeviceHub.Stubs;
using Newtonsoft.Json.Linq;
using Windows.Data.Xml.Dom;
using Windows.Foundation;

namespace Windows.Data.Xml.Dom
{
    /// <summary>A node of a notification's XML document.</summary>
    public interface IXmlNode
    {
        /// <summary>
        /// The XML types wrap System.Xml nodes, and IXmlNode has only InnerText and AppendChild,
        /// without the platform's NodeName, ChildNodes, Attributes, ParentNode, GetXml or
        /// SelectSingleNode. XmlElement can set attributes but not read them back. Notifications
        /// print a line rather than showing anything, and secondary tiles keep only the id,
        /// arguments, name and the few visual elements listed.
        /// </summary>
        string InnerText { get; set; }

        IXmlNode AppendChild(IXmlNode newChild);
    }

    /// <summary>The wrappers over System.Xml nodes; each element comes back as an XmlElement, each text as an XmlText.</summary>
    internal static class XmlNodes
    {
        internal static IXmlNode Wrap(global::System.Xml.XmlNode node)
        {
            switch (node)
            {
                case null:
                    return null;
                case global::System.Xml.XmlDocument document:
                    return new XmlDocument(document);
                case global::System.Xml.XmlElement element:
                    return new XmlElement(element);
                case global::System.Xml.XmlText text:
                    return new XmlText(text);
                default:
                    return new OtherNode(node);
            }
        }

        internal static global::System.Xml.XmlNode Unwrap(IXmlNode node)
        {
            switch (node)
            {
                case XmlDocument document:
                    return document.Node;
                case XmlElement element:
                    return element.Node;
                case XmlText text:
                    return text.Node;
                case OtherNode other:
                    return other.Node;
                default:
                    throw new ArgumentException("The parameter is incorrect.", nameof(node));
            }
        }

        internal static IXmlNode AppendChild(global::System.Xml.XmlNode parent, IXmlNode newChild)
        {
            if (newChild == null) throw new ArgumentNullException(nameof(newChild));
            return Wrap(parent.AppendChild(Unwrap(newChild)));
        }

        /// <summary>Comments, attributes and the other node kinds the parts do not name.</summary>
        private sealed class OtherNode : IXmlNode
        {
            internal OtherNode(global::System.Xml.XmlNode node)
            {
                Node = node;
            }

            internal global::System.Xml.XmlNode Node { get; }

            public string InnerText
            {
                get => Node.InnerText;
                set => Node.InnerText = value;
            }

            public IXmlNode AppendChild(IXmlNode newChild) => XmlNodes.AppendChild(Node, newChild);
        }
    }

    public sealed class XmlDocument : IXmlNode
    {
        public XmlDocument()
            : this(new global::System.Xml.XmlDocument())
        {
        }

        internal XmlDocument(global::System.Xml.XmlDocument document)
        {
            Node = document;
        }

        internal global::System.Xml.XmlDocument Node { get; }

        public XmlElement DocumentElement => Node.DocumentElement == null ? null : new XmlElement(Node.DocumentElement);

        public string InnerText
        {
            get => Node.InnerText;
            set => Node.InnerText = value;
        }

        /// <summary>Replaces the document with the parsed text; malformed XML throws.</summary>
        public void LoadXml(string xml)
        {
            Node.LoadXml(xml);
        }

        public XmlNodeList GetElementsByTagName(string tagName) => new XmlNodeList(Node.GetElementsByTagName(tagName).Cast<global::System.Xml.XmlNode>().ToList());

        public XmlElement CreateElement(string tagName) => new XmlElement(Node.CreateElement(tagName));

        public XmlText CreateTextNode(string data) => new XmlText(Node.CreateTextNode(data));

        public IXmlNode SelectSingleNode(string xpath) => XmlNodes.Wrap(Node.SelectSingleNode(xpath));

        public IXmlNode AppendChild(IXmlNode newChild) => XmlNodes.AppendChild(Node, newChild);
    }

    public sealed class XmlElement : IXmlNode
    {
        internal XmlElement(global::System.Xml.XmlElement element)
        {
            Node = element;
        }

        internal global::System.Xml.XmlElement Node { get; }

        public string InnerText
        {
            get => Node.InnerText;
            set => Node.InnerText = value;
        }

        public void SetAttribute(string attributeName, string attributeValue)
        {
            Node.SetAttribute(attributeName, attributeValue);
        }

        public IXmlNode AppendChild(IXmlNode newChild) => XmlNodes.AppendChild(Node, newChild);
    }

    public sealed class XmlText : IXmlNode
    {
        internal XmlText(global::System.Xml.XmlText text)
        {
            Node = text;
        }

        internal global::System.Xml.XmlText Node { get; }

        public string InnerText
        {
            get => Node.InnerText;
            set => Node.InnerText = value;
        }

        public IXmlNode AppendChild(IXmlNode newChild) => XmlNodes.AppendChild(Node, newChild);
    }

    /// <summary>The nodes that GetElementsByTagName found, in document order.</summary>
    public sealed class XmlNodeList : IReadOnlyList<IXmlNode>
    {
        private readonly List<global::System.Xml.XmlNode> _nodes;

        internal XmlNodeList(List<global::System.Xml.XmlNode> nodes)
        {
            _nodes = nodes;
        }

        public IXmlNode this[int index] => XmlNodes.Wrap(_nodes[index]);

        public int Count => _nodes.Count;

        public IEnumerator<IXmlNode> GetEnumerator() => _nodes.Select(XmlNodes.Wrap).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Windows.UI.Notifications
{
    public enum ToastTemplateType
    {
        ToastImageAndText01 = 0,
    }

    public enum TileTemplateType
    {
        TileSquare150x150Image = 0,
        TileSquare150x150PeekImageAndText04 = 9,
    }

    /// <summary>What a notification's XML shows: its texts and image sources, in document order.</summary>
    internal static class NotificationContent
    {
        internal static List<string> Texts(XmlDocument content) =>
            content.Node.GetElementsByTagName("text").Cast<global::System.Xml.XmlNode>().Select(n => n.InnerText).Where(t => t.Length > 0).ToList();

        internal static List<string> Images(XmlDocument content) =>
            content.Node.GetElementsByTagName("image").Cast<global::System.Xml.XmlElement>().Select(e => e.GetAttribute("src")).Where(s => s.Length > 0).ToList();
    }

    public static class ToastNotificationManager
    {
        /// <summary>The template's XML as the platform defines it, with its text and image left empty.</summary>
        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            string xml;
            switch (type)
            {
                case ToastTemplateType.ToastImageAndText01:
                    xml = "<toast><visual><binding template=\"ToastImageAndText01\"><image id=\"1\" src=\"\"/><text id=\"1\"></text></binding></visual></toast>";
                    break;
                default:
                    throw new ArgumentException("The parameter is incorrect.", nameof(type));
            }
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }

        /// <summary>
        /// The platform also offers CreateToastNotifier with an application id; only the
        /// parameterless form exists here.
        /// </summary>
        public static ToastNotifier CreateToastNotifier() => new ToastNotifier();
    }

    public sealed class ToastNotifier
    {
        internal ToastNotifier()
        {
        }

        /// <summary>Shows the toast: one line with its texts and, when it has one, its launch argument.</summary>
        public void Show(ToastNotification notification)
        {
            // The toast's image is not printed, only its non-empty texts and its launch attribute.
            if (notification == null) throw new ArgumentNullException(nameof(notification));
            var content = notification.Content;
            var line = new StringBuilder("toast: ").Append(string.Join(" | ", NotificationContent.Texts(content)));
            var launch = content.Node.DocumentElement?.GetAttribute("launch");
            if (!string.IsNullOrEmpty(launch)) line.Append(" [launch: ").Append(launch).Append(']');
            PhoneRoot.Print(line.ToString());
        }
    }

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content ?? throw new ArgumentNullException(nameof(content));
        }

        /// <summary>
        /// The platform's ToastNotification exposes Content publicly and also has ExpirationTime,
        /// Tag, Group and the Activated, Dismissed and Failed events; here Content is internal and
        /// none of the rest exists.
        /// </summary>
        internal XmlDocument Content { get; }
    }

    public static class TileUpdateManager
    {
        /// <summary>The template's XML as the platform defines it, with its texts and images left empty.</summary>
        public static XmlDocument GetTemplateContent(TileTemplateType type)
        {
            string binding;
            switch (type)
            {
                case TileTemplateType.TileSquare150x150Image:
                    binding = "<binding template=\"TileSquare150x150Image\" fallback=\"TileSquareImage\"><image id=\"1\" src=\"\"/></binding>";
                    break;
                case TileTemplateType.TileSquare150x150PeekImageAndText04:
                    binding = "<binding template=\"TileSquare150x150PeekImageAndText04\" fallback=\"TileSquarePeekImageAndText04\"><image id=\"1\" src=\"\"/><text id=\"1\"></text></binding>";
                    break;
                default:
                    throw new ArgumentException("The parameter is incorrect.", nameof(type));
            }
            var document = new XmlDocument();
            document.LoadXml("<tile><visual version=\"2\">" + binding + "</visual></tile>");
            return document;
        }

        /// <summary>
        /// Only the app's own tile has an updater here; the platform's
        /// CreateTileUpdaterForSecondaryTile is absent, and "App" is just the label printed.
        /// </summary>
        public static TileUpdater CreateTileUpdaterForApplication() => new TileUpdater("App");
    }

    public sealed class TileUpdater
    {
        private readonly string _tileId;

        internal TileUpdater(string tileId)
        {
            _tileId = tileId;
        }

        /// <summary>Shows the notification on the tile: one line with the tile's id, its texts and its images.</summary>
        public void Update(TileNotification notification)
        {
            if (notification == null) throw new ArgumentNullException(nameof(notification));
            var shown = NotificationContent.Texts(notification.Content)
                .Concat(NotificationContent.Images(notification.Content).Select(src => "image: " + src))
                .ToList();
            PhoneRoot.Print("tile: " + _tileId + " " + (shown.Count == 0 ? "(empty)" : string.Join(" | ", shown)));
        }
    }

    public sealed class TileNotification
    {
        public TileNotification(XmlDocument content)
        {
            Content = content ?? throw new ArgumentNullException(nameof(content));
        }

        /// <summary>
        /// Content is internal here, where the platform's TileNotification exposes it publicly
        /// along with ExpirationTime and Tag.
        /// </summary>
        internal XmlDocument Content { get; }
    }
}

namespace Windows.UI.StartScreen
{
    public enum ForegroundText
    {
        Dark = 0,
        Light = 1,
    }

    public sealed class SecondaryTileVisualElements
    {
        internal SecondaryTileVisualElements()
        {
        }

        public Uri Square71x71Logo { get; set; }

        public Uri Square150x150Logo { get; set; }

        public bool ShowNameOnSquare150x150Logo { get; set; }

        public ForegroundText ForegroundText { get; set; }

        public Color BackgroundColor { get; set; }
    }

    /// <summary>
    /// A tile pinned to the start screen: the file root/tiles/&lt;TileId&gt;.json. On the phone, pinning takes the user
    /// to the start screen with the new tile, and unpinning removes it; neither asks a question, so both answer true
    /// when done.
    /// </summary>
    public sealed class SecondaryTile
    {
        public SecondaryTile()
        {
            VisualElements = new SecondaryTileVisualElements();
        }

        /// <summary>
        /// The platform also has constructors taking the display name, arguments, logo and desired
        /// size; only the empty and id-only forms exist here.
        /// </summary>
        public SecondaryTile(string tileId)
            : this()
        {
            TileId = tileId;
        }

        public string TileId { get; set; }

        public string Arguments { get; set; }

        public string DisplayName { get; set; }

        public SecondaryTileVisualElements VisualElements { get; }

        private static string Folder => Path.Combine(PhoneRoot.Path, "tiles");

        private static string FileOf(string tileId)
        {
            var name = new StringBuilder();
            foreach (var c in tileId)
            {
                if (c < ' ' || "%/\\<>:\"|?*".IndexOf(c) >= 0)
                    name.Append('%').Append(((int)c).ToString("X2"));
                else
                    name.Append(c);
            }
            return Path.Combine(Folder, name + ".json");
        }

        /// <summary>
        /// Only a null or empty id is refused here; the platform also limits an id to 64 characters
        /// of letters, digits, periods and underscores, starting with a letter or digit. Ids the
        /// platform would reject are still accepted, and FileOf escapes their unsafe characters, so
        /// '/' becomes %2F in the file name.
        /// </summary>
        private static void CheckId(string tileId)
        {
            if (string.IsNullOrEmpty(tileId)) throw new ArgumentException("The parameter is incorrect.", nameof(tileId));
        }

        /// <summary>The arguments a pinned tile launches the app with, as the phone passes them; null when not pinned.</summary>
        internal static string ArgumentsOf(string tileId)
        {
            var file = FileOf(tileId);
            return File.Exists(file) ? (string)JObject.Parse(File.ReadAllText(file))["Arguments"] : null;
        }

        public static bool Exists(string tileId)
        {
            CheckId(tileId);
            return File.Exists(FileOf(tileId));
        }

        public static IAsyncOperation<IReadOnlyList<SecondaryTile>> FindAllAsync()
        {
            return AsyncOperation<IReadOnlyList<SecondaryTile>>.Run(() =>
            {
                var tiles = new List<SecondaryTile>();
                if (Directory.Exists(Folder))
                {
                    foreach (var file in Directory.GetFiles(Folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        tiles.Add(Load(JObject.Parse(File.ReadAllText(file))));
                    }
                }
                return Task.FromResult<IReadOnlyList<SecondaryTile>>(tiles);
            });
        }

        public IAsyncOperation<bool> RequestCreateAsync()
        {
            CheckId(TileId);
            return AsyncOperation<bool>.Run(() =>
            {
                Save(ToJson());
                PhoneRoot.Print("tile: " + TileId + " pinned: " + Describe());
                return Task.FromResult(true);
            });
        }

        /// <summary>Updates a pinned tile with the values set on this object; a tile that is not pinned is not updated (false).</summary>
        public IAsyncOperation<bool> UpdateAsync()
        {
            CheckId(TileId);
            return AsyncOperation<bool>.Run(() =>
            {
                var file = FileOf(TileId);
                if (!File.Exists(file)) return Task.FromResult(false);
                var stored = JObject.Parse(File.ReadAllText(file));
                foreach (var pair in ToJson())
                {
                    if (pair.Value.Type != JTokenType.Null) stored[pair.Key] = pair.Value;
                }
                Save(stored);
                PhoneRoot.Print("tile: " + TileId + " updated: " + Load(stored).Describe());
                return Task.FromResult(true);
            });
        }

        public IAsyncOperation<bool> RequestDeleteAsync()
        {
            CheckId(TileId);
            return AsyncOperation<bool>.Run(() =>
            {
                var file = FileOf(TileId);
                if (!File.Exists(file)) return Task.FromResult(false);
                File.Delete(file);
                PhoneRoot.Print("tile: " + TileId + " unpinned");
                return Task.FromResult(true);
            });
        }

        private string Describe()
        {
            var parts = new List<string> { DisplayName ?? string.Empty };
            if (VisualElements.Square150x150Logo != null) parts.Add("image: " + VisualElements.Square150x150Logo.OriginalString);
            parts.Add("background: " + VisualElements.BackgroundColor);
            if (Arguments != null) parts.Add("arguments: " + Arguments);
            return string.Join(" | ", parts);
        }

        /// <summary>Writes through a temporary file, so a reader in another process never sees half a file.</summary>
        private void Save(JObject json)
        {
            Directory.CreateDirectory(Folder);
            var file = FileOf(TileId);
            var temp = file + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllText(temp, json.ToString());
            File.Move(temp, file, true);
        }

        private JObject ToJson()
        {
            return new JObject
            {
                ["TileId"] = TileId,
                ["Arguments"] = Arguments,
                ["DisplayName"] = DisplayName,
                ["Square71x71Logo"] = VisualElements.Square71x71Logo?.OriginalString,
                ["Square150x150Logo"] = VisualElements.Square150x150Logo?.OriginalString,
                ["ShowNameOnSquare150x150Logo"] = VisualElements.ShowNameOnSquare150x150Logo,
                ["ForegroundText"] = VisualElements.ForegroundText.ToString(),
                ["BackgroundColor"] = VisualElements.BackgroundColor.ToString(),
            };
        }

        private static SecondaryTile Load(JObject json)
        {
            var tile = new SecondaryTile((string)json["TileId"])
            {
                Arguments = (string)json["Arguments"],
                DisplayName = (string)json["DisplayName"],
            };
            var small = (string)json["Square71x71Logo"];
            var medium = (string)json["Square150x150Logo"];
            tile.VisualElements.Square71x71Logo = small == null ? null : new Uri(small, UriKind.RelativeOrAbsolute);
            tile.VisualElements.Square150x150Logo = medium == null ? null : new Uri(medium, UriKind.RelativeOrAbsolute);
            tile.VisualElements.ShowNameOnSquare150x150Logo = (bool?)json["ShowNameOnSquare150x150Logo"] ?? false;
            ForegroundText foreground;
            if (Enum.TryParse((string)json["ForegroundText"], out foreground)) tile.VisualElements.ForegroundText = foreground;
            var color = ((string)json["BackgroundColor"] ?? string.Empty).TrimStart('#');
            if (color.Length == 8)
            {
                tile.VisualElements.BackgroundColor = Color.FromArgb(
                    Convert.ToByte(color.Substring(0, 2), 16), Convert.ToByte(color.Substring(2, 2), 16),
                    Convert.ToByte(color.Substring(4, 2), 16), Convert.ToByte(color.Substring(6, 2), 16));
            }
            return tile;
        }
    }
}
