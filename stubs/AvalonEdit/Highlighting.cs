// Stand-in for the ICSharpCode.AvalonEdit highlighting registry and .xshd loader (no registry here
// serves AvalonEdit): it keeps definitions by name and reads a definition's name; it draws nothing.
using System.Collections.Generic;
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public class HighlightingManager
    {
        private readonly Dictionary<string, IHighlightingDefinition> m_definitions = new Dictionary<string, IHighlightingDefinition>();

        public static readonly HighlightingManager Instance = new HighlightingManager();

        /// <summary>
        /// Registers the definition under its name and under each file extension.
        /// </summary>
        public void RegisterHighlighting(string name, string[] extensions, IHighlightingDefinition highlighting)
        {
            m_definitions[name] = highlighting;
            foreach (string extension in extensions)
            {
                m_definitions[extension] = highlighting;
            }
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        private class Definition : IHighlightingDefinition
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Reads the root SyntaxDefinition element and takes its name attribute.
        /// </summary>
        public static IHighlightingDefinition Load(XmlReader reader, HighlightingManager resolver)
        {
            reader.MoveToContent();
            return new Definition { Name = reader.GetAttribute("name") };
        }
    }
}
