/*
 * Builds a tree of the paths a story can take by simulating its node commands against a fresh
 * Game_ItemHolder. Analyze picks an entry edge or node. AnalyzeEdge and AnalyzeNode then call each
 * other: an edge chain is followed until it branches, and each branch gets its own LineHolder.
 * Item state is snapshotted before each step and restored afterwards, so sibling branches start
 * from the same items. The ends field counts the stopping points and is logged once analysis
 * finishes.
 */
using System.Collections.Generic;
using UnityEngine;
public class Story_TreeAnalyzer {

	Game_Commands commands;
	public class Node {
		public bool downtime;
		public Story_Node node;
		public List<LineHolder> lineHolder = new List<LineHolder> ();
		public Node (Story_Node node) {
			this.node = node;
		}
	}

	public class LineHolder {
		public Story_Edge edge;
		public List<Line> lines = new List<Line> ();
		public Node nextNode;
		public LineHolder (Story_Edge edge) {
			this.edge = edge;
		}
	}

	public class Line {
		public Story_Line line;

		public Line (Story_Line line) {
			this.line = line;
		}
	}

	Story_Holder story;
	Game_ItemHolder itemHolder;
	int ends = 0;

	Story_Node nextNode;
	Story_Edge newEdge;
	Game_Commands.Reactions reaction;
	public Story_TreeAnalyzer () {}

	/// <summary>
	/// Shared across the recursion and overwritten by nested calls. A foreach over it keeps the
	/// list it started with.
	/// </summary>
	List<Story_Edge> nextEdges;

	public LineHolder Analyze (Story_Holder story, string entryPoint = "", bool startWithEdge = false) {

		ends = 0;
		itemHolder = new Game_ItemHolder ();
		commands = new Game_Commands (itemHolder, story, null, true);
		this.story = story;
		LineHolder _retVal = null;

		if (startWithEdge) { // START WITH EDGE
			_retVal = AnalyzeEdge (story.GetEdgeByIdentifier (entryPoint));
		}

		else { // START WITH NODE
			// Get the start node.
			Story_Node startNode = null;
			// An empty entry point means the story's first node. A non-empty one is read as a node
			// identifier, or as an edge identifier when startWithEdge is set.
			if (entryPoint == string.Empty) {
				startNode = story.GetFirstNode ();
			}
			else {
				startNode = story.GetNodeByIdentifier (entryPoint);
			}

			Story_Edge startEdge = null;
			// When the start node leads to a single edge, that edge is followed directly;
			// otherwise an edge-less holder wraps the analyzed node.
			Game_NodeInterpreter.Interpret (startNode, commands, null, -1, out startEdge);
			if (startEdge != null) {
				_retVal = AnalyzeEdge (startEdge);
			}

			else {
				_retVal = new LineHolder (null);
				_retVal.nextNode = AnalyzeNode (startNode);
			}
		}
		itemHolder.ClearSnapshots ();
		Debug.Log ("NUMBER OF STORYS: " + ends);
		
		return _retVal;
	}

	Node AnalyzeNode (Story_Node _node) {

		int snapShot = itemHolder.SnapshotItems ();
		Node newNode = new Node (_node);
		reaction = commands.Resolve (_node.command, _node, -1);

		// CONTROLE DOWNTIME.
		if (reaction == Game_Commands.Reactions.downtime) {
			newNode.downtime = true;
			reaction = Game_Commands.Reactions.breakLoop;
		}
		else {
			newNode.downtime = false;
		}
		
		// Downtime, break and story end each count as one end and give the caller a null next
		// node.
		if (reaction == Game_Commands.Reactions.breakLoop || reaction == Game_Commands.Reactions.storyEnded) { // DID
			ends++;
			return null; // stop here in this case.
		}

		nextEdges = Game_NodeInterpreter.Interpret (_node, commands, null, -1, out newEdge);

		if (newNode.downtime && newEdge != null) {
			newNode.lineHolder.Add (AnalyzeEdge (newEdge));

			return newNode;
		}

		else {
			foreach (Story_Edge nextEdge in nextEdges) {
				newNode.lineHolder.Add (AnalyzeEdge (nextEdge));
			}
		}

		itemHolder.LoadSnapshot (snapShot);

		return newNode;
	}

	LineHolder AnalyzeEdge (Story_Edge edge) {
		int snapShot = itemHolder.SnapshotItems ();

		LineHolder newHolder = new LineHolder (edge);
		// Each chain has its own last node; an edge with no content reaches none.
		Story_Node nextNode = null;

		while (edge != null && edge.content != null) {

			nextNode = story.GetNodeByIdentifier (edge.nextNodeIdentifier);

			reaction = commands.Resolve (nextNode.command, nextNode, -1);

			if (reaction == Game_Commands.Reactions.downtime) {
				break;
			}

			nextEdges = Game_NodeInterpreter.Interpret (nextNode, commands, null, -1, out newEdge);

			// Interpreting returned the edge just followed, so the chain would repeat forever. The
			// walk stops here and restores the items.
			if (edge == newEdge) { // infinite loop!
				Debug.Log ("There is an infinite loop in the story at " + edge.edgeIdentifier);
				itemHolder.LoadSnapshot (snapShot);
				return newHolder;
			} // endless loop.

			edge = newEdge;

			// A non-empty list means the node offers choices, and AnalyzeNode explores them. An
			// empty list with a new edge keeps walking the linear chain.
			if (nextEdges.Count > 0) {
				break;
			}
		}

		if (nextNode != null) {
			newHolder.nextNode = AnalyzeNode (nextNode);
		}
		
		itemHolder.LoadSnapshot (snapShot);

		return newHolder;
	}
}
