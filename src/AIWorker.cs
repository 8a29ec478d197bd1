/*
 * Builds a back-and-forth route of generated waypoint objects across a field for the GameObject
 * this is attached to, and removes that route again. SetupWaypoints reads the agent's forward
 * direction to choose which pair of field edges from the FieldController to use. In one loop it
 * lays out paired points along both edges, spaced working_width apart and bent to follow each
 * edge's child markers, plus one middle point per lane placed 20 units in from one edge. It then
 * chains each point's VehicleWaypoint.nextPoint into a serpentine path and returns the generated
 * point nearest the agent. The three lists keep the generated transforms between calls, and
 * DeleteWaypoints destroys them and empties the lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIWorker : MonoBehaviour {

	private FollowAI FAI;

	/// <summary>
	/// Generated points along the first chosen edge (bottom, or left when the heading is mostly
	/// along x), in creation order, so index i is lane i; kept until DeleteWaypoints.
	/// </summary>
	private List<Transform> gens_bottom = new List<Transform>();
	/// <summary>
	/// Matching points along the opposite edge; gens_top[i] and gens_bottom[i] are the two ends of
	/// lane i.
	/// </summary>
	private List<Transform> gens_top = new List<Transform>();
	/// <summary>
	/// At most one point per lane, added in the same pass as that lane's edge points, so
	/// gens_middle[i] belongs to lane i; the linking step indexes all three lists with the same i.
	/// </summary>
	private List<Transform> gens_middle = new List<Transform>();
	/// <summary>
	/// Scales the arrival radius of the generated points: 7 × this for edge points and 5 × this for
	/// middle points, e.g. 1.5 gives 10.5 and 7.5.
	/// </summary>
	public float radius_modifier = 1.0f;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Generates the route and returns the transform to head for first; working_width is the lane
	/// spacing in world units. Each edge transform's children are read in child order as a
	/// polyline; the interpolation takes the first child past the new point, so children are
	/// expected in increasing x (or z) order. The lists are not cleared here, so points from an
	/// earlier call are extended rather than replaced.
	/// </summary>
	public Transform SetupWaypoints(FieldController FC, float working_width)
	{
        Vector3 heading = transform.forward;
        // heading_x and heading_z are the forward vector's world x and z components, since dotting
        // with a unit axis extracts that component.
        float heading_x = Vector3.Dot(Vector3.right, heading);
        float heading_z = Vector3.Dot(Vector3.forward, heading);
        bool left_right = false;

        // The two edges whose children are walked; new points are parented to their parent rather
        // than to the edge itself, so the edge's own child list stays the polyline.
        Transform result_bottom;
        Transform result_top;

        // The axis the agent faces more along decides the layout: facing mostly along z, e.g.
        // forward (0.3, 0, 0.95), uses the bottom/top edges and steps lanes across x; otherwise
        // the left/right edges are used and lanes step along z. A tie (|x| == |z|) falls to the
        // left/right case.
        if (Mathf.Abs(heading_z) > Mathf.Abs(heading_x))
        {
            result_bottom = FC.WaypointBottom;
            result_top = FC.WaypointTop;
            left_right = true;
        }
        else
        {
            result_bottom = FC.WaypointLeft;
            result_top = FC.WaypointRight;
        }
			
		// 1000 is the starting worst distance; if every child is farther than that, index 0 is
		// kept.
		float closest_distance = 1000.0f; //Distance to the closest waypoint found so far
        int closest_index = 0; // Index of that waypoint

        if (left_right)
        {
            bool limiterReached = false;
            int count = -1;

            // Each pass adds one lane: a bottom point, a top point and, unless the end was
            // flagged, a middle point. The pass number count therefore also indexes that lane's
            // entries in the three lists.
            while (!limiterReached)
            {
                count++;

                // This is just a preventive measure
                // should stop before 20
                if (count > 100)
                {
                    // Passing 100 only raises the flag; the rest of this pass still runs, its new
                    // edge candidates are discarded, and the loop ends afterwards.
                    limiterReached = true;
                }

                // First lane: put a point on the edge at the agent's position, using the nearest
                // child by x for the other coordinates.
                if (gens_bottom.Count == 0)
                {
                    GameObject GB = new GameObject();

                    closest_distance = 1000.0f;
                    closest_index = 0;
                    for (int i = 0; i < result_bottom.childCount; i++)
                    {
                        float match_distance = Mathf.Abs(transform.position.x - result_bottom.GetChild(i).position.x);

                        if (match_distance < closest_distance)
                        {
                            closest_distance = match_distance;
                            closest_index = i;
                        }
                    }

                    // An agent before the first child gets the first child's exact position, e.g.
                    // agent x = -5 with children at x = 0, 10, 20 gives child 0.
                    if (transform.position.x < result_bottom.GetChild(0).position.x)
                    {
                        GB.transform.position = result_bottom.GetChild(0).position;
                    }
                    else
                    {
                        // Otherwise the point keeps the agent's own x but takes y and z from the
                        // nearest child, with no interpolation between children.
                        GB.transform.position = new Vector3(transform.position.x, result_bottom.GetChild(closest_index).position.y, result_bottom.GetChild(closest_index).position.z);
                    }
                    GB.transform.SetParent(result_bottom.parent);

                    GB.name = "GenBottom0_" + gameObject.name;

                    GB.AddComponent<VehicleWaypoint>();
                    // Every edge point gets the same radius (7 × radius_modifier) and speed 1.
                    GB.GetComponent<VehicleWaypoint>().radius = radius_modifier * 7;
                    GB.GetComponent<VehicleWaypoint>().speed = 1;

                    gens_bottom.Add(GB.transform);
                }
                else
                {
                    GameObject newWaypoint = new GameObject();

                    // Later lanes: copy the previous bottom point, step working_width along world
                    // +x, then recompute y and z from the edge polyline.
                    newWaypoint.transform.position = gens_bottom[gens_bottom.Count - 1].position;
                    newWaypoint.transform.Translate(Vector3.right * working_width, Space.World);

                    for (int i = 0; i < result_bottom.GetChildCount(); i++)
                    {
                        // At the first child beyond the new x, y and z are taken from the previous
                        // child, then z is moved by that segment's z rise times the fraction
                        // crossed, with 10 used as the x gap between children. Example: child i-1
                        // at x 0, z 5 and child i at x 10, z 7, new x 4: z = 5 + 2 × (1 − 6/10) =
                        // 5.8.
                        if (newWaypoint.transform.position.x < result_bottom.GetChild(i).position.x)
                        {
                            newWaypoint.transform.position = new Vector3(newWaypoint.transform.position.x, result_bottom.GetChild(i - 1).position.y, result_bottom.GetChild(i - 1).position.z);
                            newWaypoint.transform.Translate(Vector3.forward * (result_bottom.GetChild(i).position.z - result_bottom.GetChild(i - 1).position.z) * (1 - (result_bottom.GetChild(i).position.x - newWaypoint.transform.position.x) / 10.0f), Space.World);
                            break;
                        }
                        else if (newWaypoint.transform.position.x > result_bottom.GetChild(result_bottom.GetChildCount() - 1).position.x)
                        {
                            limiterReached = true;
                            break;
                        }
                    }

                    // A raised flag, from the edge check or the count guard, destroys the
                    // candidate instead of keeping it, so only points that stayed within the edge
                    // enter the list.
                    if (!limiterReached)
                    {
                        newWaypoint.transform.SetParent(result_bottom.parent);
                        newWaypoint.name = "GenBottom" + gens_bottom.Count + "_" + gameObject.name;

                        newWaypoint.AddComponent<VehicleWaypoint>();
                        newWaypoint.GetComponent<VehicleWaypoint>().radius = radius_modifier * 7;
                        newWaypoint.GetComponent<VehicleWaypoint>().speed = 1;

                        gens_bottom.Add(newWaypoint.transform);
                    }
                    else
                    {
                        Destroy(newWaypoint);
                    }
                }

                // Same steps for the top edge. limiterReached is shared, so a flag raised by the
                // bottom edge earlier in this pass also makes the top candidate be destroyed at
                // its own flag check.
                if (gens_top.Count == 0)
                {
                    GameObject GT = new GameObject();

                    closest_distance = 1000.0f;
                    closest_index = 0;
                    for (int i = 0; i < result_top.childCount; i++)
                    {
                        float match_distance = Mathf.Abs(transform.position.x - result_top.GetChild(i).position.x);

                        if (match_distance < closest_distance)
                        {
                            closest_distance = match_distance;
                            closest_index = i;
                        }
                    }

                    if (transform.position.x < result_top.GetChild(0).position.x)
                    {
                        GT.transform.position = result_top.GetChild(0).position;
                    }
                    else
                    {
                        GT.transform.position = new Vector3(transform.position.x, result_top.GetChild(closest_index).position.y, result_top.GetChild(closest_index).position.z);
                    }
                    GT.transform.SetParent(result_top.parent);

                    GT.name = "GenTop0_" + gameObject.name;

                    GT.AddComponent<VehicleWaypoint>();
                    GT.GetComponent<VehicleWaypoint>().radius = radius_modifier * 7;
                    GT.GetComponent<VehicleWaypoint>().speed = 1;

                    gens_top.Add(GT.transform);
                }
                else
                {
                    GameObject newWaypoint = new GameObject();

                    newWaypoint.transform.position = gens_top[gens_top.Count - 1].position;
                    newWaypoint.transform.Translate(Vector3.right * working_width, Space.World);

                    for (int i = 0; i < result_top.GetChildCount(); i++)
                    {
                        if (newWaypoint.transform.position.x < result_top.GetChild(i).position.x)
                        {
                            newWaypoint.transform.position = new Vector3(newWaypoint.transform.position.x, result_top.GetChild(i - 1).position.y, result_top.GetChild(i - 1).position.z);
                            newWaypoint.transform.Translate(Vector3.forward * (result_top.GetChild(i).position.z - result_top.GetChild(i - 1).position.z) * (1 - (result_top.GetChild(i).position.x - newWaypoint.transform.position.x) / 10.0f), Space.World);
                            break;
                        }
                        else if (newWaypoint.transform.position.x > result_top.GetChild(result_top.GetChildCount() - 1).position.x)
                        {
                            limiterReached = true;
                            break;
                        }
                    }

                    if (!limiterReached)
                    {
                        newWaypoint.transform.SetParent(result_top.parent);
                        newWaypoint.name = "GenTop" + gens_top.Count + "_" + gameObject.name;

                        newWaypoint.AddComponent<VehicleWaypoint>();
                        newWaypoint.GetComponent<VehicleWaypoint>().radius = radius_modifier * 7;
                        newWaypoint.GetComponent<VehicleWaypoint>().speed = 1;

                        gens_top.Add(newWaypoint.transform);
                    }
                    else
                    {
                        Destroy(newWaypoint);
                    }
                }

                //Let's try making some middle waypoints
                if (!limiterReached)
                {
                    // Parity and heading choose which end of lane count gets the middle point: the
                    // end where the links below enter that lane. With heading_z > 0, even lanes
                    // get a point 20 units in +z from the bottom point and odd lanes one 20 units
                    // in −z from the top point; heading_z < 0 swaps this. It reads the top and
                    // bottom entries at index count, which are the ones added in this pass.
                    if ((count % 2 == 0 && heading_z < 0) || (count%2 == 1 && heading_z > 0))
                    {
                        GameObject middle = new GameObject();

                        middle.transform.position = gens_top[count].position;
                        // Both kinds of middle point are parented under the top edge's parent, and
                        // the 20-unit shift is in world space.
                        middle.transform.SetParent(result_top.parent);
                        middle.transform.Translate(new Vector3(0, 0, -20), Space.World);
                        middle.name = "GenMid" + gens_middle.Count + "_" + gameObject.name;

                        middle.AddComponent<VehicleWaypoint>();
                        // Middle points get a smaller radius (5× against 7×) and half the speed of
                        // edge points.
                        middle.GetComponent<VehicleWaypoint>().radius = radius_modifier * 5;
                        middle.GetComponent<VehicleWaypoint>().speed = 0.5f;

                        gens_middle.Add(middle.transform);
                    }
                    else
                    {
                        GameObject middle = new GameObject();

                        middle.transform.position = gens_bottom[count].position;
                        middle.transform.SetParent(result_top.parent);
                        middle.transform.Translate(new Vector3(0, 0, 20), Space.World);
                        middle.name = "GenMid" + gens_middle.Count + "_" + gameObject.name;

                        middle.AddComponent<VehicleWaypoint>();
                        middle.GetComponent<VehicleWaypoint>().radius = radius_modifier * 5;
                        middle.GetComponent<VehicleWaypoint>().speed = 0.5f;

                        gens_middle.Add(middle.transform);
                    }
                }
            }

            //First let's add the next points in conveyor belt to the old ones. We don't care which one we start from, let's just make a big enough loop
            if (heading_z > 0)
            {
                // With heading_z > 0, even lane i runs bottom → middle → top, then along the top
                // edge to top[i+1]; odd lane i runs top → middle → bottom, then to bottom[i+1].
                // Three lanes give B0→M0→T0→T1→M1→B1→B2→M2→T2. The bounds checks leave the final
                // lane's end point with no nextPoint assigned here.
                for (int i = 0; i < gens_top.Count; i++)
                {
                    if (i % 2 == 1)
                    {
                        gens_top[i].GetComponent<VehicleWaypoint>().nextPoint = gens_middle[i].GetComponent<VehicleWaypoint>();

                        if (i < gens_bottom.Count - 1)
                        {
                            gens_bottom[i].GetComponent<VehicleWaypoint>().nextPoint = gens_bottom[i + 1].GetComponent<VehicleWaypoint>();
                        }

                        gens_middle[i].GetComponent<VehicleWaypoint>().nextPoint = gens_bottom[i].GetComponent<VehicleWaypoint>();
                    }
                    else
                    {
                        if (i < gens_top.Count - 1)
                        {
                            gens_top[i].GetComponent<VehicleWaypoint>().nextPoint = gens_top[i + 1].GetComponent<VehicleWaypoint>();
                        }
                        if (i < gens_middle.Count)
                        {
                            gens_bottom[i].GetComponent<VehicleWaypoint>().nextPoint = gens_middle[i].GetComponent<VehicleWaypoint>();
                        }

                        gens_middle[i].GetComponent<VehicleWaypoint>().nextPoint = gens_top[i].GetComponent<VehicleWaypoint>();
                    }
                }
            }
            else
            {
                // Same serpentine with the parity flipped for heading_z < 0: even lanes enter at
                // the top and odd lanes at the bottom, matching where their middle points were
                // placed.
                for (int i = 0; i < gens_top.Count; i++)
                {
                    if (i % 2 == 0)
                    {
                        gens_top[i].GetComponent<VehicleWaypoint>().nextPoint = gens_middle[i].GetComponent<VehicleWaypoint>();

                        if (i < gens_bottom.Count - 1)
                        {
                            gens_bottom[i].GetComponent<VehicleWaypoint>().nextPoint = gens_bottom[i + 1].GetComponent<VehicleWaypoint>();
                        }

                        gens_middle[i].GetComponent<VehicleWaypoint>().nextPoint = gens_bottom[i].GetComponent<VehicleWaypoint>();
                    }
                    else
                    {
                        if (i < gens_top.Count - 1)
                        {
                            gens_top[i].GetComponent<VehicleWaypoint>().nextPoint = gens_top[i + 1].GetComponent<VehicleWaypoint>();
                        }
                        if (i < gens_middle.Count)
                        {
                            gens_bottom[i].GetComponent<VehicleWaypoint>().nextPoint = gens_middle[i].GetComponent<VehicleWaypoint>();
                        }

                        gens_middle[i].GetComponent<VehicleWaypoint>().nextPoint = gens_top[i].GetComponent<VehicleWaypoint>();
                    }
                }
            }

            //Let's find the closest match from either set of arrays
            closest_distance = 1000.0f;
            closest_index = 0;
            // The returned point is the one with the smallest x gap to the agent, taken from the
            // top list when heading_z > 0 and from the bottom list otherwise; on a tie the lower
            // index is kept.
            if (heading_z > 0)
            {
                for (int i = 0; i < gens_top.Count; i++)
                {
                    float match_distance = Mathf.Abs(transform.position.x - gens_top[i].position.x);

                    if (match_distance < closest_distance)
                    {
                        closest_distance = match_distance;
                        closest_index = i;
                    }
                }

                return gens_top[closest_index];
            }
            else
            {
                for (int i = 0; i < gens_bottom.Count; i++)
                {
                    float match_distance = Mathf.Abs(transform.position.x - gens_bottom[i].position.x);

                    if (match_distance < closest_distance)
                    {
                        closest_distance = match_distance;
                        closest_index = i;
                    }
                }

                return gens_bottom[closest_index];
            }
        }
        else
        {
			// The left/right case repeats the steps above with the axes swapped: lanes step along
			// +z by working_width, the first point takes the agent's z with x and y from the
			// nearest child, interpolation adjusts x, and middle points sit 20 units off in x.
			bool limiterReached = false;
			int count = -1;

			while (!limiterReached)
			{
                count++;

                // This is just a preventive measure
                // should stop before 20
                if (count > 100)
                {
                    limiterReached = true;
                }

                if (gens_bottom.Count == 0)
				{
					GameObject GB = new GameObject();

					closest_distance = 1000.0f;
					closest_index = 0;
					for (int i = 0; i < result_bottom.childCount; i++)
					{
						// Nearest child by z here, since lanes are laid out along z.
						float match_distance = Mathf.Abs(transform.position.z - result_bottom.GetChild(i).position.z);

						if (match_distance < closest_distance)
						{
							closest_distance = match_distance;
							closest_index = i;
						}
					}

					if (transform.position.z < result_bottom.GetChild(0).position.z)
					{
						GB.transform.position = result_bottom.GetChild(0).position;
					}
					else
					{
						// The agent's own z with the nearest child's x and y, again without
						// interpolation.
						GB.transform.position = new Vector3(result_bottom.GetChild(closest_index).position.x, result_bottom.GetChild(closest_index).position.y, transform.position.z);
					}
					GB.transform.SetParent(result_bottom.parent);

					GB.name = "GenBottom0_" + gameObject.name;

					GB.AddComponent<VehicleWaypoint>();
					GB.GetComponent<VehicleWaypoint>().radius = radius_modifier * 7;
					GB.GetComponent<VehicleWaypoint>().speed = 1;
	
					gens_bottom.Add(GB.transform);
				}
				else
				{
					GameObject newWaypoint = new GameObject();

					newWaypoint.transform.position = gens_bottom[gens_bottom.Count - 1].position;
					// Vector3.forward in Space.World is world +z, the stepping axis for this case.
					newWaypoint.transform.Translate(Vector3.forward * working_width, Space.World);

					for (int i = 0; i < result_bottom.GetChildCount(); i++)
					{
						if (newWaypoint.transform.position.z < result_bottom.GetChild(i).position.z)
						{
							// Example: child i-1 at x 3, z 0 and child i at x 5, z 10, new z 7: x
							// = 3 + 2 × (1 − 3/10) = 4.4.
							newWaypoint.transform.position = new Vector3(result_bottom.GetChild(i - 1).position.x, result_bottom.GetChild(i - 1).position.y, newWaypoint.transform.position.z);
							newWaypoint.transform.Translate(Vector3.right * (result_bottom.GetChild(i).position.x - result_bottom.GetChild(i - 1).position.x) * (1 - (result_bottom.GetChild(i).position.z - newWaypoint.transform.position.z) / 10.0f), Space.World);
							break;
						}
						else if (newWaypoint.transform.position.z > result_bottom.GetChild(result_bottom.GetChildCount() - 1).position.z)
						{
							limiterReached = true;
							break;
						}
					}

					if (!limiterReached)
					{
						newWaypoint.transform.SetParent(result_bottom.parent);
						newWaypoint.name = "GenBottom" + gens_bottom.Count + "_" + gameObject.name;

						newWaypoint.AddComponent<VehicleWaypoint>();
						newWaypoint.GetComponent<VehicleWaypoint>().radius = radius_modifier * 7;
						newWaypoint.GetComponent<VehicleWaypoint>().speed = 1;
					
						gens_bottom.Add(newWaypoint.transform);
					}
					else
					{
						Destroy(newWaypoint);
					}
				}

				// Top edge for this case; the shared flag works the same way as above.
				if (gens_top.Count == 0)
				{
					GameObject GT = new GameObject();

					closest_distance = 1000.0f;
					closest_index = 0;
					for (int i = 0; i < result_top.childCount; i++)
					{
						float match_distance = Mathf.Abs(transform.position.z - result_top.GetChild(i).position.z);

						if (match_distance < closest_distance)
						{
							closest_distance = match_distance;
							closest_index = i;
						}
					}

					if (transform.position.z < result_top.GetChild(0).position.z)
					{
						GT.transform.position = result_top.GetChild(0).position;
					}
					else
					{
						GT.transform.position = new Vector3(result_top.GetChild(closest_index).position.x, result_top.GetChild(closest_index).position.y, transform.position.z);
					}
					GT.transform.SetParent(result_top.parent);

					GT.name = "GenTop0_" + gameObject.name;

					GT.AddComponent<VehicleWaypoint>();
					GT.GetComponent<VehicleWaypoint>().radius = radius_modifier * 7;
					GT.GetComponent<VehicleWaypoint>().speed = 1;
	
					gens_top.Add(GT.transform);
				}
				else
				{
					GameObject newWaypoint = new GameObject();

					newWaypoint.transform.position = gens_top[gens_top.Count - 1].position;
					newWaypoint.transform.Translate(Vector3.forward * working_width, Space.World);

					for (int i = 0; i < result_top.GetChildCount(); i++)
					{
						if (newWaypoint.transform.position.z < result_top.GetChild(i).position.z)
						{
							newWaypoint.transform.position = new Vector3(result_top.GetChild(i - 1).position.x, result_top.GetChild(i - 1).position.y, newWaypoint.transform.position.z);
							newWaypoint.transform.Translate(Vector3.right * (result_top.GetChild(i).position.x - result_top.GetChild(i - 1).position.x) * (1 - (result_top.GetChild(i).position.z - newWaypoint.transform.position.z) / 10.0f), Space.World);
							break;
						}
						else if (newWaypoint.transform.position.z > result_top.GetChild(result_top.GetChildCount() - 1).position.z)
						{
							limiterReached = true;
							break;
						}
					}

					if (!limiterReached)
					{
						newWaypoint.transform.SetParent(result_top.parent);
						newWaypoint.name = "GenTop" + gens_top.Count + "_" + gameObject.name;

						newWaypoint.AddComponent<VehicleWaypoint>();
						newWaypoint.GetComponent<VehicleWaypoint>().radius = radius_modifier * 7;
						newWaypoint.GetComponent<VehicleWaypoint>().speed = 1;
					
						gens_top.Add(newWaypoint.transform);
					}
					else
					{
						Destroy(newWaypoint);
					}
				}

				//Let's try making some middle waypoints
				if (!limiterReached)
				{
					// Same parity rule driven by heading_x: with heading_x > 0, even lanes get a
					// middle point 20 units in +x from the bottom point and odd lanes one 20 units
					// in −x from the top point.
					if ((count % 2 == 0 && heading_x < 0) || (count%2 == 1 && heading_x > 0))
					{
						GameObject middle = new GameObject();

						middle.transform.position = gens_top[count].position;
						middle.transform.SetParent(result_top.parent);
						middle.transform.Translate(new Vector3(-20, 0, 0), Space.World);
						middle.name = "GenMid" + gens_middle.Count + "_" + gameObject.name;

						middle.AddComponent<VehicleWaypoint>();
						middle.GetComponent<VehicleWaypoint>().radius = radius_modifier * 5;
						middle.GetComponent<VehicleWaypoint>().speed = 0.5f;
					
						gens_middle.Add(middle.transform);
					}
					else
					{
						GameObject middle = new GameObject();

						middle.transform.position = gens_bottom[count].position;
						middle.transform.SetParent(result_top.parent);
						middle.transform.Translate(new Vector3(20, 0, 0), Space.World);
						middle.name = "GenMid" + gens_middle.Count + "_" + gameObject.name;

						middle.AddComponent<VehicleWaypoint>();
						middle.GetComponent<VehicleWaypoint>().radius = radius_modifier * 5;
						middle.GetComponent<VehicleWaypoint>().speed = 0.5f;
					
						gens_middle.Add(middle.transform);
					}
				}
			}

			//First let's add the next points in conveyor belt to the old ones. We don't care which one we start from, let's just make a big enough loop
			if (heading_x > 0)
			{
				// Same serpentine chaining as above, with the parity chosen by the sign of
				// heading_x.
				for (int i = 0; i < gens_top.Count; i++)
				{
					if (i % 2 == 1)
					{
						gens_top[i].GetComponent<VehicleWaypoint>().nextPoint = gens_middle[i].GetComponent<VehicleWaypoint>();

						if (i < gens_bottom.Count - 1)
						{
							gens_bottom[i].GetComponent<VehicleWaypoint>().nextPoint = gens_bottom[i + 1].GetComponent<VehicleWaypoint>();
						}
						
						gens_middle[i].GetComponent<VehicleWaypoint>().nextPoint = gens_bottom[i].GetComponent<VehicleWaypoint>();
					}
					else
					{
						if (i < gens_top.Count - 1)
						{
							gens_top[i].GetComponent<VehicleWaypoint>().nextPoint = gens_top[i + 1].GetComponent<VehicleWaypoint>();
						}
						if (i < gens_middle.Count)
						{
							gens_bottom[i].GetComponent<VehicleWaypoint>().nextPoint = gens_middle[i].GetComponent<VehicleWaypoint>();
						}

						gens_middle[i].GetComponent<VehicleWaypoint>().nextPoint = gens_top[i].GetComponent<VehicleWaypoint>();
					}
				}
			}
			else
			{
				for (int i = 0; i < gens_top.Count; i++)
				{
					if (i % 2 == 0)
					{
						gens_top[i].GetComponent<VehicleWaypoint>().nextPoint = gens_middle[i].GetComponent<VehicleWaypoint>();

						if (i < gens_bottom.Count - 1)
						{
							gens_bottom[i].GetComponent<VehicleWaypoint>().nextPoint = gens_bottom[i + 1].GetComponent<VehicleWaypoint>();
						}
						
						gens_middle[i].GetComponent<VehicleWaypoint>().nextPoint = gens_bottom[i].GetComponent<VehicleWaypoint>();
					}
					else
					{
						if (i < gens_top.Count - 1)
						{
							gens_top[i].GetComponent<VehicleWaypoint>().nextPoint = gens_top[i + 1].GetComponent<VehicleWaypoint>();
						}
						if (i < gens_middle.Count)
						{
							gens_bottom[i].GetComponent<VehicleWaypoint>().nextPoint = gens_middle[i].GetComponent<VehicleWaypoint>();
						}

						gens_middle[i].GetComponent<VehicleWaypoint>().nextPoint = gens_top[i].GetComponent<VehicleWaypoint>();
					}
				}
			}

	        //Let's find the closest match from either set of arrays
	        closest_distance = 1000.0f;
			closest_index = 0;
			// The entry point is the one nearest the agent by z, from the top list when heading_x
			// > 0, otherwise from the bottom list.
			if (heading_x > 0)
			{
				for (int i = 0; i < gens_top.Count; i++)
				{
					float match_distance = Mathf.Abs(transform.position.z - gens_top[i].position.z);
	
					if (match_distance < closest_distance)
					{
						closest_distance = match_distance;
						closest_index = i;
					}
				}

				return gens_top[closest_index];
			}
			else
			{
				for (int i = 0; i < gens_bottom.Count; i++)
				{
					float match_distance = Mathf.Abs(transform.position.z - gens_bottom[i].position.z);
	
					if (match_distance < closest_distance)
					{
						closest_distance = match_distance;
						closest_index = i;
					}
				}

				return gens_bottom[closest_index];
			}
        }
    }

	/// <summary>
	/// Destroys every generated waypoint object and empties the three lists, so the next
	/// SetupWaypoints call starts again with the first-point branch. Unity's Destroy takes effect
	/// at the end of the frame, so the objects stay in the scene until then.
	/// </summary>
	public void DeleteWaypoints()
	{
		foreach(Transform target in gens_top)
		{
			Destroy (target.gameObject);
		}	
		foreach(Transform target in gens_middle)
		{
			Destroy (target.gameObject);
		}	
		foreach(Transform target in gens_bottom)
		{
			Destroy (target.gameObject);
		}

		// The lists are cleared only after the loops, because changing a list while a foreach runs
		// over it throws; clearing also drops references to the destroyed objects.
		gens_top.Clear ();
		gens_middle.Clear ();
		gens_bottom.Clear ();
	}
}
