/*
 * Places the child BassGeneratorNode objects on a column-by-row grid by their local position.
 * Whenever any node changes, it re-traces the signal paths that start at the emitter nodes. The
 * trace draws beam objects between nodes that connect, and it writes the reached nodes into the
 * note and sample sequencer states. Beams come from a pool that is reused across refreshes. Each
 * refresh clears both the beams and the sequencers first, so only the current paths remain.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class BassGeneratorGrid : MonoBehaviour {
    /// <summary>
    /// Converts local position to cell index: local x 3.1 gives 3.1 / 1.5 ≈ 2.07, which rounds to
    /// column 2.
    /// </summary>
    const float gridCellSize = 1.5f;

	/// <summary>
	/// Indexed [column, row]. A null entry is an empty cell.
	/// </summary>
	BassGeneratorNode[,] nodes;
	
	public int gridColumns = 16;
	public int gridRows = 3;
	
	public bool flipOrder;
	
	public SequencerState noteSequencerState;
	public SequencerState sampleSequencerState;
	
	/// <summary>
	/// Reverse lookup from a node to its cell, used during the trace to find a node's column and
	/// row.
	/// </summary>
	Dictionary<BassGeneratorNode, Vector2> nodePositions = new Dictionary<BassGeneratorNode, Vector2>();
	public GameObject beamPrefab;
	/// <summary>
	/// Beam pool. Only the first activeBeams entries are shown at any time.
	/// </summary>
	List<GameObject> beams = new List<GameObject>();
	int activeBeams;
	

	/// <summary>
	/// Local z gives the row. A node outside the grid is logged and left unregistered, so it never
	/// takes part in the graph and does not trigger refreshes.
	/// </summary>
	void Awake() {
        nodes = new BassGeneratorNode[gridColumns, gridRows];
		var foundNodes = GetComponentsInChildren<BassGeneratorNode>();
		foreach(var node in foundNodes) {
			var pos = transform.InverseTransformPoint(node.transform.position);
            int x = Mathf.RoundToInt(pos.x / gridCellSize);
            int y = Mathf.RoundToInt(pos.z / gridCellSize);
			if(x >= 0 && x < gridColumns && y >= 0 && y < gridRows) {
                nodes[x, y] = node;
                node.NodeChanged += (a) => { RefreshGraph(); };
                nodePositions[node] = new Vector2(x, y);
			} else {
                Debug.LogError("BassGeneratorNode is at an invalid position.", node);
			}
		}
	}
	
	/// <summary>
	/// Hides the beams without destroying them, so PutBeam can reuse them.
	/// </summary>
	void ClearBeams() {
		for(int i = 0; i < activeBeams; i++) {
			beams[i].SetActive(false);
		}
		activeBeams = 0;
	}
	
	void PutBeam(Vector3 start, Vector3 end) {
		// Grows the pool by one only when every pooled beam is already in use.
		if(beams.Count == activeBeams) {
			beams.Add((GameObject)Instantiate(beamPrefab));
			beams[beams.Count - 1].transform.parent = transform;
		}
		var beam = beams[activeBeams];
		activeBeams++;
        beam.transform.position = start;
        // Stretches local z to the distance and then aims along it, so the beam spans start to end
        // when the prefab is one unit long on z.
        beam.transform.localScale = new Vector3(1, 1, (end - start).magnitude);
        beam.transform.LookAt(end);
        beam.SetActive(true);
	}

	void ClearSequencers() {
		if(noteSequencerState != null) {
			noteSequencerState.Clear();
			// The setter resizes, and so wipes, only when the column count differs.
			noteSequencerState.StepCount = gridColumns;
		}
		if(sampleSequencerState != null) {
			sampleSequencerState.Clear();
			sampleSequencerState.StepCount = gridColumns;
		}
	}

    /// <summary>
    /// When flipOrder is set, the column is mirrored: with 16 columns, c 0 becomes 15. Active nodes
    /// write note state 1. Passive nodes write sample state r + 1, so row 2 gives 3. SideSwapper
    /// nodes write 5. Each value must stay below the target's StateCount, which SetState asserts.
    /// </summary>
    void PlayNote(BassGeneratorNode.SoundType type, int c, int r) {
        if(flipOrder) {
            c = gridColumns - 1 - c;
        }
		if(noteSequencerState != null && type == BassGeneratorNode.SoundType.Active) {
			noteSequencerState.SetState(c, r, 1);
		}
		if(sampleSequencerState != null && type == BassGeneratorNode.SoundType.Passive) {
			sampleSequencerState.SetState(c, r, r + 1);
		}
		if(sampleSequencerState != null && type == BassGeneratorNode.SoundType.SideSwapper) {
			sampleSequencerState.SetState(c, r, 5);
		}
    }

    /// <summary>
    /// Marks the cell with sample state 4, mirrored in the same way as PlayNote.
    /// </summary>
    void PlayGateFail(int c, int r) {
        if(flipOrder) {
            c = gridColumns - 1 - c;
        }
        if(sampleSequencerState != null) {
            sampleSequencerState.SetState(c, r, 4);
        }
    }

	/// <summary>
	/// Uses a worklist that maps each node to the signal that reached it. Emitters are seeded with
	/// their own Modulation. Each node taken from the list is marked visited before it is checked,
	/// so it is never queued again.
	/// </summary>
	void RefreshGraph() {
        ClearBeams();
        ClearSequencers();
		var visitedNodes = new Dictionary<BassGeneratorNode, int>();
        var nodesToVisit = new Dictionary<BassGeneratorNode, int>();
		foreach(var node in nodes) {
			if(node == null) {
				continue;
			}
            if(node.IsEmitter) {
                nodesToVisit[node] = node.Modulation;
            }
        }
        while(nodesToVisit.Count > 0) {
            var toVisit = nodesToVisit.First();
            var node = toVisit.Key;
            int signal = toVisit.Value;
            nodesToVisit.Remove(node);
			visitedNodes[node] = signal;
            int x = (int)nodePositions[node].x;
            int y = (int)nodePositions[node].y;
			// A node that rejects the signal still counts as visited and so is lit in the final
			// pass. It gets the gate-fail sample, but its outlets pass nothing on.
			if(!node.AcceptsModulation(signal)) {
                PlayGateFail(x, y);
				continue;
			}
            var outlets = node.RotatedOutlets;
			// Outlet index i is a direction, and (i + 2) % 4 is the opposite direction, which is
			// used to test whether the neighbour faces back.
			for(int i = 0; i < 4; i++) {
				if(!outlets[i]) {
					continue;
				}
                var vector = BassGeneratorNode.DirectionToVector[i];
                int dx = (int)vector.x;
                int dy = (int)vector.y;
                BassGeneratorNode next = null;
                int mul = 1;
                // Skips over empty cells to the first node in that direction, or stops at the
                // edge. From (2,1) heading +x with the nearest node at (5,1), the loop stops at
                // mul 3.
                while(true) {
                    int x2 = x + mul * dx;
                    int y2 = y + mul * dy;
                    if(x2 < 0 || x2 >= gridColumns || y2 < 0 || y2 >= gridRows) {
                        break;
                    }
                    next = nodes[x2, y2];
                    if(next != null) {
                        break;
                    }
                    mul++;
                }
                if(next != null) {
                    // The neighbour has no outlet facing back, so the beam stops 0.45 units short
                    // of it: a distance of 3 scales by 1 - 0.15 = 0.85, giving a length of 2.55.
                    if(!next.RotatedOutlets[(i + 2)%4]) {
                        var endpoint = next.transform.position - node.transform.position;
                        endpoint *= 1 - 0.45f / endpoint.magnitude;
                        PutBeam(node.transform.position, node.transform.position + endpoint);
                    } else if(!visitedNodes.ContainsKey(next)) {
                        // The signal builds up along the path, each node adding its own
                        // Modulation; a node already queued keeps the first path's signal.
                        if(!nodesToVisit.ContainsKey(next)) {
                            nodesToVisit[next] = signal + next.Modulation;
                        }
                        // A beam is drawn even when next was already queued from another path, so
                        // one node can receive several beams.
                        PutBeam(node.transform.position, next.transform.position);
                    }
                } else {
                    // No node was hit, so the beam ends one cell past the border. For x 3, dx +1
                    // and 16 columns, 3 + 16 = 19 is clamped to 16. An axis with no movement keeps
                    // its coordinate.
                    int toX = Mathf.Clamp(x + dx * gridColumns, -1, gridColumns);
                    int toY = Mathf.Clamp(y + dy * gridRows, -1, gridRows);
                    var lastPoint = transform.TransformPoint(new Vector3(gridCellSize * toX, 0, gridCellSize * toY));
                    PutBeam(node.transform.position, lastPoint);
                }
            }
        }
		// Visited nodes are lit, given their accumulated signal and written to the sequencers.
		// Unreached nodes are dimmed and their Signal is reset to 0.
		for(int c = 0; c < gridColumns; c++) {
			for(int r = 0; r < gridRows; r++) {
				var node = nodes[c, r];
				if(node == null) {
					continue;
				}
				if(visitedNodes.ContainsKey(node)) {
					if(node.isActivatedInterpolator != null) {
						node.isActivatedInterpolator.MoveTo(1);
					}
					node.Signal = visitedNodes[node];
                    PlayNote(node.soundType, c, r);
				} else {
					if(node.isActivatedInterpolator != null) {
						node.isActivatedInterpolator.MoveTo(0);
					}
					node.Signal = 0;
				}
			}
		}
	}
}
