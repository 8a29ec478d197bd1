// Stand-in for Ultimate Rope Editor's UltimateRope: a rope from RopeStart through its nodes (each to goNode, fLength long); there is no rope mesh or rope physics here: the towed vehicle's FollowAI keeps it at the rope's length.
using System.Collections.Generic;
using UnityEngine;

public class UltimateRope : MonoBehaviour
{
	public GameObject RopeStart;
	public List<RopeNode> RopeNodes = new List<RopeNode> { new RopeNode() };

	// rebuilds the rope between its end points; nothing is built without a rope mesh
	public void Regenerate(bool bResetNodePositions) {
	}
}

[System.Serializable]
public class RopeNode
{
	public GameObject goNode;
	public float fLength;
}
