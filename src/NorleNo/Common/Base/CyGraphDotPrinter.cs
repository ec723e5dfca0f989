using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NorleNo.Common.Base {
    /// <summary>
    /// GraphDotPrinter outputs the a graph in the DOT format
    /// (http://www.graphviz.org).
    /// </summary>
    public static class CyGraphDotPrinter<N, E> {
        /// <summary>
        /// Prints the graph
        /// <param name="dst">
        /// output stream
        /// </param>
        /// <param name="g">
        /// the graph
        /// </param>
        /// <param name="nodeLabels">
        /// custom labels for nodes
        /// </param>
        /// <param name="edgeLabels">
        /// custom labels for edges
        /// </param>
        /// </summary>
        public static void Print(TextWriter dst, CyGraph<N, E> g, IDictionary<int, String> nodeLabels,
            IDictionary<int, String> edgeLabels) {
            // Passes null for all three attribute maps, so no global graph, node or edge attribute
            // blocks are written.
            Print(dst, g, nodeLabels, edgeLabels, null, null, null);
        }

        /// <summary>
        /// Prints the graph
        /// <param name="dst">
        /// output stream
        /// </param>
        /// <param name="g">
        /// the graph
        /// </param>
        /// <param name="nodeLabels">
        /// custom labels for nodes
        /// </param>
        /// <param name="edgeLabels">
        /// custom labels for edges
        /// </param>
        /// <param name="graphAttr">
        /// global graph parameters
        /// </param>
        /// </summary>
        public static void Print(TextWriter dst, CyGraph<N, E> g, IDictionary<int, String> nodeLabels,
            IDictionary<int, String> edgeLabels,
            /*@Nullable*/ IDictionary<string, string> graphAttr,
            /*@Nullable*/ IDictionary<string, string> nodeAttr,
            /*@Nullable*/ IDictionary<string, string> edgeAttr) {
            // Indent width is four; nested node and edge attribute lines get one extra level.
            var printStyle = new CyPrintStyle(4);
            // Undirected graphs must use "--" because DOT rejects "->" there, and their header is
            // "graph" rather than "digraph".
            string edgeOp = g.IsDirected ? "->" : "--";
            dst.Write(g.IsDirected ? "digraph G\r\n{\r\n" : "graph G\r\n{\r\n");

            //print global graph parameters
            if (graphAttr != null && graphAttr.Count != 0) {
                // Every key and value is quoted and escaped, so names with spaces or quotes still
                // parse.
                foreach (var pair in graphAttr) {
                    printStyle.PrintIndent(dst);
                    dst.WriteLine("\"{0}\" = \"{1}\"", Escape(pair.Key), Escape(pair.Value));
                }
                dst.WriteLine();
            }

            //print global node parameters
            if (nodeAttr != null && nodeAttr.Count != 0) {
                printStyle.PrintIndent(dst);
                dst.WriteLine("node [");
                printStyle.IncrIndent();
                foreach (var pair in nodeAttr) {
                    printStyle.PrintIndent(dst);
                    dst.WriteLine("\"{0}\" = \"{1}\"", Escape(pair.Key), Escape(pair.Value));
                }
                printStyle.DecrIndent();
                printStyle.PrintIndent(dst);
                dst.WriteLine("]");
                dst.WriteLine();
            }

            //print global edge parameters
            if (edgeAttr != null && edgeAttr.Count != 0) {
                printStyle.PrintIndent(dst);
                dst.WriteLine("edge [");
                printStyle.IncrIndent();
                foreach (var pair in edgeAttr) {
                    printStyle.PrintIndent(dst);
                    dst.WriteLine("\"{0}\" = \"{1}\"", Escape(pair.Key), Escape(pair.Value));
                }
                printStyle.DecrIndent();
                printStyle.PrintIndent(dst);
                dst.WriteLine("]");
                dst.WriteLine();
            }

            //print node and edge labels
            foreach (CyGraphNode<N, E> src in g.Nodes) {
                // Nodes without a custom label are named "n" plus their id, e.g. id 7 gives "n7".
                String sId;
                if (nodeLabels != null && nodeLabels.TryGetValue(src.Id, out sId)) {
                    sId = Escape(sId);
                } else {
                    sId = "n" + src.Id;
                }
                foreach (CyGraphEdge<N, E> e in src.OutEdges) {
                    printStyle.PrintIndent(dst);
                    // The target is the node adjacent to src, which covers both directed and
                    // undirected edges.
                    CyGraphNode<N, E> dstNode = e.GetAdjacentNode(src);
                    String dId;
                    if (nodeLabels != null && nodeLabels.TryGetValue(dstNode.Id, out dId)) {
                        dId = Escape(dId);
                    } else {
                        dId = "n" + dstNode.Id;
                    }
                    String elabel;
                    if (edgeLabels != null && edgeLabels.TryGetValue(e.Id, out elabel)) {
                        elabel = Escape(elabel);
                    } else {
                        elabel = null;
                    }
                    // Node names are always quoted, so an escaped label and the "n" form both read
                    // as DOT IDs.
                    dst.Write("\"{0}\" {1} \"{2}\"", sId, edgeOp, dId);
                    if (elabel != null) {
                        // The label attribute is only written when a label exists, so unlabelled
                        // edges carry no brackets.
                        dst.WriteLine(" [ label = \"{0}\" ]", elabel);
                    } else {
                        dst.WriteLine();
                    }
                }

                //to print out isolated nodes
                if (src.OutEdges.Count == 0) {
                    printStyle.PrintIndent(dst);
                    dst.WriteLine("\"{0}\"", sId);
                }
            }
            dst.WriteLine("}");
            dst.WriteLine();
        }

        /// <summary>
        /// replaces " with \"
        /// </summary>
        private static String Escape(String token) {
            // A null or empty token becomes an empty string, which gets wrapped in the
            // outer quotes.
            if (String.IsNullOrEmpty(token)) {
                return "";
            }
            var builder = new StringBuilder(token);
            // Backslashes are doubled before quotes are escaped, otherwise the backslash added for
            // a quote would be doubled too.
            return builder.Replace("\\", "\\\\")
                          .Replace("\"", "\\\"").ToString();
        }
    }
}
