// Stand-in for the platform's XAML compiler (its code-generation pass, the .g.i.cs files): a Roslyn source
// generator fed the project's .xaml files as AdditionalFiles. Per x:Class it writes the other half of the partial
// class, deriving from the root element's type: a field for each x:Name (the root's too) typed by its element
// (a platform element by its Windows.UI.Xaml type, a using: element by its CLR namespace), InitializeComponent()
// calling Application.LoadComponent with the .xaml's ms-appx:/// address (its path relative to the project, or its
// Link), and for the App.xaml (root element Application) the program's Main: Application.Start(p => new App()).
// Building the tree is left to the runtime: Application.LoadComponent reads the .xaml beside the program.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Diagnostics;
using Microsoft.CodeAnalysis.Text;

namespace DeviceHub.XamlCompiler
{
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        internal const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        internal const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>The platform namespaces that the default XAML namespace maps to, searched in order.</summary>
        internal static readonly string[] PlatformNamespaces =
        {
            "Windows.UI.Xaml",
            "Windows.UI.Xaml.Controls",
            "Windows.UI.Xaml.Controls.Primitives",
            "Windows.UI.Xaml.Controls.Maps",
            "Windows.UI.Xaml.Documents",
            "Windows.UI.Xaml.Shapes",
            "Windows.UI.Xaml.Media",
            "Windows.UI.Xaml.Media.Animation",
            "Windows.UI.Xaml.Media.Imaging",
            "Windows.UI.Xaml.Navigation",
            "Windows.UI.Xaml.Data",
            "Windows.UI.Xaml.Input",
        };

        private static readonly DiagnosticDescriptor BadXaml = new DiagnosticDescriptor(
            "DHXAML001", "XAML file could not be read", "{0}: {1}", "XamlCompiler", DiagnosticSeverity.Warning, true);

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider
                .Where(file => file.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Combine(context.AnalyzerConfigOptionsProvider)
                .Select((pair, cancel) =>
                {
                    var options = pair.Right.GetOptions(pair.Left);
                    pair.Right.GlobalOptions.TryGetValue("build_property.projectdir", out var projectDir);
                    options.TryGetValue("build_metadata.AdditionalFiles.Link", out var link);
                    return new XamlInput(pair.Left.Path, pair.Left.GetText(cancel)?.ToString(), projectDir, link);
                });

            context.RegisterSourceOutput(files.Combine(context.CompilationProvider), (spc, pair) =>
            {
                var input = pair.Left;
                if (input.Text == null) return;
                XDocument document;
                try
                {
                    document = XDocument.Parse(input.Text);
                }
                catch (XmlException ex)
                {
                    spc.ReportDiagnostic(Diagnostic.Create(BadXaml, Location.None, input.Path, ex.Message));
                    return;
                }
                var source = Generate(document, input.RelativePath, new TypeLookup(pair.Right));
                if (source == null) return;
                spc.AddSource(HintName(input.RelativePath), SourceText.From(source, Encoding.UTF8));
            });
        }

        private static string HintName(string relativePath)
        {
            var name = new StringBuilder();
            foreach (var c in relativePath) name.Append(char.IsLetterOrDigit(c) || c == '.' || c == '_' ? c : '_');
            return name + ".g.cs";
        }

        /// <summary>The partial class for one .xaml, or null where it has no x:Class.</summary>
        internal static string Generate(XDocument document, string relativePath, TypeLookup types)
        {
            var root = document.Root;
            var xClass = (string)root.Attribute(XName.Get("Class", XamlNamespace));
            if (string.IsNullOrWhiteSpace(xClass)) return null;
            xClass = xClass.Trim();
            var dot = xClass.LastIndexOf('.');
            var ns = dot < 0 ? null : xClass.Substring(0, dot);
            var className = xClass.Substring(dot + 1);

            var fields = new List<string>();
            var seen = new HashSet<string>(StringComparer.Ordinal);
            foreach (var element in NamedElements(root))
            {
                var name = (string)element.Attribute(XName.Get("Name", XamlNamespace)) ?? (string)element.Attribute("Name");
                if (string.IsNullOrWhiteSpace(name) || !seen.Add(name)) continue;
                var modifier = ((string)element.Attribute(XName.Get("FieldModifier", XamlNamespace)) ?? "private").Trim().ToLowerInvariant();
                if (modifier == "notpublic") modifier = "internal";
                fields.Add("        " + modifier + " " + types.TypeName(element.Name) + " " + name + ";");
            }

            var uri = "ms-appx:///" + relativePath.Replace('\\', '/');
            var isApp = root.Name == XName.Get("Application", PresentationNamespace);
            var code = new StringBuilder();
            code.AppendLine("// <auto-generated>");
            code.AppendLine("// Written by the XAML compiler stand-in (stubs/XamlCompiler) from " + relativePath.Replace('\\', '/') + ".");
            code.AppendLine("// </auto-generated>");
            code.AppendLine("#pragma warning disable");
            if (ns != null)
            {
                code.AppendLine("namespace " + ns);
                code.AppendLine("{");
            }
            // As the platform's compiler does, the generated half names the base class: the root element's type.
            code.AppendLine("    partial class " + className + " : " + types.TypeName(root.Name));
            code.AppendLine("    {");
            foreach (var field in fields) code.AppendLine(field);
            if (fields.Count > 0) code.AppendLine();
            code.AppendLine("        private bool _contentLoaded;");
            code.AppendLine();
            code.AppendLine("        [global::System.Diagnostics.DebuggerNonUserCode]");
            code.AppendLine("        public void InitializeComponent()");
            code.AppendLine("        {");
            code.AppendLine("            if (_contentLoaded) return;");
            code.AppendLine("            _contentLoaded = true;");
            code.AppendLine("            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri(\"" + uri.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"));");
            code.AppendLine("        }");
            if (isApp)
            {
                code.AppendLine();
                code.AppendLine("#if !DISABLE_XAML_GENERATED_MAIN");
                code.AppendLine("        public static void Main(string[] args)");
                code.AppendLine("        {");
                code.AppendLine("            global::Windows.UI.Xaml.Application.Start((p) => new " + className + "());");
                code.AppendLine("        }");
                code.AppendLine("#endif");
            }
            code.AppendLine("    }");
            if (ns != null) code.AppendLine("}");
            return code.ToString();
        }

        /// <summary>The elements that get a field: named object elements outside templates, the root among them.</summary>
        private static IEnumerable<XElement> NamedElements(XElement root)
        {
            var pending = new Stack<XElement>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                var element = pending.Pop();
                var isPropertyElement = element.Name.LocalName.IndexOf('.') >= 0;
                if (!isPropertyElement && IsTemplate(element)) continue;
                if (!isPropertyElement) yield return element;
                foreach (var child in element.Elements().Reverse()) pending.Push(child);
            }
        }

        private static bool IsTemplate(XElement element)
        {
            if (element.Name.NamespaceName != PresentationNamespace) return false;
            var name = element.Name.LocalName;
            return name == "DataTemplate" || name == "ControlTemplate" || name == "ItemsPanelTemplate";
        }
    }

    internal sealed class XamlInput : IEquatable<XamlInput>
    {
        public XamlInput(string path, string text, string projectDir, string link)
        {
            Path = path;
            Text = text;
            RelativePath = Relative(path, projectDir, link);
        }

        public string Path { get; }

        public string Text { get; }

        /// <summary>The .xaml's path inside the project (its Link where it has one), with '/'.</summary>
        public string RelativePath { get; }

        private static string Relative(string path, string projectDir, string link)
        {
            if (!string.IsNullOrWhiteSpace(link)) return link.Replace('\\', '/');
            var full = path.Replace('\\', '/');
            if (!string.IsNullOrWhiteSpace(projectDir))
            {
                var dir = projectDir.Replace('\\', '/');
                if (!dir.EndsWith("/", StringComparison.Ordinal)) dir += "/";
                if (full.StartsWith(dir, StringComparison.Ordinal)) return full.Substring(dir.Length);
            }
            return System.IO.Path.GetFileName(full);
        }

        public bool Equals(XamlInput other) => other != null && Path == other.Path && Text == other.Text && RelativePath == other.RelativePath;

        public override bool Equals(object obj) => Equals(obj as XamlInput);

        public override int GetHashCode() => (Path ?? string.Empty).GetHashCode() ^ (Text ?? string.Empty).GetHashCode();
    }

    /// <summary>Names the CLR type of an element: a platform element by the platform namespaces, a using: element by its namespace.</summary>
    internal sealed class TypeLookup
    {
        private readonly Compilation _compilation;

        public TypeLookup(Compilation compilation)
        {
            _compilation = compilation;
        }

        public string TypeName(XName element)
        {
            var ns = element.NamespaceName;
            var name = element.LocalName;
            if (ns.StartsWith("using:", StringComparison.Ordinal)) return "global::" + ns.Substring("using:".Length).Trim() + "." + name;
            if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                var clr = ns.Substring("clr-namespace:".Length).Split(';')[0].Trim();
                return "global::" + clr + "." + name;
            }
            if (ns == XamlGenerator.PresentationNamespace)
            {
                foreach (var platform in XamlGenerator.PlatformNamespaces)
                {
                    if (_compilation?.GetTypeByMetadataName(platform + "." + name) != null) return "global::" + platform + "." + name;
                }
                // Not in the stand-ins: name it where the platform's controls live, so the build says what is missing.
                return "global::Windows.UI.Xaml.Controls." + name;
            }
            return "global::System.Object";
        }
    }
}
