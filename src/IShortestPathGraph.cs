using System.Collections.Generic;

/// <summary>
/// A weighted directed graph that answers the shortest path between two of its nodes.
/// </summary>
public interface IShortestPathGraph<T> {
	void AddNode (T node);
	void AddEdge (T from, T to, float length);
	/// <summary>
	/// The nodes along the shortest path, both ends included; empty when there is none.
	/// </summary>
	IList<T> GetPath (T from, T to);
}
