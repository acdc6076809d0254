/*
 * Builds a story graph from a table and caches one holder per identifier, so later requests for
 * the same identifier in any letter case get the same object. Node rows become nodes, edge rows
 * are hung on their parent node's edge list, and line rows are appended to their parent edge's
 * content. Nodes and edges are also kept in case-insensitive dictionaries, so the lookup methods
 * can find them by identifier. LoadItems is separate from the holders: it reads the items table
 * again on every call and caches nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One channel's story, read once from Resources/Story/&lt;identifier&gt;. Rows are nodes, edges
/// (parent = their node) and lines (parent = their edge). Identifiers are matched ignoring case.
/// </summary>
public class Story_Holder
{
    private const string STORYFOLDER = "Story/";
    private const string ITEMFILE = "items";

    /// <summary>
    /// Private and never emptied in this class, so a holder keeps the rows read at its first
    /// request for the rest of the run.
    /// </summary>
    private static Dictionary<string, Story_Holder> holders = new Dictionary<string, Story_Holder>(StringComparer.OrdinalIgnoreCase);

    public readonly string identifier;

    private Dictionary<string, Story_Node> nodes = new Dictionary<string, Story_Node>(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, Story_Edge> edges = new Dictionary<string, Story_Edge>(StringComparer.OrdinalIgnoreCase);
    private Story_Node firstNode;

    public static Story_Holder GetHolder(string identifier)
    {
        Story_Holder holder;
        if (!holders.TryGetValue(identifier, out holder))
        {
            // Only a cache miss reads the file. The key keeps the first caller's casing, but
            // lookups ignore case, so asking for "Intro" and then "intro" loads the file once.
            holder = new Story_Holder(identifier, CSVReader.Load(STORYFOLDER + identifier));
            holders.Add(identifier, holder);
        }
        return holder;
    }

    public static List<Story_Item> LoadItems()
    {
        var items = new List<Story_Item>();
        foreach (var row in CSVReader.Load(STORYFOLDER + ITEMFILE))
        {
            // After trimming, "1", "true" and " TRUE " all mark a start item. Any other value,
            // including an empty cell, gives false.
            string start = CSVReader.Cell(row, "isStartItem").Trim();
            items.Add(new Story_Item { identifier = CSVReader.Cell(row, "identifier"), note = CSVReader.Cell(row, "note"), isStartItem = start == "1" || start.Equals("true", StringComparison.OrdinalIgnoreCase) });
        }
        return items;
    }

    private Story_Holder(string identifier, List<Dictionary<string, string>> rows)
    {
        this.identifier = identifier;

        // Nodes first, then edges, then lines, so a parent may stand below its children.
        foreach (string type in new[] { "node", "edge", "line" })
        {
            foreach (var row in rows)
            {
                // The type cell is trimmed and compared ignoring case, so " Edge " counts as an
                // edge. A row of any other type matches no pass and is skipped without a message.
                if (type.Equals(CSVReader.Cell(row, "type").Trim(), StringComparison.OrdinalIgnoreCase)) AddRow(type, row);
            }
        }
    }

    private void AddRow(string type, Dictionary<string, string> row)
    {
        string id = CSVReader.Cell(row, "identifier");
        string parent = CSVReader.Cell(row, "parent");
        string command = CSVReader.Cell(row, "command");

        if (type == "node")
        {
            // The first row with an identifier wins. A later duplicate is logged and dropped, and
            // edges naming that identifier attach to the first node.
            if (nodes.ContainsKey(id))
            {
                Debug.LogError("Story " + identifier + ": node exists twice: " + id);
                return;
            }
            var node = new Story_Node { identifier = id, command = command, ambient = CSVReader.Cell(row, "ambient") };
            nodes.Add(id, node);
            // Nodes are added in row order during the first pass, so this is the first node row in
            // the file, whatever rows stand before it.
            if (firstNode == null) firstNode = node;
        }
        else if (type == "edge")
        {
            // A missing parent is already logged by GetNodeByIdentifier, so such an edge gives two
            // errors.
            Story_Node node = GetNodeByIdentifier(parent);
            if (node == null || edges.ContainsKey(id))
            {
                Debug.LogError("Story " + identifier + ": edge without node, or twice: " + id);
                return;
            }
            var edge = new Story_Edge { edgeIdentifier = id, nextNodeIdentifier = CSVReader.Cell(row, "next") };
            edge.option.command = command;
            // Lines get an empty-text fallback, but options do not, so if GetText returns null the
            // option's text stays null.
            edge.option.text = CSVReader.GetText(row);
            edges.Add(id, edge);
            node.edges.Add(edge);
        }
        else
        {
            Story_Edge edge = GetEdgeByIdentifier(parent);
            // A line whose parent edge is unknown is logged by the lookup and dropped. The others
            // are appended in row order, so content keeps the file's order.
            if (edge != null) edge.content.Add(new Story_Line { text = CSVReader.GetText(row) ?? new Text_Localized(), command = command });
        }
    }

    /// <summary>
    /// Unknown identifiers log an error and give null.
    /// </summary>
    public Story_Node GetNodeByIdentifier(string nodeIdentifier)
    {
        Story_Node node;
        // The null check comes first because Dictionary.TryGetValue throws on a null key. With the
        // check, a null identifier is logged like an unknown one.
        if (nodeIdentifier != null && nodes.TryGetValue(nodeIdentifier, out node)) return node;

        Debug.LogError("Story " + identifier + ": node does not exist: " + nodeIdentifier);
        return null;
    }

    public Story_Edge GetEdgeByIdentifier(string edgeIdentifier)
    {
        Story_Edge edge;
        if (edgeIdentifier != null && edges.TryGetValue(edgeIdentifier, out edge)) return edge;

        Debug.LogError("Story " + identifier + ": edge does not exist: " + edgeIdentifier);
        return null;
    }

    public List<Story_Line> GetEdgeContentByIdentifier(string edgeIdentifier)
    {
        Story_Edge edge = GetEdgeByIdentifier(edgeIdentifier);
        // This returns the edge's own list, not a copy, so a caller that changes it changes the
        // story for every later reader.
        return edge == null ? null : edge.content;
    }

    /// <summary>
    /// The node of the first node row, or null for an empty story.
    /// </summary>
    public Story_Node GetFirstNode()
    {
        return firstNode;
    }
}
