/*
 * Forms a network of gondola nodes, each listing its outputs, and answers shortest-path queries
 * over it. Each node registers itself in per-scene shared data in Awake and creates a connection
 * for each output. The first Start to run builds a Dijkstra graph from the registered nodes, with
 * both directions of each link at weight 1, so every Awake must come first. LightUpPath raises the
 * connections and powered interpolators along a path. A station activates when its interpolator
 * stops at 1; it then lights paths to other activated stations and raises Activated.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections.Generic;

public class GondolaNode : MonoBehaviour, IConnectable
{
	
	public delegate void ActivatedHandler(GondolaNode node);
	public event ActivatedHandler Activated;

	public bool isStation;
	public List<GondolaNode> outputs = new List<GondolaNode>();
	public GondolaConnection connectionPrefab;
	public List<Interpolator> poweredInterpolators = new List<Interpolator>();
	public Interpolator stationActivationInterpolator;
	
	/// <summary>
	/// The graph stays null until the first RefreshPaths; nodes and connections fill during Awake.
	/// </summary>
	class GlobalData {
		public IShortestPathGraph<GondolaNode> graph;
		public List<GondolaNode> nodes = new List<GondolaNode>();
		public Dictionary<NodePair, GondolaConnection> connections = new Dictionary<NodePair, GondolaConnection>();
	}
	
	/// <summary>
	/// Ordered pair: connections are stored as (owner, output), so lookups must try both orders.
	/// </summary>
	public struct NodePair
	{
		public GondolaNode first;
		public GondolaNode second;
		
		public NodePair(GondolaNode first, GondolaNode second)
		{
			this.first = first;
			this.second = second;
		}
	}
	
	bool IConnectable.ConnectedTo(IConnectable other)
	{
		// True if either node lists the other as an output. The casts fail if other is not a
		// GondolaNode.
		return outputs.Contains((GondolaNode)other) || ((GondolaNode)other).outputs.Contains(this);
	}
	
	void IConnectable.ConnectTo(IConnectable other)
	{
		outputs.Add((GondolaNode)other);
	}
	
	static SceneData<GlobalData> _g = new SceneData<GlobalData>();
	static GlobalData global { get { return _g.Value; } set { _g.Value = value; } }

	/// <summary>
	/// Linear scan by GameObject name; returns the first match, or null if there is none.
	/// </summary>
	public static GondolaNode NodeByName(string name)
	{
		foreach (var node in global.nodes)
			if (node.name == name)
				return node;

		return null;	
	}

	public static IList<GondolaNode> GetPath(GondolaNode source, GondolaNode destination)
	{
		// Null until some node's Start has built the graph.
		if (global.graph == null)
			return null;

		return global.graph.GetPath(source, destination);
	}

	public static void LightUpPath(GondolaNode source, GondolaNode destination, GondolaConnection.State state)
	{
		var path = GetPath(source, destination);
		// Walks each consecutive pair of nodes; a one-node path has no pairs.
		for (int i = 0; i < path.Count - 1; ++i)
		{
			GondolaConnection connection = null;
			if (!global.connections.TryGetValue(new NodePair(path[i], path[i + 1]), out connection))
				global.connections.TryGetValue(new NodePair(path[i + 1], path[i]), out connection);

			if (connection != null)
				connection.SetState(state);
		}

		// Like the connections, powered interpolators only rise: a Low path leaves On ones lit.
		foreach (var node in path)
			foreach (var interp in node.poweredInterpolators)
				interp.MoveTo(Mathf.Max(interp.TargetValue, state == GondolaConnection.State.On ? 1 : 0));
	}

	static void RefreshPaths()
	{
		// The graph is built only once, so nodes that register after that are not in it.
		if (global.graph == null)
		{
			print("nodes: " + global.nodes.Count);

			var watch = new Stopwatch();
			watch.Start();
			global.graph = new DijkstraShortestPathGraph<GondolaNode>();
			foreach (var node in global.nodes)
				global.graph.AddNode(node);
			foreach (var node in global.nodes)
			{
				foreach (var output in node.GetOutputs())
				{
					if (output != null)
					{
						var weight = 1.0f;
						global.graph.AddEdge(node, output, weight);
						global.graph.AddEdge(output, node, weight);
					}
				}
			}
			watch.Stop();
			print("GondolaNode setup " + watch.Elapsed.TotalMilliseconds + "ms");
			watch.Reset();
			watch.Start();
			watch.Stop();
			print("GondolaNode calculation " + watch.Elapsed.TotalMilliseconds + "ms");
		}
	}

	public bool IsActivated { get; private set; }
	
	public List<GondolaNode> GetOutputs()
	{
		// Replaces the list without null entries, such as references to deleted nodes; this also
		// changes the public outputs field.
		if (outputs.Contains(null))
			outputs = outputs.FindAll(n => n != null);
		return outputs;
	}

	void Awake()
	{
		if (global == null)
			global = new GlobalData();

		global.nodes.Add(this);

		foreach (var other in GetOutputs())
		{
			var connection = (GondolaConnection)Instantiate(connectionPrefab);
			connection.SetNodes(this, other);
			// Keyed in this-to-output order, which LightUpPath's two-way lookup relies on.
			global.connections[new NodePair(this, other)] = connection;
		}
	}
	
	void Start()
	{
		RefreshPaths();

		if (isStation && stationActivationInterpolator != null)
		{
			stationActivationInterpolator.Stopped += delegate(Interpolator i) {
				if (i.Value == 1) // i.e., it got to the end of the animation
					ActivateStation();
			};
		}
	}

	void ActivateStation()
	{
		if (!IsActivated)
		{
			IsActivated = true;

			// Every station that is already activated gets a fully lit path from this one.
			foreach (var node in global.nodes)
				if (node != this && node.isStation && node.IsActivated)
					LightUpPath(this, node, GondolaConnection.State.On);

			if (Activated != null)
				Activated(this);
		}
	}
	
	void OnDestroy()
	{
		if (global != null)
			global.nodes.Remove(this);
	}

	void OnDrawGizmos()
	{
		foreach (var other in GetOutputs())
		{
			Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
			Gizmos.DrawLine(transform.position, other.transform.position);
			Gizmos.color = Color.white;
		}
	}
}
