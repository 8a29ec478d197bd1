// Stand-in for Graph Maker's WMG_Series, WMG_List and WMG_Axis_Graph: a series holds its points; the graph's Refresh rescales its y axis to the points of the series below it (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

public class WMG_Series : MonoBehaviour
{
	public WMG_List<Vector2> pointValues = new WMG_List<Vector2>();
	public WMG_Axis_Graph theGraph;
}

public class WMG_List<T> : List<T>
{
	public void SetList(IEnumerable<T> values) {
		Clear();
		AddRange(values);
	}
}

public class WMG_Axis_Graph : MonoBehaviour
{
	public float yAxisMinValue, yAxisMaxValue;

	public void Init() {
		yAxisMinValue = yAxisMaxValue = 0f;
	}

	// the graph's series are its children, as Graph Maker lays them out
	public void Refresh() {
		yAxisMinValue = float.MaxValue;
		yAxisMaxValue = float.MinValue;
		foreach(WMG_Series s in GetComponentsInChildren<WMG_Series>(true)) {
			foreach(Vector2 p in s.pointValues) {
				yAxisMinValue = Mathf.Min(yAxisMinValue, p.y);
				yAxisMaxValue = Mathf.Max(yAxisMaxValue, p.y);
			}
		}
	}
}
