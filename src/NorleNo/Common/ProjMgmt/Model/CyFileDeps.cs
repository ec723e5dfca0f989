using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Which files each build target was made from (a makefile's "target: dependencies" rules):
    /// read from the dependency files compilers write, kept with the project to tell whether a
    /// target is out of date. Relative paths are taken from CanonicalAnchor.
    /// </summary>
    [System.Runtime.InteropServices.Guid("4185BD7F-C968-458D-B8D2-CC98DC075EC9"), CyTypeMapper]
    public class CyFileDeps : IXmlSerializable
    {
        private const string TAG_TARGET = "target";
        private const string TAG_DEP = "dep";

        private readonly Dictionary<string, List<string>> m_deps =
            new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public string CanonicalAnchor { get; set; }

        public CyFileDeps(string canonicalAnchor)
        {
            CanonicalAnchor = canonicalAnchor;
        }

        public IEnumerable<string> Targets
        {
            get { return m_deps.Keys.ToList(); }
        }

        public int KeyCount
        {
            get { return m_deps.Count; }
        }

        public bool ContainsTarget(string target)
        {
            return m_deps.ContainsKey(target);
        }

        public bool ContainsDependency(string dependency)
        {
            return m_deps.Values.Any(l => l.Contains(dependency, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The files the target depends on (empty for an unknown target).
        /// </summary>
        public List<string> GetDependencies(string target)
        {
            List<string> deps;
            return m_deps.TryGetValue(target, out deps) ? new List<string>(deps) : new List<string>();
        }

        /// <summary>
        /// Adds the dependencies to those of the target (each once).
        /// </summary>
        public void AddDependencies(string target, IEnumerable<string> dependencies)
        {
            List<string> deps;
            if (!m_deps.TryGetValue(target, out deps))
                m_deps[target] = deps = new List<string>();
            foreach (string dep in dependencies)
            {
                if (!deps.Contains(dep, StringComparer.OrdinalIgnoreCase))
                    deps.Add(dep);
            }
        }

        public void Add(string target, string dependency)
        {
            AddDependencies(target, new[] { dependency });
        }

        public bool Remove(string target)
        {
            return m_deps.Remove(target);
        }

        public void Clear()
        {
            m_deps.Clear();
        }

        /// <summary>
        /// Makes every path full (from the anchor) with uniform slashes.
        /// </summary>
        public void CanonicalizeContents()
        {
            var old = m_deps.ToList();
            m_deps.Clear();
            foreach (var pair in old)
                AddDependencies(Canonical(pair.Key), pair.Value.Select(Canonical));
        }

        /// <summary>
        /// After reading: the anchor is set and every path made full from it.
        /// </summary>
        public void DeserializationCleanup(string canonicalAnchor, out CyErr err)
        {
            err = CyErr.Ok;
            CanonicalAnchor = canonicalAnchor;
            try
            {
                CanonicalizeContents();
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is PathTooLongException)
            {
                err = new CyErr(e.Message);
            }
        }

        private string Canonical(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            string full = Path.IsPathRooted(path) || string.IsNullOrEmpty(CanonicalAnchor)
                ? path : Path.Combine(CanonicalAnchor, path);
            return CyPathUtil.MakeSlashesUniform(Path.GetFullPath(full));
        }

        /// <summary>
        /// Reads makefile rules as compilers write them: "target: dep dep \" with lines continued
        /// by a backslash; spaces in names are escaped with a backslash.
        /// </summary>
        public CyErr ReadMakefile(TextReader reader)
        {
            var rule = new StringBuilder();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string trimmed = line.TrimEnd();
                if (trimmed.EndsWith("\\") && !trimmed.EndsWith("\\\\"))
                {
                    rule.Append(trimmed, 0, trimmed.Length - 1).Append(' ');
                    continue;
                }
                rule.Append(trimmed);
                CyErr err = AddRule(rule.ToString());
                if (err.IsNotOk)
                    return err;
                rule.Clear();
            }
            return rule.Length > 0 ? AddRule(rule.ToString()) : CyErr.Ok;
        }

        private CyErr AddRule(string rule)
        {
            if (string.IsNullOrWhiteSpace(rule) || rule.TrimStart().StartsWith("#"))
                return CyErr.Ok;

            // The colon that ends the target is followed by a space or the end (a drive's colon
            // is not).
            int colon = -1;
            for (int i = 0; i < rule.Length; i++)
            {
                if (rule[i] == ':' && (i + 1 == rule.Length || char.IsWhiteSpace(rule[i + 1])))
                {
                    colon = i;
                    break;
                }
            }
            if (colon < 0)
                return new CyErr(string.Format("Not a dependency rule: {0}", rule));

            var targets = SplitNames(rule.Substring(0, colon));
            var deps = SplitNames(rule.Substring(colon + 1));
            foreach (string target in targets)
                AddDependencies(target, deps);
            return CyErr.Ok;
        }

        private static List<string> SplitNames(string text)
        {
            var names = new List<string>();
            var name = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length && text[i + 1] == ' ')
                {
                    name.Append(' ');
                    i++;
                }
                else if (char.IsWhiteSpace(c))
                {
                    if (name.Length > 0)
                        names.Add(name.ToString());
                    name.Clear();
                }
                else
                {
                    name.Append(c);
                }
            }
            if (name.Length > 0)
                names.Add(name.ToString());
            return names;
        }

        /// <summary>
        /// Writes the rules as a makefile (the form ReadMakefile reads).
        /// </summary>
        public void GenerateMakefile(TextWriter writer)
        {
            foreach (var pair in m_deps)
            {
                writer.Write(Escape(pair.Key) + ":");
                foreach (string dep in pair.Value)
                    writer.Write(" \\" + Environment.NewLine + "  " + Escape(dep));
                writer.WriteLine();
                writer.WriteLine();
            }
        }

        private static string Escape(string name)
        {
            return name.Replace(" ", "\\ ");
        }

        #region IXmlSerializable
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the element WriteXml writes and moves past it (CyConfigDependencies reads on from
        /// there, so an entry with no targets still has its own element).
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            m_deps.Clear();
            CyPrjMgmtSerializeValues.ReadTyped(reader, typeof(CyFileDeps), 1, null, (r, v) =>
            {
                if (r.LocalName != TAG_TARGET)
                    return false;
                string target = r["name"];
                var deps = CyPrjMgmtSerializeValues.ReadList(r);
                AddDependencies(target, deps);
                return true;
            });
        }

        public void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyFileDeps), 1);
            foreach (var pair in m_deps)
            {
                writer.WriteStartElement(TAG_TARGET);
                writer.WriteAttributeString("name", pair.Key);
                foreach (string dep in pair.Value)
                    CyPrjMgmtSerializeValues.WriteValue(writer, TAG_DEP, dep);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        #endregion
    }
}
