/*
 * Stores nodes by insertion index with adjacency lists of (target index, length) pairs. GetPath
 * runs Dijkstra from the source, stops once the target is taken from the queue, then walks the
 * predecessor chain back to build the route.
 */
using System.Collections.Generic;

/// <summary>
/// IShortestPathGraph answered by Dijkstra's algorithm over non-negative edge lengths.
/// </summary>
public class DijkstraShortestPathGraph<T> : IShortestPathGraph<T> {
	/// <summary>
	/// Maps each node to its position in nodes and edges; these stay aligned because AddNode
	/// appends to all three together, and a duplicate node is ignored.
	/// </summary>
	Dictionary<T, int> index = new Dictionary<T, int> ();
	List<T> nodes = new List<T> ();
	List<List<KeyValuePair<int, float>>> edges = new List<List<KeyValuePair<int, float>>> ();

	public void AddNode (T node) {
		if (!this.index.ContainsKey (node)) {
			this.index[node] = this.nodes.Count;
			this.nodes.Add (node);
			this.edges.Add (new List<KeyValuePair<int, float>> ());
		}
	}

	/// <summary>
	/// The direct dictionary lookups throw if either endpoint was never added; parallel edges are
	/// all kept.
	/// </summary>
	public void AddEdge (T from, T to, float length) {
		this.edges[this.index[from]].Add (new KeyValuePair<int, float> (this.index[to], length));
	}

	public IList<T> GetPath (T from, T to) {
		var path = new List<T> ();
		int source, target;
		// An unknown endpoint gives an empty path rather than an exception.
		if (!this.index.TryGetValue (from, out source) || !this.index.TryGetValue (to, out target)) {
			return path;
		}
		var distance = new float[this.nodes.Count];
		var previous = new int[this.nodes.Count];
		for (int i = 0; i < distance.Length; i++) {
			distance[i] = float.PositiveInfinity;
			previous[i] = -1;
		}
		distance[source] = 0;
		// Ordered by distance, then index, so the first entry is the nearest unsettled node.
		var queue = new SortedSet<(float, int)> { (0, source) };
		while (queue.Count > 0) {
			var (d, n) = queue.Min;
			queue.Remove (queue.Min);
			if (n == target) {
				break;
			}
			foreach (var edge in this.edges[n]) {
				if (d + edge.Value < distance[edge.Key]) {
					// SortedSet has no decrease-key, so the old (distance, node) entry is removed
					// before the lowered one is added; removing an entry that is not there does
					// nothing.
					queue.Remove ((distance[edge.Key], edge.Key));
					distance[edge.Key] = d + edge.Value;
					previous[edge.Key] = n;
					queue.Add ((distance[edge.Key], edge.Key));
				}
			}
		}
		if (float.IsPositiveInfinity (distance[target])) {
			return path;
		}
		// Example: previous[3]=1, previous[1]=0 and previous[0]=-1 give the path [0, 1, 3]; when
		// from equals to, the path is that one node.
		for (int n = target; n != -1; n = previous[n]) {
			path.Insert (0, this.nodes[n]);
		}
		return path;
	}
}
